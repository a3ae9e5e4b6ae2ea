using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class HazardAndConditionTests
{
    /// <summary>
    /// Lays a layer of the given type over the tiles from the given number of tiles beside the
    /// character (Count wide) up to three tiles above its feet.
    /// </summary>
    private static void FillTilesBesideCharacter( TileLayerType Type, int FromTiles, int Count )
    {
        int size = Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;
        int column = Character.CurrentLocation.X / size;
        int row = ( Character.CurrentLocation.Y - 1 ) / size;
        for ( int x = column + FromTiles; x < column + FromTiles + Count; x++ )
            for ( int y = row - 3; y <= row; y++ )
                Character.CurrentChunk.Tiles[ y ][ x ].SetLayerTileType( Type );
    }

    private static float HealthLostOnNextChange()
    {
        float before = Character.CurrentStamina;
        Assert.True( GameDriver.RunUntil( () => Character.CurrentStamina != before, 150 ) );
        return before - Character.CurrentStamina;
    }

    [Fact]
    public void StandingInAcidWaterCostsASixtiethOfFullHealthAndStandingInLavaAFifth()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Hazard" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            float full = Character.GetEffectiveMaxStamina( HealthMaxType.Normal );
            // No water or lava lies within reach of a new world's first chunk, so a pool of each is
            // laid beside the character.
            FillTilesBesideCharacter( TileLayerType.WaterDeadSea, -3, 2 );
            FillTilesBesideCharacter( TileLayerType.LavaFlowing, -7, 2 );
            int waterX = ( Character.CurrentLocation.X / Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS - 3 ) * Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;
            int lavaX = waterX - 4 * Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;

            Assert.True( WalkUntil( KeyCode.LeftArrow, () => Character.CurrentLocation.X < waterX + 96, 600 ) );
            Assert.Equal( full / 60f, HealthLostOnNextChange(), 3 );

            Assert.True( WalkUntil( KeyCode.LeftArrow, () => Character.CurrentLocation.X < lavaX + 96, 600 ) );
            float lost = HealthLostOnNextChange();
            if ( Math.Abs( lost - full / 60f ) < 0.001f )
                lost = HealthLostOnNextChange();
            Assert.Equal( full / 5f, lost, 3 );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void RideTheLightningByADoubleJumpLiftsTheCharacterForTheSpellsTimeAndThenWearsOff()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Timed" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            GameEntity pickup = Character.CurrentChunk.ResultGenerationOnly_AddNewEntity( GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist, SeedSpotBesideCharacter( -2 ), 1f, Configuration.PermanentRandom );
            pickup.AddItemToInventory( InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.RideTheLightning ) );
            Assert.True( WalkUntil( KeyCode.LeftArrow, () => Character.Inventory != null && Character.Inventory.GetCountOfItemWithTypeAndAbilityType( InventoryItemType.SpellGem, AbilityType.RideTheLightning ) == 1, 600 ) );
            GameDriver.RunFrames( 30 );
            AbilityTypeData spell = AbilityTypeData.Lookup[ (int)AbilityType.RideTheLightning ];
            float lasts = spell.GetEffectiveSecondsEffectLasts( spell.GetTierOnContinent( Character ) );

            GameDriver.PressKey( KeyCode.Space );
            GameDriver.RunFrames( 10 );
            Input.PressKey( KeyCode.Space );
            Assert.True( GameDriver.RunUntil( () => Character.GetHasCondition( OngoingConditionType.RideTheLightning ), 10 ) );
            Input.ReleaseKey( KeyCode.Space );
            int startY = Character.CurrentLocation.Y;
            int frames = 0;
            while ( Character.GetHasCondition( OngoingConditionType.RideTheLightning ) && frames < 120 )
            {
                GameDriver.RunFrames( 1 );
                frames++;
            }
            Assert.InRange( frames / 60f, lasts - 0.05f, lasts + 0.05f );
            Assert.True( startY - Character.CurrentLocation.Y > 100 );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    /// <summary>
    /// A chunk left for more than 250 world seconds tops its monsters up when it is entered again.
    /// The wait away from it is stepped in half-second frames, so it is bounded.
    /// </summary>
    [Fact]
    public void AChunkWhoseMonsterWasKilledHasItsPopulationToppedUpWhenEnteredAgainAfterTheCharacterWasAway()
    {
        GameDriver.Start();
        float frameSeconds = EngineLoop.SimulatedFrameSeconds;
        try
        {
            GameDriver.CreateWorld( "Spawn" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            TakeFireTouchFromTheCoffer();
            GameEntityInstancePlayerCharacterSubData player = Character.PlayerCharacterInstanceSubData;
            Assert.True( WalkUntil( KeyCode.D, () => player.IsOnWorldMap_DoNotSetDirectly, 1200 ) );
            EnterTheRegionBeside( KeyCode.D );
            Chunk chunk = Character.CurrentChunk;
            Assert.True( chunk.GetShouldSeedEnemiesInChunk() && !chunk.GetShouldHaveStandardMonsterSpawners( true ) );
            int population = chunk.GetCurrentlyConsumedPopulationBudget();
            Assert.True( population > 0 );

            // One of the chunk's monsters is brought beside the character on the world map's side,
            // where the ground is levelled, and the character casts at it until it dies. It is one that
            // does not fly: no monster pursues the character while it is invincible from its arrival,
            // so a bat flies on towards the point it wanders to, and where that point lies a few tiles
            // up near the chunk's edge the bat climbs out of the spell's line before the spell has
            // crossed the two tiles to it, and no cast hits.
            GameEntity monster = chunk.GameEntities.Find( Entity => Entity.TypeData.Category == GameEntityCategory.Actor && Entity.CurrentStamina > 0
                && Entity.TypeData.CollisionProfile.AttackStance == AttackStance.IAmOnTheMonsterTeam && Entity.TypeData.ActorSubData.PopulationBudgetCost > 0 && Entity.TypeData.ActorSubData.MonsterScale >= MonsterScale.Normal
                && !Entity.GetEffectiveCanFly( false ) );
            for ( int casts = 0; casts < 30 && monster.CurrentStamina > 0; casts++ )
            {
                monster.SetCurrentLocation( SeedSpotBesideCharacter( chunk.Metadata.IsWorldMapOnLeft ? -2 : 2 ), CollisionType.WithActor, false );
                CastAt( monster, KeyCode.Alpha1 );
                GameDriver.RunFrames( 20 );
            }
            EngineLoop.SimulatedFrameSeconds = 0.5f;
            Assert.True( GameDriver.RunUntil( () => !chunk.GameEntities.Contains( monster ), 120 ) );
            EngineLoop.SimulatedFrameSeconds = frameSeconds;
            Assert.True( chunk.GetCurrentlyConsumedPopulationBudget() < population );

            // While the kill is waited out the character stands unmoved, still invincible from its
            // arrival, and the chunk's other monsters come to stand in it and beside it. Once the walk's
            // first key ends that invincibility, one of them on the world map's side holds it off the
            // edge and one in it or over its head keeps its jump from lifting it over, and there they
            // hurt it until it falls. They are set down at the inward crossing, far from the way out,
            // so that the chunk's population stays as it is.
            ZenmevelPoint farSide = chunk.FindTileWithBehaviorType( TileBehaviorType.OutdoorCrossChunkInward, 2 ).CalculateBottomCenterPoint();
            foreach ( GameEntity hostile in chunk.GameEntities.Where( Entity => IsHostile( Entity ) && Entity.CurrentStamina > 0
                && Math.Abs( Entity.CurrentLocation.X - Character.CurrentLocation.X ) < 400 ).ToArray() )
                hostile.SetCurrentLocation( farSide, CollisionType.SkipCollision, false );

            // The world clock runs while the character acts in a chunk: it waits in its first one, casting.
            Assert.True( WalkUntil( chunk.Metadata.IsWorldMapOnLeft ? KeyCode.LeftArrow : KeyCode.RightArrow, () => player.IsOnWorldMap_DoNotSetDirectly, 2400 ) );
            long leftAt = World.Instance.WorldSecondForDateTimePurposes;
            EnterTheRegionBeside( KeyCode.A );
            EngineLoop.SimulatedFrameSeconds = 0.5f;
            Assert.True( RunWhileCasting( () => World.Instance.WorldSecondForDateTimePurposes > leftAt + 260, 1200 ) );
            EngineLoop.SimulatedFrameSeconds = frameSeconds;
            CloseHint();
            Assert.True( WalkUntil( KeyCode.D, () => player.IsOnWorldMap_DoNotSetDirectly, 1200 ) );
            EnterTheRegionBeside( KeyCode.D );
            Assert.Equal( chunk.ChunkPrimaryKeyID, Character.CurrentChunk.ChunkPrimaryKeyID );
            Assert.True( GameDriver.RunUntil( () => Character.CurrentChunk.GetCurrentlyConsumedPopulationBudget() >= population, 60 ) );
        }
        finally
        {
            EngineLoop.SimulatedFrameSeconds = frameSeconds;
            BackToMainMenu();
        }
    }

    private static void EnterTheRegionBeside( KeyCode Direction )
    {
        GameEntityInstancePlayerCharacterSubData player = Character.PlayerCharacterInstanceSubData;
        Assert.True( GameDriver.RunUntil( () => Game.Instance.QueuedCrossChunkEffects.Count == 0 && Game.Instance.LoadingItems <= 0, 600 ) );
        CloseHint();
        GameDriver.RunFrames( 30 );
        Region home = World.Instance.FindRegionAtWorldMapLocation( player.WorldMapLocationSim );
        Input.PressKey( Direction );
        bool moved = GameDriver.RunUntil( () => World.Instance.FindRegionAtWorldMapLocation( player.WorldMapLocationSim ) != home, 120 );
        Input.ReleaseKey( Direction );
        Assert.True( moved );
        GameDriver.RunFrames( 10 );
        CloseHint();
        GameDriver.PressKey( KeyCode.E );
        Assert.True( GameDriver.RunUntil( GameDriver.IsInChunk, 1200 ) );
        CloseHint();
    }

    [Fact]
    public void TheSettlementSignpostStandsStillAndShowsItsNoticeToTheCharacterBesideIt()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Signpost" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ), GameStartType.SkipIntroMission );
            CloseHint();
            string errors = Path.Combine( GameDriver.AppDataFolder, "UnhandledErrors.txt" );
            long errorsBefore = File.Exists( errors ) ? new FileInfo( errors ).Length : 0;
            GameEntity signpost = Character.CurrentChunk.GameEntities.Find( Entity => Entity.TypeData.Type == GameEntityType.MessageSignpost );
            ZenmevelPoint standsAt = signpost.CurrentLocation;

            // The signpost may stand on a ledge above the floor the character walks, or where a
            // drop carries the character past it; then the character is set down at its foot.
            WalkUntil( signpost.CurrentLocation.X < Character.CurrentLocation.X ? KeyCode.LeftArrow : KeyCode.RightArrow,
                () => Character.GetCollidingMessageObject() == signpost, 1200 );
            GameDriver.RunFrames( 30 );
            if ( Character.GetCollidingMessageObject() != signpost )
                Character.SetCurrentLocation( standsAt, CollisionType.SkipCollision, true );
            GameDriver.RunFrames( 120 );
            Assert.Same( signpost, Character.GetCollidingMessageObject() );
            Assert.Equal( Language.Current.GetValue( "Notice_SettlementSignpost" ), signpost.ActorInstanceSubData.MessageToShow );
            Assert.Equal( standsAt, signpost.CurrentLocation );
            Assert.Equal( errorsBefore, File.Exists( errors ) ? new FileInfo( errors ).Length : 0 );
        }
        finally
        {
            BackToMainMenu();
        }
    }
}
