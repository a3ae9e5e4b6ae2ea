/*
 * Loads an XML script file once and passes its root element to a subclass, and provides static
 * helpers that turn comma-separated strings into node-type, entity and layer possibility lists.
 * LoadFromFilename builds the path under the Logic folder and creates the requested script type by
 * reflection with opening turned on, so the file is parsed during construction. Load errors and a
 * missing root are written to ChunkScriptErrors.txt rather than thrown, and ProcessLoadedXml runs
 * only when a root element exists. Subclasses fill Steps from the parsed XML.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;
using System;
using System.IO;

public abstract class ChunkScript
{

    /// <summary>
    /// An empty string means there is nothing to open: OpenFile then returns without even marking
    /// the script as opened.
    /// </summary>
    public string Filename = "";
    /// <summary>
    /// Set once XmlDocument.Load succeeds, even if the root later turns out missing; hasBeenOpened,
    /// by contrast, is set before the load, so a failed load is never retried.
    /// </summary>
    public bool WasFileOpened = false;

    public readonly List<ChunkScriptStep> Steps = new List<ChunkScriptStep>();

    private bool hasBeenOpened = false;
    /// <summary>
    /// Subclass constructors need this same four-argument shape, because LoadFromFilename creates
    /// them through Activator.CreateInstance with these arguments.
    /// </summary>
    protected ChunkScript( Region Region, DungeonMetadata Dungeon, string Filename, bool OpenImmediately )
    {
        this.Filename = Filename;
        if ( OpenImmediately )
            OpenFile( Region, Dungeon );
    }

    /// <summary>
    /// Leaves Filename empty, so a later OpenFileIfNotOpened call does nothing.
    /// </summary>
    protected ChunkScript() {
        this.Filename = "";
    }

    public void OpenFileIfNotOpened( Region Region, DungeonMetadata Dungeon ) {
        if ( hasBeenOpened ) return;

        OpenFile( Region, Dungeon );
    }
    private void OpenFile( Region Region, DungeonMetadata Dungeon )
    {
        if ( Filename == "" ) return;

        hasBeenOpened = true;
        string FilenameWholePath = Filename;

        XmlDocument ScriptDocument = null;
        XmlElement ScriptRoot = null;
        try
        {

            ScriptDocument = new XmlDocument();
            ScriptDocument.Load(FilenameWholePath);

            ScriptRoot = ScriptDocument.DocumentElement;

        }
        catch ( Exception e )
        {
            // A missing file or malformed XML from Load ends up here, and the script is left with
            // no steps.
            Configuration.WriteToErrorFile( "ChunkScriptErrors.txt",
                "Error Opening file: " + e, FilenameWholePath );

            return;
        }
        WasFileOpened = true;

        if ( ScriptRoot == null )
        {
            Configuration.WriteToErrorFile( "ChunkScriptErrors.txt", "Missing root xml element in file", FilenameWholePath );
            return;
        }

        this.ProcessLoadedXml( Region, Dungeon, ScriptRoot );
    }
    /// <summary>
    /// Each script type reads the root's children here, using the same Region and Dungeon that were
    /// passed to the constructor or to OpenFileIfNotOpened.
    /// </summary>
    protected abstract void ProcessLoadedXml( Region Region, DungeonMetadata Dungeon, XmlElement Root );

    public static void Initialize()
    {
    }

    /// <summary>
    /// Picks one .xml file uniformly from Logic/ScriptGroup/Type/ and returns its bare name, ready
    /// to pass to LoadFromFilename; returns null when the folder holds no XML files.
    /// </summary>
    public static string GetRandomFilenameWithoutExtension(string ScriptGroup, string Type) {
        string FilenameWholePath = Configuration.CurrentDirectory + "Logic/" + ScriptGroup + "/" + Type + "/";
        string[] files = Directory.GetFiles(FilenameWholePath, "*.xml");
        if ( files.Length > 0 ) {
            string selected = files[ Configuration.PermanentRandom.Next( 0, files.Length ) ];

            return Path.GetFileNameWithoutExtension( selected );
        } else {
            return null;
        }
    }

    /// <summary>
    /// An empty group or type segment is left out, so group "A", type "" and name "B" give
    /// Logic/A/B.xml; the result is cast to ChunkScript, so ScriptType must derive from it.
    /// </summary>
    public static ChunkScript LoadFromFilename<ScriptType>( Region Region, DungeonMetadata Dungeon, string ScriptGroup, string Type, string FileNameWithoutPathOrExtension )
    {
        if ( FileNameWithoutPathOrExtension == "" ) return null;

        string FilenameWholePath = Configuration.CurrentDirectory + "Logic/" + (ScriptGroup == "" ? "" : ScriptGroup + "/") + (Type == "" ? "" : Type + "/") + FileNameWithoutPathOrExtension + ".xml";
        
        ChunkScript toPopulate = (ChunkScript)Activator.CreateInstance(typeof(ScriptType), Region, Dungeon, FilenameWholePath, true );
        
        return toPopulate;
    }

    #region Custom Parsing Methods
    /// <summary>
    /// All whitespace is removed first, so " A , B " becomes "A,B"; empty pieces from doubled
    /// commas are skipped, unmatched names are dropped, and List is appended to, not cleared.
    /// </summary>
    public static void ParseCommaDelimitedStringIntoDungeonNodeTypeList(string Data, List<DungeonNodeType> List) {
        //Remove whitespace
        Data = Regex.Replace( Data, @"\s", "" );
        if ( Data == "" )
            return;

        string[] pieces = Data.Split( ',' );
        string str;
        DungeonNodeType type;
        for ( int i = 0; i < pieces.Length; i++ ) {
            str = pieces[i];
            if ( str == "" )
                continue;
            
            type = DungeonNodeTypeData.ParseFromString( str );
            if ( type != DungeonNodeType.Length ) //Length means that it couldn't find a match for that string, and so let's just not even store it in the list as a result
                List.Add( type );
        }
    }

    /// <summary>
    /// Keeps the unlock check, so entity types not unlocked for ForLocalTier are dropped.
    /// </summary>
    public static void ParseCommaDelimitedStringIntoEntityPossibilitiesList(string Data, List<ChunkScriptEntityPossibility> List, int ForLocalTier ) {
        ParseCommaDelimitedStringIntoEntityPossibilitiesList( Data, List, ForLocalTier, false );
    }
    /// <summary>
    /// Whitespace and empty pieces are handled as in the node type parser; pieces that parse to an
    /// empty possibility, from an unknown or locked entity type, are not added.
    /// </summary>
    public static void ParseCommaDelimitedStringIntoEntityPossibilitiesList(string Data, List<ChunkScriptEntityPossibility> List, int ForLocalTier, bool OverrideAllConditions ) {
        //Remove whitespace
        Data = Regex.Replace( Data, @"\s", "" );
        if ( Data == "" )
            return;

        string[] pieces = Data.Split( ',' );
        string str;
        ChunkScriptEntityPossibility possibility;
        for ( int i = 0; i < pieces.Length; i++ ) {
            str = pieces[i];
            if ( str == "" )
                continue;
            
            possibility = ParseStringIntoEntityPossibility( str, ForLocalTier, OverrideAllConditions );
            if ( !possibility.IsEmpty )
                List.Add( possibility );
        }
    }

    //Its purpose is just so it can determine if that string represents a Group, a Tileset, or a GameEntityType, and then populate the correct value
    public static ChunkScriptEntityPossibility ParseStringIntoEntityPossibility(string Data, int ForLocalTier, bool OverrideAllConditions ) {
        // Every field is assigned on each branch; in the non-empty cases exactly one of GroupName,
        // TilesetName or DirectEntityType carries the value.
        ChunkScriptEntityPossibility ret;
        ret.IsEmpty = false;

        // Prefixes match in any case, but the rest of the text keeps its case, so "group_Trees"
        // yields GroupName "Trees".
        if ( Data.StartsWith( "Group_", StringComparison.OrdinalIgnoreCase ) ) {
            ret.TilesetName = null;
            ret.GroupName = Data.Substring( "Group_".Length );
            ret.DirectEntityType = GameEntityType.None;
        } else if ( Data.StartsWith( "Tileset_", StringComparison.OrdinalIgnoreCase ) ) {
            ret.TilesetName = Data.Substring( "Tileset_".Length );
            ret.GroupName = null;
            ret.DirectEntityType = GameEntityType.None;
        } else {
            // Text with neither prefix is treated as an entity type name; OverrideAllConditions
            // skips only the unlock check, and a None type is rejected either way.
            GameEntityTypeData g = GameEntityTypeData.Lookup[(int)GameEntityTypeData.ParseFromString( Data )];
            if ( ( !OverrideAllConditions && !g.GetHasBeenUnlockedInCurrentWorld( ForLocalTier ) ) ||
                g.Type == GameEntityType.None )
            {
                ret.IsEmpty = true;
                ret.TilesetName = null;
                ret.GroupName = null;
                ret.DirectEntityType = GameEntityType.None;
            } else {
                ret.TilesetName = null;
                ret.GroupName = null;
                ret.DirectEntityType = g.Type;
            }
        }

        return ret;
    }

    /// <summary>
    /// Each piece becomes a Group_, Tileset_ or direct layer type possibility and is appended
    /// without the filtering the entity parser applies.
    /// </summary>
    public static void ParseCommaDelimitedStringIntoLayerPossibilitiesList(string Data, List<ChunkScriptLayerPossibility> List) {
        //Remove whitespace
        Data = Regex.Replace( Data, @"\s", "" );
        if ( Data == "" )
            return;

        string[] pieces = Data.Split( ',' );
        string str;
        ChunkScriptLayerPossibility possibility;
        for ( int i = 0; i < pieces.Length; i++ ) {
            str = pieces[i];
            
            if ( str.StartsWith( "Group_", StringComparison.OrdinalIgnoreCase ) ) {
                possibility.TilesetName = null;
                possibility.GroupName = str.Substring( "Group_".Length );
                possibility.LayerType = TileLayerType.None;
            } else if ( str.StartsWith( "Tileset_", StringComparison.OrdinalIgnoreCase ) ) {
                possibility.TilesetName = str.Substring( "Tileset_".Length );
                possibility.GroupName = null;
                possibility.LayerType = TileLayerType.None;
            } else {
                possibility.TilesetName = null;
                possibility.GroupName = null;
                possibility.LayerType = TileLayerTypeData.ParseFromString( str );
            }
            List.Add( possibility );
        }
    }

    #endregion
}
