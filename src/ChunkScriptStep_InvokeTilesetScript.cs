/*
 * Picks one tileset XML file for a chunk and runs that file's steps on the chunk. Execute chooses
 * the folder from three cases, tried in order: underground (by whether top solid platforms
 * remain), interior generation data with a script type, or the region's surface type for
 * ground-level chunks. It reuses the tileset name stored on the dungeon when that file exists in
 * the folder. Otherwise it draws a file at random and stores its name, so later chunks of the same
 * dungeon load the same file. ExecuteScript then runs the loaded script's steps in order with the
 * shared random generator, logging slow ones.
 */
using Zenmevel.Universal;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;

public class ChunkScriptStep_InvokeTilesetScript : ChunkScriptStep {
    /// <summary>
    /// The node is ignored, so WillBeForUnderground keeps its default of false unless the public
    /// field is assigned directly.
    /// </summary>
    public override void ReadFromNode( Region Region, DungeonMetadata Dungeon, XmlNode Node ) {
    }

    protected override void Execute( Chunk Chunk, ChunkScriptContext OuterContext, MersenneTwister Random ) {
        // Fetched up front but only used when the underground case does not apply; a null result
        // moves on to the ground-level check.
        InteriorGenerationData interiorGenData = Chunk.Metadata.DungeonNode.Dungeon.GetEffectiveInteriorGenerationData(Chunk.Region, Chunk.Metadata.DungeonNode.Dungeon);
        // A chunk that matches none of the three cases runs no tileset at all.
        if ( this.WillBeForUnderground ) {
            string undergroundTypeOfThisTileset;
            {
                // A percentage of zero or below picks the after-run-out type; for example 0
                // selects UndergroundTypeAfterTopSolidPlatformsRunOut and 35 selects
                // UndergroundTypeBeforeTopSolidPlatformsRunOut.
                if ( Chunk.Metadata.CalculateCurrentTopSolidPlatformPercentageAmountForUndergroundsOnly( Chunk.Region ) <= 0 )
                    undergroundTypeOfThisTileset = Chunk.Region.TypeData.UndergroundTypeAfterTopSolidPlatformsRunOut; //no more solid platforms, so we need a safe tileset
                else
                    undergroundTypeOfThisTileset = Chunk.Region.TypeData.UndergroundTypeBeforeTopSolidPlatformsRunOut;
            }
            {
                    string filepath = "";
                    // An empty stored name means no chunk of this dungeon has chosen a tileset
                    // yet.
                    if (Chunk.Metadata.DungeonNode.Dungeon.TilesetFilename != "") {
                        filepath = Configuration.CurrentDirectory + "Logic/Undergrounds/" + undergroundTypeOfThisTileset + "/Tilesets/" + Chunk.Metadata.DungeonNode.Dungeon.TilesetFilename+".xml";
                        // A stored name with no matching file in the current type folder is
                        // reported and cleared, which falls through to a fresh random pick. This
                        // can happen when a change in the platform percentage switches the
                        // underground type, and with it the folder.
                        if ( !File.Exists( filepath ) ) {
                            Debug.Log( "Did not find prior tileset: " + filepath );
                            ZenmevelGUIManager.Instance.AddLocalMessage("Did not find prior tileset: " + filepath, ColorMath.LightRed);
                            filepath = "";
                        }
                    }
                    if ( filepath == "" ) {
                        // Only .xml files directly in the folder count, and subfolders are
                        // ignored. A missing folder makes Directory.GetFiles throw rather than
                        // reach the empty check.
                        string[] filepaths = Directory.GetFiles(Configuration.CurrentDirectory + "Logic/Undergrounds/" + undergroundTypeOfThisTileset + "/Tilesets/", "*.xml", SearchOption.TopDirectoryOnly);
                        if ( filepaths.Length <= 0 ) {
                            Debug.Log("No underground Tileset found! " + Configuration.CurrentDirectory + "Logic/Undergrounds/" + undergroundTypeOfThisTileset + "/Tilesets/");
                            ZenmevelGUIManager.Instance.AddLocalMessage("No underground Tileset found! " + Configuration.CurrentDirectory + "Logic/Undergrounds/" + undergroundTypeOfThisTileset + "/Tilesets/", ColorMath.LightRed);
                            // With no files the step ends without running a tileset and without
                            // drawing from the random generator.
                            return;
                        }
                        else {
                            List<string> searchBag = new List<string>();
                            // Repeats the whole file list until the bag holds at least five
                            // entries. For example, 2 files take three passes and give 6 entries,
                            // while 7 files give 7 after one pass. The loop ends because the list
                            // is known to be non-empty here.
                            while ( searchBag.Count <= 4 ) {
                                for ( int i = 0; i < filepaths.Length; i++ )
                                    searchBag.Add( filepaths[ i ] );
                            }
                            Configuration.ExpandListToMinimumGoodSizeForRandomChoice( searchBag );
                            // The draw uses the generator passed in by the caller, so the same
                            // seed and the same folder contents give the same file.
                            filepath = searchBag[ Random.Next( 0, searchBag.Count ) ];
                            // The name is stored without its extension, matching how the reuse
                            // branch rebuilds the path by appending .xml.
                            Chunk.Metadata.DungeonNode.Dungeon.TilesetFilename = Path.GetFileNameWithoutExtension( filepath ); //this will serve to make sure all chunks get the same file
                            // The new name lives on the dungeon, so the region must be saved for a
                            // reload to keep the same tileset.
                            Chunk.Region.MarkInteriorAsNeedingToBeSavedToDisk();
                        }
                    }
                    else {
                        // The random pick draws exactly one value, so discarding one here keeps
                        // every later step on the same sequence.
                        Random.Next(); //this is to make sure all walking orders are preserved for compatibility reasons
                    }
                    // The script is loaded from the chosen path and shares the outer context and
                    // random generator with this step.
                    ExecuteScript( Chunk, OuterContext, new SubChunkScript( Chunk.Region, Chunk.Metadata.DungeonNode.Dungeon, filepath, true ), Random );
                }
        }
        else if ( interiorGenData != null ) {
            // Non-null data with an empty script type stops here, so the ground-level case is
            // never tried for such chunks.
            if ( interiorGenData.InteriorChunkScriptType == "" )
                return; //that's fine, it's the non-interior part of the map! :)
            string interiorTypeOfThisTileset = interiorGenData.InteriorChunkScriptType;
            {
                {
                    string filepath = "";
                    if (Chunk.Metadata.DungeonNode.Dungeon.TilesetFilename != "") {
                        // Same reuse-or-pick flow as the underground case, with the folder under
                        // Logic/Interiors named by the interior script type.
                        filepath = Configuration.CurrentDirectory + "Logic/Interiors/" + interiorTypeOfThisTileset + "/Tilesets/" + Chunk.Metadata.DungeonNode.Dungeon.TilesetFilename+".xml";
                        if ( !File.Exists( filepath ) ) {
                            Debug.Log( "Did not find prior tileset: " + filepath );
                            ZenmevelGUIManager.Instance.AddLocalMessage("Did not find prior tileset: " + filepath, ColorMath.LightRed);
                            filepath = "";
                        }
                    }
                    if ( filepath == "" ) {
                        string[] filepaths = Directory.GetFiles(Configuration.CurrentDirectory + "Logic/Interiors/" + interiorTypeOfThisTileset + "/Tilesets/", "*.xml", SearchOption.TopDirectoryOnly);
                        if ( filepaths.Length <= 0 ) {
                            Debug.Log("No interior Tileset found! " + Configuration.CurrentDirectory + "Logic/Interiors/" + interiorTypeOfThisTileset + "/Tilesets/");
                            ZenmevelGUIManager.Instance.AddLocalMessage("No interior Tileset found! " + Configuration.CurrentDirectory + "Logic/Interiors/" + interiorTypeOfThisTileset + "/Tilesets/", ColorMath.LightRed);
                            return;
                        }
                        else {
                            List<string> searchBag = new List<string>();
                            while ( searchBag.Count <= 4 ) {
                                for ( int i = 0; i < filepaths.Length; i++ )
                                    searchBag.Add( filepaths[ i ] );
                            }
                            Configuration.ExpandListToMinimumGoodSizeForRandomChoice( searchBag );
                            filepath = searchBag[ Random.Next( 0, searchBag.Count ) ];
                            Chunk.Metadata.DungeonNode.Dungeon.TilesetFilename = Path.GetFileNameWithoutExtension( filepath ); //this will serve to make sure all chunks get the same file
                            Chunk.Region.MarkInteriorAsNeedingToBeSavedToDisk();
                        }
                    }
                    else {
                        Random.Next(); //this is to make sure all walking orders are preserved for compatibility reasons
                    }
                    ExecuteScript( Chunk, OuterContext, new SubChunkScript( Chunk.Region, Chunk.Metadata.DungeonNode.Dungeon, filepath, true ), Random );
                }
            }
        }
        else if ( Chunk.GetIsGroundLevelChunk() ) {
            {
                string filepath = "";
                if (Chunk.Metadata.DungeonNode.Dungeon.TilesetFilename != "") {
                    // The surface folder is named by the region's type rather than by any
                    // underground or interior type.
                    filepath = Configuration.CurrentDirectory + "Logic/Regions/" + Chunk.Region.TypeData.Type + "/Tilesets/" + Chunk.Metadata.DungeonNode.Dungeon.TilesetFilename+".xml";
                    if ( !File.Exists( filepath ) ) {
                        Debug.Log( "Did not find prior tileset: " + filepath );
                        ZenmevelGUIManager.Instance.AddLocalMessage("Did not find prior tileset: " + filepath, ColorMath.LightRed);
                        filepath = "";
                    }
                }
                if ( filepath == "" ) {
                    string[] filepaths = Directory.GetFiles(Configuration.CurrentDirectory + "Logic/Regions/" + Chunk.Region.TypeData.Type + "/Tilesets/", "*.xml", SearchOption.TopDirectoryOnly);
                    if ( filepaths.Length <= 0 ) {
                        Debug.Log("No surface Tileset found! " + Configuration.CurrentDirectory + "Logic/Regions/" + Chunk.Region.TypeData.Type + "/Tilesets/");
                        ZenmevelGUIManager.Instance.AddLocalMessage("No surface Tileset found! " + Configuration.CurrentDirectory + "Logic/Regions/" + Chunk.Region.TypeData.Type + "/Tilesets/", ColorMath.LightRed);
                        return;
                    }
                    else {
                        List<string> searchBag = new List<string>();
                        while ( searchBag.Count <= 4 ) {
                            for ( int i = 0; i < filepaths.Length; i++ )
                                searchBag.Add( filepaths[ i ] );
                        }
                        Configuration.ExpandListToMinimumGoodSizeForRandomChoice( searchBag );
                        filepath = searchBag[ Random.Next( 0, searchBag.Count ) ];
                        Chunk.Metadata.DungeonNode.Dungeon.TilesetFilename = Path.GetFileNameWithoutExtension( filepath ); //this will serve to make sure all chunks get the same file
                        Chunk.Region.MarkInteriorAsNeedingToBeSavedToDisk();
                    }
                }
                else {
                    Random.Next(); //this is to make sure all walking orders are preserved for compatibility reasons
                }
                ExecuteScript( Chunk, OuterContext, new SubChunkScript( Chunk.Region, Chunk.Metadata.DungeonNode.Dungeon, filepath, true ), Random );
            }
        }
    }

    /// <summary>
    /// Runs the steps strictly in list order through TryExecute, so each step sees the chunk state
    /// and random sequence left by the one before it.
    /// </summary>
    private void ExecuteScript( Chunk Chunk, ChunkScriptContext Context, SubChunkScript Script, MersenneTwister Random ) {
        for ( int i = 0; i < Script.Steps.Count; i++ ) {
            // Times each step with the map generator's shared timer, reading it before and after
            // the call.
            long startMS = MapGenerator.timer.ElapsedMilliseconds;
            if ( Game.Instance.DebugOutputOn )
                Debug.Log("Tileset-Step: "+Script.Steps[ i ].GetType());
            Script.Steps[ i ].TryExecute( Chunk, Context, Random );
            long endMS = MapGenerator.timer.ElapsedMilliseconds;
            // Slow-step logging is skipped on a multiplayer server. Elsewhere a step taking over
            // 100 ms is logged; for example readings of 40 and 190 give 150 ms, which is logged.
            if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer ) {
                long elapsed = endMS - startMS;
                if ( elapsed > 100 )
                    Debug.Log(Script.Steps[ i ].OriginalNodeName+" Elapsed MS: "+elapsed);
            }
        }
    }

    /// <summary>
    /// Selects the underground case ahead of the interior and ground-level cases in Execute.
    /// </summary>
    public bool WillBeForUnderground = false;
}
