/*
 * Reads up to three optional attributes into fields once, then on each Execute finds the named
 * layer group in the context, or creates it, and overwrites its possibilities and extra random
 * range with those fields.
 */
using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The layer counterpart of ChunkScriptStep_DefineEntityTypeGroup: defines or redefines a named
/// group of layer possibilities in the script context.
/// </summary>
public class ChunkScriptStep_DefineLayerTypeGroup : ChunkScriptStep
{
	private string GroupName;
	/// <summary>
	/// Stays null when the node has no layer_possibilities attribute, and Execute then writes that
	/// null into the group.
	/// </summary>
	private List<ChunkScriptLayerPossibility> LayerPossibilities = null;
	private int ExtraRandomRange;

	public override void ReadFromNode( Region Region, DungeonMetadata Dungeon, XmlNode Node )
	{
		XmlAttribute att;
		att = Node.Attributes[ "group_name" ];
		if ( att != null )
			this.GroupName = att.Value;

		att = Node.Attributes[ "layer_possibilities" ];
		if ( att != null )
		{
			this.LayerPossibilities = new List<ChunkScriptLayerPossibility>();
			ChunkScript.ParseCommaDelimitedStringIntoLayerPossibilitiesList( att.Value, this.LayerPossibilities );
		}

		att = Node.Attributes[ "extra_random_range" ];
		if ( att != null )
			this.ExtraRandomRange = Convert.ToInt32( att.Value );
	}

	protected override void Execute( Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random )
	{
		ChunkScriptLayerTypeGroup Template = Context.GetLayerTypeGroupByName( GroupName );
		if ( Template == null )
			Template = Context.CreateLayerTypeGroup( GroupName );
		// The group gets this step's own list object, not a copy, so both share it; any
		// possibilities the group held before are replaced, never merged.
		Template.LayerPossibilities = LayerPossibilities;
		Template.ExtraRandomRange = ExtraRandomRange;
	}
}
