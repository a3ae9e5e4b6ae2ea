/*
 * Places at most one entity, drawn from a configured list of possibilities, into a chunk. Before
 * placing, it applies a percent roll, an optional per-chunk cap and the same enemy and small-chunk
 * checks used for seeding buildings. ReadFromNode reads the attributes, Execute parses the types
 * string on its first run, and a static working list is used to count matching entities that
 * already exist.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class ChunkScriptStep_SeedSingleObject : ChunkScriptStep
{
    public ChunkScriptStep_SeedSingleObject()
    { }

	private string entityTypesToParse;
	private List<ChunkScriptEntityPossibility> EntityPossibilities = null;
	/// <summary>
	/// The defaults are: always include, 20 placement rechecks, and no cap while MaxInChunk is 0.
	/// </summary>
	public int PercentChanceToInclude = 100;
	public int NumberOfTriesIfCollides = 20;
	public int MaxInChunk = 0;

	public override void ReadFromNode( Region Region, DungeonMetadata Dungeon, XmlNode Node )
	{
		this.EntityPossibilities = new List<ChunkScriptEntityPossibility>();
		
		entityTypesToParse = Node.Attributes["entity_types"].Value;
		XmlAttribute attr = Node.Attributes["percent_chance_to_include"];
		if ( attr != null )
			this.PercentChanceToInclude = Convert.ToInt32( attr.Value );
		attr = Node.Attributes["number_tries_if_collides"];
		if ( attr != null )
			this.NumberOfTriesIfCollides = Convert.ToInt32( attr.Value );
		attr = Node.Attributes["max_in_chunk"];
		if ( attr != null )
			this.MaxInChunk = Convert.ToInt32( attr.Value );
	}

	protected override void Execute( Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random )
	{
		// Parsed once with the tier of the first chunk this step runs on; an empty result is
		// parsed again on the next call.
		if ( this.EntityPossibilities != null && this.EntityPossibilities.Count == 0)
			ChunkScript.ParseCommaDelimitedStringIntoEntityPossibilitiesList(this.entityTypesToParse, this.EntityPossibilities, Chunk.GetEffectiveChunkTier());
	
		if ( this.EntityPossibilities.Count == 0 )
			return;
		if ( this.PercentChanceToInclude < 100 )
		{
			// With a value of 30, rolls up to and including 30 go on, and any higher roll skips
			// the step.
			if ( Random.Next( 0, 100 ) > this.PercentChanceToInclude )
				return;
		}

		if ( this.MaxInChunk > 0 )
		{
			// The working list gathers every type any possibility could yield, and existing
			// entities are counted against it; with a cap of 2, the step returns as soon as the
			// second match is found.
			ChunkScriptStep_SeedSingleObject.workingEntityTypes.Clear();
			for ( int i = 0; i < this.EntityPossibilities.Count; i++ )
				this.EntityPossibilities[i].ExpandAllTypesToWorkingList(Context, ChunkScriptStep_SeedSingleObject.workingEntityTypes);
			int foundInRoom = 0;
			for ( int i = 0; i < Chunk.GameEntities.Count; i++ )
			{
				GameEntity gameEntity = Chunk.GameEntities[i];
				
				for ( int j = 0; j < ChunkScriptStep_SeedSingleObject.workingEntityTypes.Count; j++ )
				{
					if ( gameEntity.TypeData.Type == ChunkScriptStep_SeedSingleObject.workingEntityTypes[j] )
					{
						foundInRoom++;
						
						if ( foundInRoom >= this.MaxInChunk )
							return;
					}
				}
			}
		}

		GameEntityType type = this.EntityPossibilities[Random.Next(0, this.EntityPossibilities.Count)].DrawTypeOutOfBag(Context, Random);
		GameEntityTypeData typeData = GameEntityTypeData.Lookup[(int)type];
		// These checks run for every chunk, test chunks included, unlike the building step's
		// checks.
		if ( (typeData.ActorSubData != null && typeData.ActorSubData.MonsterScale != MonsterScale.None) ||
			(typeData.StaticObjectSubData != null && typeData.StaticObjectSubData.TouchingPlayersUseThisOnThemselves != AbilityType.None ) )
		{
			//care about whether we are supposed to seed enemies in this chunk
			if ( !Chunk.GetShouldSeedEnemiesInChunk() )
				return;
		}

		if ( typeData.StaticObjectSubData != null && !typeData.StaticObjectSubData.MayBeSeededInSmallishChunks)
		{
			if ( !Chunk.GetMaySeedEntitiesThatMayNotBeSeededInSmallishChunks() )
				return;
		}

		// Foreground draw depths are never placed in mission staging
		// area chunks.
		if ( typeData.EntityDrawDepth >= GameEntityDepth.Foreground)
		{
			// Metadata is checked for null only here; the earlier checks reach the chunk without
			// that guard.
			if ( Chunk.Metadata != null && Chunk.Metadata.DungeonNode.GetIsMissionStagingAreaNode() )
				return;
		}

		ZenmevelPoint worldGenLocation;
		if ( Context.IntraChunkFocalPoint.X > 0 )
		{
			Chunk.FillContiguousSeedReadyTilesNearFocalPoint( Context.IntraChunkFocalPoint, typeData.CollisionProfile.SeedingType );
			worldGenLocation = Chunk.GetRandomLocationForNewEntityOfType(type, FindLocationType.NonBossORNPC, Context.IntraChunkFocalPoint, CollisionFlags.None, PlayerCollisionType.None, this.NumberOfTriesIfCollides, true, SortMethod.Random, Override.None, Random);			
		}
		else
			worldGenLocation = Chunk.GetRandomLocationForNewEntityOfType(type, FindLocationType.NonBossORNPC, CollisionFlags.None, PlayerCollisionType.None, this.NumberOfTriesIfCollides, true, SortMethod.Random, Override.None, Random);
		// An X of zero or less means no free spot was found within NumberOfTriesIfCollides tries,
		// so nothing is placed.
		if ( worldGenLocation.X <= 0 )
			return;

		// The first successful placement after a request sets the focal point for later steps, and
		// the flag is cleared so it is set only once.
		if ( Context.ShouldSetIntraChunkFocalPoint )
		{
			Context.IntraChunkFocalPoint = worldGenLocation;
			Context.ShouldSetIntraChunkFocalPoint = false;
		}

		GameEntity newEntity = Chunk.ResultGenerationOnly_AddNewEntity(type, worldGenLocation, 1f, Random );
		// The chunk's working lists are cleared only on the path where an entity was added.
		Chunk.ClearAllWorkingLists();
	}

	/// <summary>
	/// Static scratch list shared by all instances and refilled on each capped Execute.
	/// </summary>
	private static List<GameEntityType> workingEntityTypes = new List<GameEntityType>();
}
