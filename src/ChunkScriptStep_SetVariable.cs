/*
 * Parses a chunk-script step from XML that binds a one-character variable to sets of layer
 * choices, entity choices and an extra random range. At execution it stores those values on the
 * context's variable with that character, creating the variable if needed. Entity choices are
 * parsed on first execution because that parse needs the chunk's tier. ChunkScriptVariable carries
 * the values that other steps read back by character.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

public class ChunkScriptStep_SetVariable : ChunkScriptStep
{
    char Character;
    /// <summary>
    /// One inner list per layer_types attribute; stays null without layer_types, and the variable
    /// then gets null too.
    /// </summary>
    List<List<ChunkScriptLayerPossibility>> LayerPossibilities = null;
    string entityTypesToParse;
    /// <summary>
    /// Null without entity_types; otherwise created empty here and filled in Execute from
    /// entityTypesToParse.
    /// </summary>
    List<ChunkScriptEntityPossibility> EntityPossibilities = null;
    int ExtraRandomRange;

    public ChunkScriptStep_SetVariable()
        : base()
    {
        
    }
    public override void ReadFromNode(Region Region, DungeonMetadata Dungeon, System.Xml.XmlNode Node)
    {
        XmlAttribute attr = Node.Attributes["character"];
        if (attr != null)
        {
            // Only the first character of the attribute is kept.
            this.Character = attr.Value[0];
        }
        attr = Node.Attributes["layer_types"];
        if (attr != null)
        {
            List<ChunkScriptLayerPossibility> layerPossibilities = new List<ChunkScriptLayerPossibility>();
            this.LayerPossibilities = new List<List<ChunkScriptLayerPossibility>>();
            this.LayerPossibilities.Add(layerPossibilities);
            ChunkScript.ParseCommaDelimitedStringIntoLayerPossibilitiesList(attr.Value, layerPossibilities);
            // Further sets are read from layer_types2, layer_types3 and so on, and the loop stops
            // at the first missing number. So if layer_types2 is absent, layer_types3 is never
            // read.
            int counter = 2;
            while (attr != null)
            {
                attr = Node.Attributes["layer_types" + counter];
                if (attr != null)
                {
                    layerPossibilities = new List<ChunkScriptLayerPossibility>();
                    this.LayerPossibilities.Add(layerPossibilities);
                    ChunkScript.ParseCommaDelimitedStringIntoLayerPossibilitiesList(attr.Value, layerPossibilities);
                    counter++;
                }
            }
            
        }
        attr = Node.Attributes["entity_types"];
        if (attr != null)
        {
            this.EntityPossibilities = new List<ChunkScriptEntityPossibility>();
            this.entityTypesToParse = attr.Value;
        }
        attr = Node.Attributes["extra_random_range"];
        if (attr != null)
        {
            this.ExtraRandomRange = Convert.ToInt32(attr.Value);
        }
    }
    protected override void Execute(Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random)
    {
        // The list is filled on the first execution using that chunk's effective tier, and later
        // executions reuse it while it is non-empty. If the parse added nothing, it is tried again
        // next time.
        if (this.EntityPossibilities != null && this.EntityPossibilities.Count == 0)
            ChunkScript.ParseCommaDelimitedStringIntoEntityPossibilitiesList(this.entityTypesToParse, this.EntityPossibilities, Chunk.GetEffectiveChunkTier());
        ChunkScriptVariable var = Context.GetVariableByCharacter(this.Character);
        if (var == null)
        {
            var = Context.CreateNewVariable(this.Character);
        }
        // The variable receives references to this step's lists, not copies, so every chunk that
        // runs this step shares them.
        var.LayerPossibilities = this.LayerPossibilities;
        var.EntityPossibilities = this.EntityPossibilities;
        var.ExtraRandomRange = this.ExtraRandomRange;
    }
}

public class ChunkScriptVariable
{
    public char Character;
    public List<List<ChunkScriptLayerPossibility>> LayerPossibilities = null;
    public List<ChunkScriptEntityPossibility> EntityPossibilities = null;
    public int ExtraRandomRange;
    public int ChanceOutOf100OfPlacingLayers;
    public bool FillContiguousAreaWithSameVariable = false;
    public TileBehaviorType BehaviorType = TileBehaviorType.Normal;
    public string AppendToEndOfLayerSelection = "";

    /// <summary>
    /// Private, so outside code must use Create.
    /// </summary>
    ChunkScriptVariable()
    {

    }

    /// <summary>
    /// Sets only the five given fields; FillContiguousAreaWithSameVariable, BehaviorType and
    /// AppendToEndOfLayerSelection keep their defaults.
    /// </summary>
    public static ChunkScriptVariable Create(char Character, List<List<ChunkScriptLayerPossibility>> LayerPossibilities, List<ChunkScriptEntityPossibility> EntityPossibilities, int ExtraRandomRange, int ChanceOutOf100OfPlacingLayers)
    {
        return new ChunkScriptVariable()
        {
            Character=Character,
            LayerPossibilities=LayerPossibilities,
            EntityPossibilities=EntityPossibilities,
            ExtraRandomRange=ExtraRandomRange,
            ChanceOutOf100OfPlacingLayers = ChanceOutOf100OfPlacingLayers
        };
    }
}
