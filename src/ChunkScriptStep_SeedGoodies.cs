using System;
using System.Xml;
using System.Collections.Generic;
using Zenmevel.Universal;

/// <summary>
/// This script step generates entities within the given chunk.
/// </summary>
public class ChunkScriptStep_SeedGoodies : ChunkScriptStep
{
    public bool WillBeForUnderground = false;
    #region Constructors & read/write methods
    public ChunkScriptStep_SeedGoodies()
    {
    }

    public override void ReadFromNode( Region Region, DungeonMetadata Dungeon, XmlNode Node)
    {
    }
    #endregion
	#region Has Post-Visitation Fields
    protected override void Execute(Chunk Chunk, ChunkScriptContext OuterContext, MersenneTwister Random)
    {

        // Both are needed later: FillEligibleTypes reads Region.TypeData for the coral check.
        if ( Chunk.Region == null || Chunk.Region.SuperRegion == null )
            return; //then don't bother

        // Seeding happens only on the first generation, so revisiting a chunk never adds pickups
        // again.
        if ( Chunk.Metadata.HasChunkEverBeenGenerated )
            return;

        if ( Chunk.Metadata.DungeonNode.IsMissionStagingArea )
            return; //nothing seeded in this hub

        Tile tile;
        if ( Chunk.Metadata.DungeonNode.Dungeon.IsUnderground ) {
            for ( int i = 0; i < Chunk.entitySeedInteractiveUndergroundTiles.Count; i++ ) {
                tile = Chunk.entitySeedInteractiveUndergroundTiles[i];
                if ( tile.BehaviorType != TileBehaviorType.EntitySeedUndergroundGoodies )
                    continue; //skip this tile, it is not currently active

                //found one to generate!

                GenerateUndergroundGoodieEntity(tile, Chunk, Random);
            }
        } else if ( Chunk.Metadata.DungeonNode.Dungeon.IsInterior ) {
            for ( int i = 0; i < Chunk.entitySeedInteractiveUndergroundTiles.Count; i++ ) {
                tile = Chunk.entitySeedInteractiveUndergroundTiles[i];
                if ( tile.BehaviorType != TileBehaviorType.EntitySeedInteriorEXPPickup )
                    continue; //skip this tile, it is not currently active

                //found one to generate!

                GeneratInteriorEXPPickupEntity(tile, Chunk, Random);
            }
        } else if ( Chunk.GetIsGroundLevelChunk() ) {
            // Ground-level chunks scan the same tile list and behavior type as underground ones.
            // Only the 50% roll differs.
            for ( int i = 0; i < Chunk.entitySeedInteractiveUndergroundTiles.Count; i++ ) {
                tile = Chunk.entitySeedInteractiveUndergroundTiles[i];
                if ( tile.BehaviorType != TileBehaviorType.EntitySeedUndergroundGoodies )
                    continue; //skip this tile, it is not currently active

                //found one to generate!

                GenerateGroundLevelGoodieEntity(tile, Chunk, Random);
            }
        }
        
    }

    /// <summary>
    /// Simply generates the entity for a given tile. Requires that you already know it's a goodie seed tile.
    /// </summary>
    public GameEntity GenerateUndergroundGoodieEntity(Tile Tile, Chunk Chunk, MersenneTwister Random)
    {
        ZenmevelPoint center = Tile.CalculateEntityLowerCentralSeedSpot(1); //no stretch factor
        GameEntity Result = null;

        int tier = Chunk.GetEffectiveChunkTier();
        FillEligibleTypes(Chunk, tier);

        // Picks uniformly from the list just filled. If no goodie passes the tier and region
        // checks, Count is 0 and indexing throws, so at least one eligible goodie must exist for
        // every tier this runs at.
        Result = Chunk.ResultGenerationOnly_AddNewEntity( workingEligibleTypes[Random.Next(0, workingEligibleTypes.Count)].Type , center, 1f, Random );

        return Result;
    }

    public GameEntity GenerateGroundLevelGoodieEntity(Tile Tile, Chunk Chunk, MersenneTwister Random)
    {
        ZenmevelPoint center = Tile.CalculateEntityLowerCentralSeedSpot(1); //no stretch factor
        GameEntity Result = null;

        int tier = Chunk.GetEffectiveChunkTier();

        // Next(0, 100) gives 0 to 99, so values below 50 skip the tile: exactly half of the
        // ground-level seed tiles get a goodie.
        int RNum = Random.Next( 0, 100 );
        if (RNum < 50) {
             //do nothing 50% of the time
        } else {
            // Filled only when a goodie will actually spawn, which keeps skipped tiles from doing
            // the unlock scan.
            FillEligibleTypes(Chunk, tier);
            Result = Chunk.ResultGenerationOnly_AddNewEntity( workingEligibleTypes[Random.Next(0, workingEligibleTypes.Count)].Type , center, 1f, Random );
        }

        return Result;
    }

    /// <summary>
    /// Interior seed tiles always yield an experience container, with no roll and no tier check.
    /// </summary>
    public GameEntity GeneratInteriorEXPPickupEntity(Tile Tile, Chunk Chunk, MersenneTwister Random)
    {
        ZenmevelPoint center = Tile.CalculateEntityLowerCentralSeedSpot(1); //no stretch factor

        GameEntity Result = Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.ExperiencePointsContainer, center, 1f, Random);

        return Result;
    }
    #endregion

    /// <summary>
    /// Shared static scratch list reused by every instance. FillEligibleTypes clears it on each
    /// call, so the result is only valid until the next fill.
    /// </summary>
    private static List<GameEntityTypeData> workingEligibleTypes = new List<GameEntityTypeData>(); //just a global memory dump
    /// <summary>
    /// Keeps goodies unlocked at the given tier, in Goodies order, applying region rules along the
    /// way.
    /// </summary>
    private void FillEligibleTypes(Chunk ForChunk, int ForLocalTier)
    {
        workingEligibleTypes.Clear();

        for ( int i = 0; i < GameEntityTypeData.Goodies.Count; i++ )
        {
            GameEntityTypeData data = GameEntityTypeData.Goodies[i];

            if ( !data.GetHasBeenUnlockedInCurrentWorld( ForLocalTier ) )
                continue;

            //Here's where you can put additional is eligible checks, where an else would skip this one
            if ( data.Type == GameEntityType.CoralOutcrop && ForChunk.Region.TypeData.Type != RegionType.Ocean
                && ForChunk.Region.TypeData.Type != RegionType.OceanShallows )
            { }
            else
                workingEligibleTypes.Add( data );
        }
    }
}
