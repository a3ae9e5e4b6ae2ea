/*
 * Reads an entity-type group definition from script XML, and on execution turns its
 * comma-delimited list into entity possibilities and registers them under the group's name in the
 * chunk script context. Types are drawn at random. A group picks one entry by index. A possibility
 * resolves through a named group, a named tileset or its direct type, and nested groups or
 * tilesets are followed recursively. ExpandAllTypesToWorkingList walks the same graph to collect
 * every reachable type without drawing.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public class ChunkScriptStep_DefineEntityTypeGroup : ChunkScriptStep
{
	//.................  Script data from XML .................
	private string GroupName;
	private List<ChunkScriptEntityPossibility> EntityPossibilities = null;
	private string entityTypesToParse;
	private int ExtraRandomRange;

	public ChunkScriptStep_DefineEntityTypeGroup() //constructor
	{
	}

	public override void ReadFromNode( Region Region, DungeonMetadata Dungeon, XmlNode Node )
	{
		XmlAttribute att;
		att = Node.Attributes["group_name"];
		if ( att != null )
			this.GroupName = att.Value;
		
		// The list is created here but stays empty, because parsing waits until Execute, where the
		// chunk's effective tier is known. Without this attribute the list stays null and the
		// group has no possibilities to draw from.
		att = Node.Attributes[ "entity_possibilities" ];
		if ( att != null )
		{
			this.EntityPossibilities = new List<ChunkScriptEntityPossibility>();
			entityTypesToParse = att.Value;
		}

		att = Node.Attributes["extra_random_range"];
		if ( att != null )
			this.ExtraRandomRange = Convert.ToInt32(att.Value);

	}
	
	protected override void Execute( Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random )
	{
		// Parsing runs only while the list is empty, so the first execution fills it and later
		// executions reuse the parsed entries.
		if ( EntityPossibilities != null && EntityPossibilities.Count == 0 )
			ChunkScript.ParseCommaDelimitedStringIntoEntityPossibilitiesList( entityTypesToParse, EntityPossibilities, Chunk.GetEffectiveChunkTier() ); //Do it here rather than as a complex script context var so that advanced chunks with an old scenario will be forced to recalc their entity lists
		
		ChunkScriptEntityTypeGroup Template = Context.GetEntityTypeGroupByName( GroupName );
		if ( Template == null )
		{
			Template = Context.CreateEntityTypeGroup( GroupName );
		}
		// The group holds a reference to this step's list rather than its own copy. An existing
		// group with the same name is overwritten, not merged.
		Template.EntityPossibilities = EntityPossibilities;
		Template.ExtraRandomRange = ExtraRandomRange;
	}
}
public class ChunkScriptEntityTypeGroup
{
	public string GroupName;
	public List<ChunkScriptEntityPossibility> EntityPossibilities = null;
	public int ExtraRandomRange;

	private ChunkScriptEntityTypeGroup() { }
	public static ChunkScriptEntityTypeGroup Create( string GroupName, List<ChunkScriptEntityPossibility> EntityPossibilities, int ExtraRandomRange )
	{
		ChunkScriptEntityTypeGroup toReturn = new ChunkScriptEntityTypeGroup();
		toReturn.GroupName = GroupName;
		toReturn.EntityPossibilities = EntityPossibilities;
		toReturn.ExtraRandomRange = ExtraRandomRange;
		return toReturn;
	}
	/// <summary>
	/// Draws one slot from a window of possibilityCount + ExtraRandomRange, and slots past the end
	/// of the list give None, so ExtraRandomRange adds empty outcomes. With 3 possibilities and a
	/// range of 2, draws 0 to 2 pick that entry, which may itself draw from a nested group or
	/// tileset, and draws of 3 or more return None.
	/// </summary>
	public GameEntityType DrawTypeOutOfBag( ChunkScriptContext Context, MersenneTwister Random )
	{
		int possibilityCount = this.EntityPossibilities != null ? this.EntityPossibilities.Count : 0;
		int numToDraw = Random.Next( 0, possibilityCount + ExtraRandomRange );
		if ( numToDraw < possibilityCount )
		{
			return this.EntityPossibilities[ numToDraw ].DrawTypeOutOfBag( Context, Random );
		}
		else
		{
			return GameEntityType.None;
		}
	}
}
public struct ChunkScriptEntityPossibility
{
	public GameEntityType DirectEntityType;
	public string GroupName;
	public string TilesetName;
	public bool IsEmpty;

	/// <summary>
	/// The checks are ordered: IsEmpty wins, then GroupName, then TilesetName. DirectEntityType is
	/// the fallback when no name is set, or when the named group or tileset is missing or has no
	/// possibilities.
	/// </summary>
	public GameEntityType DrawTypeOutOfBag( ChunkScriptContext Context, MersenneTwister Random )
	{
		if ( IsEmpty )
			return GameEntityType.None;
		else if ( GroupName != null )
		{
			ChunkScriptEntityTypeGroup Template = Context.GetEntityTypeGroupByName( this.GroupName );
			if ( Template == null )
			{
				// An unknown group is reported both in the log and as a light-red on-screen
				// message before falling back to DirectEntityType.
				UnityEngine.Debug.Log( "Unknown group name '" + this.GroupName + "'" );
				ZenmevelGUIManager.Instance.AddLocalMessage( "Unknown group name '" + this.GroupName + "'", ColorMath.LightRed );
				return DirectEntityType;
			}
			return Template.DrawTypeOutOfBag( Context, Random );
		}
		else if ( TilesetName != null )
		{
			ChunkScriptTileset Tileset = Context.GetTilesetByName( this.TilesetName );
			if ( Tileset != null )
			{
				if ( Tileset.EntityPossibilities != null && Tileset.EntityPossibilities.Count > 0 )
					return Tileset.EntityPossibilities[ Random.Next( 0, Tileset.EntityPossibilities.Count ) ].DrawTypeOutOfBag( Context, Random ); ;
			}
			return DirectEntityType;
		}
		else
			return DirectEntityType;
	}
	public void ExpandAllTypesToWorkingList( ChunkScriptContext Context, List<GameEntityType> workingEntityTypes )
	{
		if ( IsEmpty )
			return;
		if ( this.GroupName != null )
		{
			ChunkScriptEntityTypeGroup Template = Context.GetEntityTypeGroupByName( this.GroupName );
			if ( Template != null && Template.EntityPossibilities != null )
			{
				for ( int i = 0; i < Template.EntityPossibilities.Count; i++ )
					Template.EntityPossibilities[i].ExpandAllTypesToWorkingList( Context, workingEntityTypes );
			}
		}
		else if ( this.TilesetName != null )
		{
			ChunkScriptTileset Tileset = Context.GetTilesetByName( this.TilesetName );
			if ( Tileset != null && Tileset.EntityPossibilities != null )
			{
				for ( int i = 0; i < Tileset.EntityPossibilities.Count; i++ )
					Tileset.EntityPossibilities[i].ExpandAllTypesToWorkingList( Context, workingEntityTypes );
			}
		}

		// Unlike DrawTypeOutOfBag, this adds the direct type even after a group or tileset was
		// expanded. The Contains check keeps the working list free of duplicates, and None is
		// never added.
		if ( DirectEntityType != GameEntityType.None && !workingEntityTypes.Contains( DirectEntityType ) )
			workingEntityTypes.Add( DirectEntityType );
	}
}
