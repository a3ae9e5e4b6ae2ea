/*
 * Holds the working state a chunk population script builds while it runs: area bounds, named
 * tilesets, character variables, stamps, entity and layer type groups, and a focal point passed
 * between stamp placements. Each collection starts null and is created by the first matching
 * Create call; the by-name and by-character lookups scan linearly, return the first match, and
 * return null when the list is missing or has no match. CreateCopy shares the collection objects
 * with its source, and CleanupAfterAllUseIsDone releases the stamps.
 */
using UnityEngine;
using System.Collections.Generic;


public class ChunkScriptContext {
    /// <summary>
    /// Set by Create; stamp placement writes the script's Rows and Columns through it when a stamp
    /// sizes the chunk.
    /// </summary>
    public ChunkPopulationScript Script;
    /// <summary>
    /// Stamp placement sets RightmostColumn to width - 1 and BottommostRow to height - 1.
    /// </summary>
    public int LeftmostColumn = 0;
    public int RightmostColumn = 0;
    public int TopmostRow = 0;
    public int BottommostRow = 0;
    public List<ChunkScriptTileset> Tilesets = null;
    public List<ChunkScriptVariable> Variables = null;
    public List<ChunkScriptStamp> Stamps = null;
    public List<ChunkScriptEntityTypeGroup> EntityTypeGroups = null;
    public List<ChunkScriptLayerTypeGroup> LayerTypeGroups = null;
    /// <summary>
    /// Stamp placement multiplies tile positions by 64 (a 6-bit shift) to store them here, and it
    /// reuses the point only while X is positive.
    /// </summary>
    public ZenmevelPoint IntraChunkFocalPoint = ZenmevelPoint.ZeroZeroPoint;
    /// <summary>
    /// When true, the next stamp placed records its top-left corner here and clears the flag, so
    /// only one stamp sets the point.
    /// </summary>
    public bool ShouldSetIntraChunkFocalPoint = false;

    private ChunkScriptContext() {
    }

    public static ChunkScriptContext Create( ChunkPopulationScript Script ) {
        return new ChunkScriptContext() {
            Script = Script
        };
    }

    /// <summary>
    /// The bounds are copied by value, but the lists are the same instances, so additions made
    /// through either context appear in both once a list exists; Script and the focal point fields
    /// keep their defaults.
    /// </summary>
    public ChunkScriptContext CreateCopy() {
        return
            new ChunkScriptContext() {
                LeftmostColumn = this.LeftmostColumn,
                RightmostColumn = this.RightmostColumn,
                TopmostRow = this.TopmostRow,
                BottommostRow = this.BottommostRow,
                Variables = this.Variables,
                Tilesets = this.Tilesets,
                Stamps = this.Stamps,
                EntityTypeGroups = this.EntityTypeGroups,
                LayerTypeGroups = this.LayerTypeGroups
            }; 
    }

    public ChunkScriptVariable GetVariableByCharacter( char Character ) {
        if ( this.Variables == null )
            return null;

        for ( int i = 0; i < Variables.Count; i++ ) {
            if ( Variables[i].Character == Character )
                return Variables[i];
        }
        return null;
    }
    /// <summary>
    /// Appends even if the character is already used; GetVariableByCharacter keeps returning the
    /// earlier variable.
    /// </summary>
    public ChunkScriptVariable CreateNewVariable( char Character ) {
        if ( this.Variables == null )
            this.Variables = new List<ChunkScriptVariable>();

        ChunkScriptVariable variable = ChunkScriptVariable.Create( Character, null, null, 0, 100 );
        Variables.Add( variable );
        return variable;
    }

    public ChunkScriptTileset GetTilesetByName( string Name ) {
        if ( this.Tilesets == null )
            return null;

        for ( int i = 0; i < Tilesets.Count; i++ ) {
            if ( Tilesets[i].Name == Name )
                return Tilesets[i];
        }
        return null;
    }
    public ChunkScriptTileset CreateNewTileset( string Name ) {
        if ( this.Tilesets == null )
            this.Tilesets = new List<ChunkScriptTileset>();

        ChunkScriptTileset tileset = ChunkScriptTileset.Create( Name, null, null );
        Tilesets.Add( tileset );
        return tileset;
    }
    /// <summary>
    /// An existing tileset is returned unchanged and the possibility strings are ignored; for a new
    /// tileset, an empty string leaves that list as Create set it.
    /// </summary>
    public ChunkScriptTileset SetTilesetOnlyIfNotAlreadySet( string Name, string EntityPossibilities, string LayerPossibilities, int ForLocalTier ) {
        ChunkScriptTileset tileset = GetTilesetByName( Name );
        if ( tileset != null )
            return tileset;

        //If it's null, then we need to create one real fast
        tileset = CreateNewTileset( Name );
        if ( EntityPossibilities != "" ) {
            tileset.EntityPossibilities = new List<ChunkScriptEntityPossibility>();
            ChunkScript.ParseCommaDelimitedStringIntoEntityPossibilitiesList( EntityPossibilities, tileset.EntityPossibilities, ForLocalTier );
        }
        if ( LayerPossibilities != "" ) {
            tileset.LayerPossibilities = new List<ChunkScriptLayerPossibility>();
            ChunkScript.ParseCommaDelimitedStringIntoLayerPossibilitiesList( LayerPossibilities, tileset.LayerPossibilities );
        }
        return tileset;
    }
    /// <summary>
    /// An existing tileset has both lists reset to empty first, so an empty argument clears that
    /// list instead of keeping its old entries.
    /// </summary>
    public ChunkScriptTileset SetTilesetEvenIfAlreadySet( string Name, string EntityPossibilities, string LayerPossibilities, int ForLocalTier ) {
        ChunkScriptTileset tileset = GetTilesetByName( Name );
        if ( tileset != null ) {
            tileset.EntityPossibilities = new List<ChunkScriptEntityPossibility>();
            tileset.LayerPossibilities = new List<ChunkScriptLayerPossibility>();
        } else 
            //If it's null, then we need to create one real fast
            tileset = CreateNewTileset( Name );
        if ( EntityPossibilities != "" ) {
            tileset.EntityPossibilities = new List<ChunkScriptEntityPossibility>();
            ChunkScript.ParseCommaDelimitedStringIntoEntityPossibilitiesList( EntityPossibilities, tileset.EntityPossibilities, ForLocalTier );
        }
        if ( LayerPossibilities != "" ) {
            tileset.LayerPossibilities = new List<ChunkScriptLayerPossibility>();
            ChunkScript.ParseCommaDelimitedStringIntoLayerPossibilitiesList( LayerPossibilities, tileset.LayerPossibilities );
        }
        return tileset;
    }
    
    /// <summary>
    /// Fills the shared buffer with every stamp of that name and picks one uniformly, so three
    /// matches use Random.Next(0, 3); a single match is returned without drawing a random number.
    /// </summary>
    public ChunkScriptStamp GetRandomStampWithName( string StampName, MersenneTwister Random ) {
        if ( Stamps == null )
            return null;

        workingStamps.Clear();
        for ( int i = 0; i < Stamps.Count; i++ ) {
            if ( Stamps[i].StampName == StampName )
                workingStamps.Add( Stamps[i] );
        }
        if ( workingStamps.Count > 0 ) {
            if ( workingStamps.Count > 1 )
                return workingStamps[Random.Next( 0, workingStamps.Count )];
            else
                return workingStamps[0];
        } else {
            return null;
        }
    }
    /// <summary>
    /// No name check, so several stamps can share a name and GetRandomStampWithName chooses among
    /// them.
    /// </summary>
    public ChunkScriptStamp CreateNewStamp( string StampName ) {
        if ( Stamps == null )
            Stamps = new List<ChunkScriptStamp>();

        ChunkScriptStamp stamp = ChunkScriptStamp.Create( StampName );
        Stamps.Add( stamp );
        return stamp;
    }
    public ChunkScriptEntityTypeGroup GetEntityTypeGroupByName( string GroupName ) {
        if ( this.EntityTypeGroups == null )
            return null;

        for ( int i = 0; i < EntityTypeGroups.Count; i++ ) {
            if ( EntityTypeGroups[i].GroupName == GroupName )
                return EntityTypeGroups[i];
        }
        return null;
    }
    /// <summary>
    /// Always appends; the lookup by name returns the first group with that name.
    /// </summary>
    public ChunkScriptEntityTypeGroup CreateEntityTypeGroup( string GroupName ) {
        if ( this.EntityTypeGroups == null )
            this.EntityTypeGroups = new List<ChunkScriptEntityTypeGroup>();

        ChunkScriptEntityTypeGroup group = ChunkScriptEntityTypeGroup.Create( GroupName, null, 0 );
        EntityTypeGroups.Add( group );
        return group;
    }
    public ChunkScriptLayerTypeGroup GetLayerTypeGroupByName( string GroupName ) {
        if ( this.LayerTypeGroups == null )
            return null;

        for ( int i = 0; i < LayerTypeGroups.Count; i++ ) {
            if ( LayerTypeGroups[i].GroupName == GroupName )
                return LayerTypeGroups[i];
        }
        return null;
    }
    public ChunkScriptLayerTypeGroup CreateLayerTypeGroup( string GroupName ) {
        if ( this.LayerTypeGroups == null )
            this.LayerTypeGroups = new List<ChunkScriptLayerTypeGroup>();

        ChunkScriptLayerTypeGroup group = ChunkScriptLayerTypeGroup.Create( GroupName, null, 0 );
        LayerTypeGroups.Add( group );
        return group;
    }

    
    /// <summary>
    /// The list object is kept but emptied, so copies sharing it see no stamps; clearing the buffer
    /// drops references left from the last pick.
    /// </summary>
    public void CleanupAfterAllUseIsDone() {
        if ( this.Stamps != null ) {
            for ( int i = 0; i < Stamps.Count; i++ )
                Stamps[i].CleanupAfterAllUseIsDone();
            Stamps.Clear();
        }
        workingStamps.Clear();
    }

    /// <summary>
    /// Static scratch list shared by all contexts and refilled on each GetRandomStampWithName call.
    /// </summary>
    private static List<ChunkScriptStamp> workingStamps = new List<ChunkScriptStamp>();
}
