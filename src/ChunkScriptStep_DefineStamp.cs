/*
 * Turns an XML stamp definition, a name plus rows of characters, into a runtime grid of stamp
 * cells. ReadFromNode must run first: it stores each stamp_row's text as a list of characters and
 * records the widest row and the row count. Execute then creates the stamp in the context. For a
 * stamp named outdoormap in any letter case, it first registers default variables for a fixed set
 * of characters. It then builds a rectangular grid by mapping each character to the context's
 * variable. Each phase's time is logged when it exceeds 100 ms and the game is not running as a
 * multiplayer server.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChunkScriptStep_DefineStamp : ChunkScriptStep
{
    //XML specified
    public String StampName = null;
    public List<List<char>> Cells = null;

    /// <summary>
    /// Set by ReadFromNode and used as the grid size in Execute; with no stamp_row children both
    /// stay 0 and the grid is empty.
    /// </summary>
    private int WidthInCells = 0;
    private int HeightInCells = 0;

    public override void ReadFromNode( Region Region, DungeonMetadata Dungeon, System.Xml.XmlNode Node )
    {
        System.Xml.XmlAttribute attribute;

        // Execute calls ToLower on StampName, so a stamp_name attribute is needed before Execute
        // runs.
        attribute = Node.Attributes[ "stamp_name" ];
        if ( attribute != null )
        {
            this.StampName = attribute.Value;
        }

        this.Cells = new List<List<char>>();
        System.Xml.XmlNode child;
        List<char> working;
        String str;
        System.Xml.XmlNodeList childNodes = Node.ChildNodes;
        for ( int i = 0; i < childNodes.Count; i++ )
        {
            child = childNodes[i];
            // Every child node must be stamp_row; any other node name, including an XML comment's
            // '#comment', throws.
            switch ( child.Name )
            {
                case "stamp_row":
                    working = new List<char>();
                    this.Cells.Add( working );
                    // Each character of the row text becomes one cell, spaces included; for
                    // example "@@e" gives '@', '@', 'e' and a row length of 3.
                    str = child.InnerText;
                    for ( int j = 0; j < str.Length; j++ )
                    {
                        working.Add( str[j] );
                    }

                    // Keeps the longest row; rows of length 3 and then 5 leave WidthInCells at 5,
                    // and a later row of 4 does not lower it.
                    if ( working.Count > this.WidthInCells )
                        this.WidthInCells = working.Count;
                break;
                default:
                    throw new Exception( "Unknown child node name '" + child.Name + "'" );
            }
        }

        this.HeightInCells = this.Cells.Count;
    }
    protected override void Execute( Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random )
    {
        ChunkScriptStamp stamp = Context.CreateNewStamp( this.StampName );
        stamp.Cells = new List<List<ChunkScriptStampCell>>();

        long start, end, elapsed;
        // Lowercasing makes the match case-insensitive, so "OutdoorMap" and "OUTDOORMAP" both take
        // this path.
        bool isOutdoorMap = this.StampName.ToLower() == "outdoormap";
        if ( isOutdoorMap )
        {
            start = MapGenerator.timer.ElapsedMilliseconds;
            // SetVariable returns at once for a character the context already has, so a script's
            // own definition of these characters wins over these defaults.
            this.SetVariable( Chunk, Context, '@', string.Empty, 0, false, 100, "Tileset_Inaccessible" );
            this.SetVariable( Chunk, Context, '+', string.Empty, 0, false, 100, "Tileset_MustRemainClear" );

            this.SetVariable( Chunk, Context, 'e', string.Empty, 0, true, 100, "Tileset_PossibleEntrance" );
            this.SetVariable( Chunk, Context, 'L', string.Empty, 0, false, 100, "Tileset_WindstormLostAt" );

            // Digits 1 to 5 place obstacle layers at a chance of 100; the chance then drops
            // through 6, 7, 8, 9 and 0 to 90, 75, 50, 25 and 10.
            this.SetVariable( Chunk, Context, '1', string.Empty, 0, true, 100, "Tileset_Obstacle" );
            this.SetVariable( Chunk, Context, '2', string.Empty, 0, true, 100, "Tileset_Obstacle" );
            this.SetVariable( Chunk, Context, '3', string.Empty, 0, true, 100, "Tileset_Obstacle" );
            this.SetVariable( Chunk, Context, '4', string.Empty, 0, true, 100, "Tileset_Obstacle" );
            this.SetVariable( Chunk, Context, '5', string.Empty, 0, true, 100, "Tileset_Obstacle" );
            this.SetVariable( Chunk, Context, '6', string.Empty, 0, true, 90, "Tileset_Obstacle" );
            this.SetVariable( Chunk, Context, '7', string.Empty, 0, true, 75, "Tileset_Obstacle" );
            this.SetVariable( Chunk, Context, '8', string.Empty, 0, true, 50, "Tileset_Obstacle" );
            this.SetVariable( Chunk, Context, '9', string.Empty, 0, true, 25, "Tileset_Obstacle" );
            this.SetVariable( Chunk, Context, '0', string.Empty, 0, true, 10, "Tileset_Obstacle" );

            end = MapGenerator.timer.ElapsedMilliseconds;
            if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
            {
                elapsed = end - start;
                if ( elapsed > 100 )
                    UnityEngine.Debug.Log( "define_stamp isOutdoorMap variable setting Elapsed MS: " + elapsed );
            }
        }

        start = MapGenerator.timer.ElapsedMilliseconds;
        ChunkScriptVariable variable;
        List<ChunkScriptStampCell> row;
        for ( int y = 0; y < this.HeightInCells; y++ )
        {
            row = new List<ChunkScriptStampCell>();
            stamp.Cells.Add( row );
            // Loops to the longest row's width; cells past a shorter row's end count as unknown
            // symbols, and Chunk.Tiles must cover the grid, or the indexing throws.
            for ( int x = 0; x < this.WidthInCells; x++ )
            {
                variable = x < this.Cells[y].Count ? Context.GetVariableByCharacter( this.Cells[y][x] ) : null;
                // A cell becomes the shared empty cell when its character has no variable, or when
                // the tile beneath it at the same row and column is marked DoNotAlterTilesFurther.
                if ( variable == null || Chunk.Tiles[ y ][ x ].BehaviorType == TileBehaviorType.DoNotAlterTilesFurther )
                {
                    row.Add( ChunkScriptStampCell.CreateEmpty( x, y ) );
                }
                else
                {
                    row.Add( ChunkScriptStampCell.Create( variable, x, y ) );
                }
            }
        }
        end = MapGenerator.timer.ElapsedMilliseconds;
        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
        {
            elapsed = end - start;
            if ( elapsed > 100 )
                UnityEngine.Debug.Log( "define_stamp ChunkScriptStampCell creations Elapsed MS: " + elapsed );
        }
    }
    /// <summary>
    /// Registers a variable for Character only when the context has none yet. Each non-empty layer
    /// string is parsed from comma-delimited form into its own list, so each params string becomes
    /// one layer slot, and null or empty strings add no slot. The entity string is parsed against
    /// the chunk's effective tier. Every call in Execute passes an empty entity string and an extra
    /// random range of 0.
    /// </summary>
    private void SetVariable( Chunk Chunk, ChunkScriptContext Context, char Character, String EntityPossibilitiesString, int ExtraRandomRange, bool FillContiguousAreaWithSameVariable, int ChanceOutOf100OfPlacingLayers, params String[] LayerPossibilitiesStrings )
    {
        ChunkScriptVariable variable = Context.GetVariableByCharacter( Character );
        if ( variable != null )
            return;

        variable = Context.CreateNewVariable( Character );
        List<ChunkScriptLayerPossibility> working;
        List<List<ChunkScriptLayerPossibility>> newLayerPossibilities = new List<List<ChunkScriptLayerPossibility>>();
        foreach( String layer in LayerPossibilitiesStrings )
        {
            if ( layer == null || layer == string.Empty )
                continue;
            working = new List<ChunkScriptLayerPossibility>();
            newLayerPossibilities.Add( working );
            ChunkScript.ParseCommaDelimitedStringIntoLayerPossibilitiesList( layer, working );
        }
        List<ChunkScriptEntityPossibility> entitiesPossibilities = new List<ChunkScriptEntityPossibility>();
        ChunkScript.ParseCommaDelimitedStringIntoEntityPossibilitiesList( EntityPossibilitiesString, entitiesPossibilities, Chunk.GetEffectiveChunkTier() );
        variable.LayerPossibilities = newLayerPossibilities;
        variable.EntityPossibilities = entitiesPossibilities;
        variable.ExtraRandomRange = ExtraRandomRange;
        variable.FillContiguousAreaWithSameVariable = FillContiguousAreaWithSameVariable;
        variable.ChanceOutOf100OfPlacingLayers = ChanceOutOf100OfPlacingLayers;
    }
}
