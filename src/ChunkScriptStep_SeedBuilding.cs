/*
 * Seeds a random number of entities, drawn from a configured list of possibilities, into a chunk
 * during generation, trying the widest ones first. ReadFromNode stores the raw entity_types string
 * and the count range. On its first run, Execute parses that string using the chunk's tier, draws
 * the types, sorts them by collision half-width and calls SeedBuilding for each one. A shared
 * static list holds the drawn types only for the length of one Execute call.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class ChunkScriptStep_SeedBuilding : ChunkScriptStep
{
	public ChunkScriptStep_SeedBuilding()
	{}

	private string entityTypesToParse;
	/// <summary>
	/// Null until ReadFromNode runs; after that, an empty list means the types string has not been
	/// parsed yet.
	/// </summary>
	private List<ChunkScriptEntityPossibility> EntityPossibilities = null;
	public int MinimumNumber = 1;
	public int MaximumNumber = 1;

	public override void ReadFromNode(Region Region, DungeonMetadata Dungeon, XmlNode Node)
	{
		this.EntityPossibilities = new List<ChunkScriptEntityPossibility>();
		
		// entity_types must be present, while minimum_number and maximum_number are optional and
		// keep their default of 1.
		entityTypesToParse = Node.Attributes["entity_types"].Value;
		XmlAttribute attr = Node.Attributes["minimum_number"];
		if (attr != null)
			this.MinimumNumber = Convert.ToInt32(attr.Value);
		attr = Node.Attributes["maximum_number"];
		if (attr != null)
			this.MaximumNumber = Convert.ToInt32(attr.Value);
	}
	/// <summary>
	/// Static scratch list shared by all instances; it is cleared at the start and end of every
	/// Execute, so no types carry over between calls.
	/// </summary>
	private static List<GameEntityTypeData> typeDatasToSeed = new List<GameEntityTypeData>();


	protected override void Execute(Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random)
	{
		// Parsing uses the tier of the first chunk this step runs on, and the filled list is
		// reused for later chunks; if parsing yields nothing, the list stays empty and parsing is
		// tried again on the next call.
		if ( this.EntityPossibilities != null && this.EntityPossibilities.Count == 0)
			ChunkScript.ParseCommaDelimitedStringIntoEntityPossibilitiesList(this.entityTypesToParse, this.EntityPossibilities, Chunk.GetEffectiveChunkTier(), Chunk.Metadata.IsTestChunk );
	
		if ( this.EntityPossibilities.Count == 0 )
			return;
		// Test chunks bypass every location check below; other chunks get no buildings in boss
		// chunks, in dungeons with a parent mission type ID of 0 or more, in the listed node
		// types, or in tutorial chunks.
		if ( !Chunk.Metadata.IsTestChunk )
		{
			if ( Chunk.Metadata.DungeonNode.IsBossChunk )
				return;
			if ( Chunk.Metadata.DungeonNode.Dungeon.ParentMissionTypeID >= 0 )
				return;
			switch ( Chunk.Metadata.DungeonNode.NodeType )
			{
				case DungeonNodeType.GroundLevelOutdoorBoss:
				case DungeonNodeType.GroundLevelSettlement:
				case DungeonNodeType.GroundLevelEvilOutpost:
				case DungeonNodeType.GroundLevelOverlordKeep:
				case DungeonNodeType.GroundLevelPotentialWindshelter:
				case DungeonNodeType.GroundLevelActualWindshelter:
				case DungeonNodeType.GroundLevelMissionStagingArea:
				case DungeonNodeType.GroundLevelMutualBaseAttackBattleground:
				case DungeonNodeType.GroundLevelSecretMissionEntrance:
				case DungeonNodeType.UndergroundSecretMissionEntrance:
				case DungeonNodeType.UndergroundRescueMissionEntrance:
				case DungeonNodeType.UndergroundFormerRescueMissionEntrance:
				case DungeonNodeType.GroundLevelSupplyDepotMeteorStormArea:
				case DungeonNodeType.GroundLevelJourneyToPerfection:
				case DungeonNodeType.UndergroundJourneyToPerfection:
				case DungeonNodeType.GroundLevelScoutEscape:
				case DungeonNodeType.UndergroundScoutEscape:
				case DungeonNodeType.GroundLevelDraconiteDunk:
				case DungeonNodeType.UndergroundDraconiteDunk:
					return;//do not seed buildings in these places - which are or were static terrain generation mini-dungeons
				default:
					if ( Chunk.Metadata.DungeonNode.IsTutorialChunk )
						return;
					break;
			}
		}

		// Adding 1 to the upper bound lets the count reach MaximumNumber, so a minimum of 1 and a
		// maximum of 3 give 1, 2 or 3 entities.
		int count = Random.Next( this.MinimumNumber, this.MaximumNumber + 1 );
		ChunkScriptStep_SeedBuilding.typeDatasToSeed.Clear();
		// Each entity picks one possibility uniformly, then draws a type from it through the
		// context's bag, so the same type may appear more than once.
		for ( int i = 0; i < count; i++ )
			ChunkScriptStep_SeedBuilding.typeDatasToSeed.Add( GameEntityTypeData.Lookup[(int)this.EntityPossibilities[Random.Next(0, this.EntityPossibilities.Count)].DrawTypeOutOfBag(Context, Random)] );

		//sort in descending order of halfwidth
		ChunkScriptStep_SeedBuilding.typeDatasToSeed.Sort(
			(GameEntityTypeData v1, GameEntityTypeData v2) => { return v2.BaseCollisionWithActorHalfWidth.CompareTo( v1.BaseCollisionWithActorHalfWidth ); } );

		//go through the possibilities, skipping any that are smaller than one that was already failed to seed
		int smallerSkipThreshold = -1;
		// Example with half-widths 5, 4, 4, 2: if the first 4 fails, the threshold becomes 4, so
		// the second 4 is skipped but the 2 is still tried; a later failure lowers the threshold
		// again.
		for ( int i = 0; i < ChunkScriptStep_SeedBuilding.typeDatasToSeed.Count; i++ )
		{
			GameEntityTypeData typeDataToSeed = ChunkScriptStep_SeedBuilding.typeDatasToSeed[i];
			if ( smallerSkipThreshold >= 0 && typeDataToSeed.BaseCollisionWithActorHalfWidth >= smallerSkipThreshold )
				continue;//skip this one

			bool success = SeedBuilding( typeDataToSeed, Chunk, Context, Random );
			if ( !success )
				smallerSkipThreshold = typeDataToSeed.BaseCollisionWithActorHalfWidth;//skip anything that's as small or smaller than this one
		}
		
		ChunkScriptStep_SeedBuilding.typeDatasToSeed.Clear();
	}
	/// <summary>
	/// Returns false only when no location is found; a skip caused by the chunk's enemy or
	/// small-chunk rules counts as success, so it does not raise the skip threshold.
	/// </summary>
	private bool SeedBuilding( GameEntityTypeData TypeDataToSeed, Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random )
	{
		if ( !Chunk.Metadata.IsTestChunk )
		{
			// Outside test chunks, monsters with a scale and static objects that apply an ability
			// on touch are treated as enemies, and the chunk must allow enemy seeding for them.
			if ( (TypeDataToSeed.ActorSubData != null && TypeDataToSeed.ActorSubData.MonsterScale != MonsterScale.None) ||
				(TypeDataToSeed.StaticObjectSubData != null && TypeDataToSeed.StaticObjectSubData.TouchingPlayersUseThisOnThemselves != AbilityType.None ) )
			{
				//care about whether we are supposed to seed enemies in this particular chunk
				if ( !Chunk.GetShouldSeedEnemiesInChunk() )
					return true;
			}
			if ( TypeDataToSeed.StaticObjectSubData != null && !TypeDataToSeed.StaticObjectSubData.MayBeSeededInSmallishChunks)
			{
				if ( !Chunk.GetMaySeedEntitiesThatMayNotBeSeededInSmallishChunks() )
					return true;
			}
		}

		ZenmevelPoint newLocation;
		// A positive focal X means an earlier placement set a focal point, so the search runs over
		// seed-ready tiles filled contiguously around it for this type's seeding type.
		if ( Context.IntraChunkFocalPoint.X > 0 )
		{
			Chunk.FillContiguousSeedReadyTilesNearFocalPoint( Context.IntraChunkFocalPoint, TypeDataToSeed.CollisionProfile.SeedingType );
			newLocation = Chunk.GetRandomLocationForNewEntityOfType(TypeDataToSeed.Type, FindLocationType.NonBossORNPC, Context.IntraChunkFocalPoint, CollisionFlags.None, PlayerCollisionType.None, TypeDataToSeed.NumberPositionRechecksAllowed, true, SortMethod.Random, Override.None, Random);			
		}
		else
			newLocation = Chunk.GetRandomLocationForNewEntityOfType(TypeDataToSeed.Type, FindLocationType.NonBossORNPC, CollisionFlags.None, PlayerCollisionType.None, TypeDataToSeed.NumberPositionRechecksAllowed, true, SortMethod.Random, Override.None, Random);
		// An X of zero or less marks that no free spot was found within the allowed rechecks.
		if ( newLocation.X <= 0 )
			return false;

		// The first successful placement after a request becomes the focal point for later
		// placements in this context, and clearing the flag makes this happen once.
		if ( Context.ShouldSetIntraChunkFocalPoint )
		{
			Context.IntraChunkFocalPoint = newLocation;
			Context.ShouldSetIntraChunkFocalPoint = false;
		}

		// The returned entity is not used further; adding it is the whole effect.
		GameEntity newGameEntity = Chunk.ResultGenerationOnly_AddNewEntity(TypeDataToSeed.Type, newLocation, 1f, Random );
		return true;
	}
}
