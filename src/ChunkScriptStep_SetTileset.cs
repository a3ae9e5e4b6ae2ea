/*
 * Fills a named tileset in the chunk-script context from layer and entity choices given as
 * attributes. ReadFromNode parses the layers and filters up front but keeps the entity text raw,
 * because entity parsing needs the chunk's tier, which only Execute has. Execute skips chunks that
 * fail the node-type or destroyed-node filters, then fetches or creates the tileset by name and
 * overwrites its layer and entity lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using UnityEngine.SceneManagement;

public class ChunkScriptStep_SetTileset : ChunkScriptStep
{
	private String Name;
	private String entityTypesToParse;
	
	private List<ChunkScriptLayerPossibility> LayerPossibilities = null;
	private List<ChunkScriptLayerPossibility> ChooseOnlyOneLayerPossibilities = null;
	/// <summary>
	/// The number of copies of the one randomly chosen layer to append; zero or less appends none.
	/// </summary>
	private int NumberTimesToAddChooseOnlyOne = 1;
	private List<ChunkScriptEntityPossibility> EntityPossibilities = null;
	
	private List<DungeonNodeType> RestrictedToDungeonNodeTypes = null;
	private Boolean RestrictedToDestroyedNodes = false;
	
	public ChunkScriptStep_SetTileset() : base()
	{
		
	}
	
	public override void ReadFromNode(Region Region, DungeonMetadata Dungeon, XmlNode Node)
	{
		XmlAttribute nameAttr = Node.Attributes["name"];
		if (nameAttr != null)
		{
			this.Name = nameAttr.Value;
		}
		XmlAttribute layerTypesAttr = Node.Attributes["layer_types"];
		if (layerTypesAttr != null)
		{
			this.LayerPossibilities = new List<ChunkScriptLayerPossibility>();
			ChunkScript.ParseCommaDelimitedStringIntoLayerPossibilitiesList(layerTypesAttr.Value, LayerPossibilities);
		}
		//RANDOM SELECTION:
		XmlAttribute chooseOnlyOneLayerTypesAttr = Node.Attributes["choose_one_layer_types"];
		if (chooseOnlyOneLayerTypesAttr != null)
		{
			this.ChooseOnlyOneLayerPossibilities = new List<ChunkScriptLayerPossibility>();
			ChunkScript.ParseCommaDelimitedStringIntoLayerPossibilitiesList(chooseOnlyOneLayerTypesAttr.Value, this.ChooseOnlyOneLayerPossibilities);
		}
		XmlAttribute NumberTimesToAddChooseOnlyOneAttr = Node.Attributes["number_times_to_add_choose_only_one"];
		if ( NumberTimesToAddChooseOnlyOneAttr != null )
		{
			this.NumberTimesToAddChooseOnlyOne = Convert.ToInt32( NumberTimesToAddChooseOnlyOneAttr.Value );
		}
		
		XmlAttribute entityTypesAttr = Node.Attributes["entity_types"];
		if (entityTypesAttr != null)
		{
			this.EntityPossibilities = new List<ChunkScriptEntityPossibility>();
			// The empty list marks that parsing is still pending; Execute fills it on first use.
			entityTypesToParse = entityTypesAttr.Value;
		}
		
		XmlAttribute restrictedToNodeTypesAttr = Node.Attributes["restricted_to_node_types"];
		if ( restrictedToNodeTypesAttr != null )
		{
			this.RestrictedToDungeonNodeTypes = new List<DungeonNodeType>();
			ChunkScript.ParseCommaDelimitedStringIntoDungeonNodeTypeList( restrictedToNodeTypesAttr.Value, this.RestrictedToDungeonNodeTypes );
		}
		XmlAttribute RestrictedToDestroyedNodesAttr = Node.Attributes["restricted_to_destroyed_nodes"];
		if ( RestrictedToDestroyedNodesAttr != null )
			RestrictedToDestroyedNodes = Convert.ToBoolean( RestrictedToDestroyedNodesAttr.Value );
	}

	protected override void Execute(Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random)
	{
		// Parsing happens only while the list is empty; once it is filled it is reused for every
		// later chunk, so the tier of the chunk that filled it applies to all of them.
		if ( EntityPossibilities != null && EntityPossibilities.Count == 0 )
			ChunkScript.ParseCommaDelimitedStringIntoEntityPossibilitiesList( entityTypesToParse, EntityPossibilities, Chunk.GetEffectiveChunkTier() );
		
		// This checks NodeType, not EffectiveNodeTypeForRestrictions, and both this filter and the
		// destroyed-node filter must pass.
		if ( this.RestrictedToDungeonNodeTypes != null && this.RestrictedToDungeonNodeTypes.Count > 0 )
		{
			if ( !this.RestrictedToDungeonNodeTypes.Contains( Chunk.Metadata.DungeonNode.NodeType ) )
				return;
		}
		if ( this.RestrictedToDestroyedNodes && !Chunk.Metadata.DungeonNode.HasBeenDestroyed )
			return;
		
		// A tileset with this name may already exist from an earlier step; its layer and entity
		// lists are replaced, not merged.
		ChunkScriptTileset Tileset = Context.GetTilesetByName( this.Name );
		if ( Tileset == null )
		{
			Tileset = Context.CreateNewTileset( this.Name );
		}
		// Gives the tileset a copy of the step's list, so the Add calls below grow only the
		// tileset's list and each execution starts again from the step's own possibilities.
		Tileset.LayerPossibilities = this.LayerPossibilities == null ? null : new List<ChunkScriptLayerPossibility>( this.LayerPossibilities );
		//RANDOM SELECTION:
		if ( this.ChooseOnlyOneLayerPossibilities != null && this.ChooseOnlyOneLayerPossibilities.Count > 0 )
		{
			if ( Tileset.LayerPossibilities == null )
				Tileset.LayerPossibilities = new List<ChunkScriptLayerPossibility>();
			// One entry is drawn per execution and added NumberTimesToAddChooseOnlyOne times after
			// the fixed layers, so a value of 3 gives three identical entries.
			ChunkScriptLayerPossibility PossibilityToPickFrom = this.ChooseOnlyOneLayerPossibilities[ Random.Next(0, this.ChooseOnlyOneLayerPossibilities.Count)];
			for ( int i = 0; i < this.NumberTimesToAddChooseOnlyOne; i++ )
			{
				Tileset.LayerPossibilities.Add( PossibilityToPickFrom );
			}
		}
	
		// Unlike the layer list, this is the step's own list object, shared by every tileset the
		// step sets.
		Tileset.EntityPossibilities = this.EntityPossibilities;
	}
}

/// <summary>
/// Built only through Create, since the constructor is private; the fields stay public so that
/// steps such as SetTileset can replace the lists later.
/// </summary>
public class ChunkScriptTileset
{
	public String Name;
	public List<ChunkScriptLayerPossibility> LayerPossibilities = null;
	public List<ChunkScriptEntityPossibility> EntityPossibilities = null;
	
	private ChunkScriptTileset()
	{
		
	}
	
	public static ChunkScriptTileset Create(String Name, List<ChunkScriptLayerPossibility> LayerPossibilities, List<ChunkScriptEntityPossibility> EntityPossibilities)
	{
		return new ChunkScriptTileset() { Name = Name, LayerPossibilities = LayerPossibilities, EntityPossibilities = EntityPossibilities };
	}
}
