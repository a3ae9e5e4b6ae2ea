using System;
using System.Xml;
using UnityEngine;

/// <summary>
/// The generic parent class of a step of a chunk script.  Should further divert into all of the actual steps we use.
/// </summary>
public abstract class ChunkScriptStep {
    /// <summary>
    /// If defined, this was imported from an external file, like a library.  This tells which file it was loaded from.
    /// </summary>
    public string Filename;
    public string OriginalNodeName = "";

    /// <summary>
    /// The percent chance that this step will be executed.
    /// </summary>
    public int ScriptChance = 100;

    protected ChunkScriptStep () {
    }

    /// <summary>
    /// Reads all information about this step from the Node specified.
    /// </summary>
    public abstract void ReadFromNode ( Region Region, DungeonMetadata Dungeon, XmlNode Node );

    /// <summary>
    /// Performs the step.  This is not publicly visible, because it must use TryExecute in order to handle script chance.
    /// </summary>
    protected abstract void Execute ( Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random );

    /// <summary>
    /// The traditional way of performing a step.
    /// </summary>
    public void TryExecute(Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random) {
        // At 100 or more the step always runs. Otherwise it runs when a roll from 0 to 99 is below
        // ScriptChance, so 30 means about a 30% chance.
        if ( ScriptChance < 100 ) {
            if ( Random.Next( 0, 100 ) >= ScriptChance ) return;
        }
        Execute( Chunk, Context, Random );
    }


    #region Static methods to handle creating one of these child classes
    /// <summary>
    /// Takes in a Node representing a step node, and returns an instance of one of our ChunkScriptStep child classes.
    /// </summary>
    public static ChunkScriptStep ReadStepNode ( Region Region, DungeonMetadata Dungeon, XmlNode Node, string Filename ) {
        ChunkScriptStep Output;

        switch ( Node.Name ) {
            // XML comments inside a script produce no step, and callers must skip nulls.
            case "#comment":
                return null;

            case "seed_random_trees":
                Output = new ChunkScriptStep_SeedRandomTrees();
                break;
            case "seed_building":
                Output = new ChunkScriptStep_SeedBuilding();
                break;
            case "seed_single_object":
                Output = new ChunkScriptStep_SeedSingleObject();
                break;
            case "invoke_sub_chunk_script":
                Output = new ChunkScriptStep_InvokeUnboundedSubChunkScript();
                break;
            case "seed_cluster_of_entities":
                Output = new ChunkScriptStep_SeedClusterOfEntities();
                break;
            case "set_variable":
                Output = new ChunkScriptStep_SetVariable();
                break;
            case "set_tileset":
                Output = new ChunkScriptStep_SetTileset();
                break;
            case "make_bottom_of_chunk_accessible":
                Output = new ChunkScriptStep_MakeBottomOfChunkAccessible();
                break;
            case "set_light":
                Output = new ChunkScriptStep_SetLight();
                break;
            case "define_stamp":
                Output = new ChunkScriptStep_DefineStamp();
                break;
            case "place_stamp":
                Output = new ChunkScriptStep_PlaceStamp();
                break;
            case "define_entity_type_group":
                Output = new ChunkScriptStep_DefineEntityTypeGroup();
                break;
            case "define_layer_type_group":
                Output = new ChunkScriptStep_DefineLayerTypeGroup();
                break;
            case "seed_floating_decorations":
                Output = new ChunkScriptStep_SeedFloatingDecorations();
                break;
            


            // Unknown node names are reported both on screen and in the log, and are then skipped
            // by returning null.
            default:
                ZenmevelGUIManager.Instance.AddLocalMessage( "Unknown step node name '" + Node.Name + "'", ColorMath.LightRed );
                Debug.Log( "Unknown step node name '" + Node.Name + "'" );
                return null;
        }

        XmlAttribute attributeCheck;

        attributeCheck = Node.Attributes["script_chance"];
        // Convert.ToInt32 throws on text that is not a number, which aborts reading the step.
        if ( attributeCheck != null ) Output.ScriptChance = Convert.ToInt32( attributeCheck.Value );

        Output.OriginalNodeName = Node.Name;
        Output.Filename = Filename;
        // The subclass reads its own attributes last, after the chance, node name and file name
        // have been set.
        Output.ReadFromNode( Region, Dungeon, Node );
        return Output;
    }
    #endregion

}
