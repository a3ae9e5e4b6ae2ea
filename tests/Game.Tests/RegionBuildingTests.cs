using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class RegionBuildingTests
{
    [Fact]
    public void AWalnutTreeGrownInTheGrasslandsNearTheStartDropsItsWalnutWhenBroken()
    {
        GameDriver.Start();
        try
        {
            // The nearest grassland or deciduous forest lies a few regions from the start; its first
            // chunk holds a walnut tree or two among its trees, now and then none (then the next
            // such region is tried, or another world).
            GameEntity tree = null;
            for ( int worlds = 0; worlds < 3 && tree == null; worlds++ )
            {
                if ( worlds > 0 )
                    BackToMainMenu();
                GameDriver.CreateWorld( "Walnut" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
                TakeFireTouchFromTheCoffer();
                tree = EnterRegionsNearTheStartUntil( Region => Region.TypeData.Type == RegionType.Grasslands || Region.TypeData.Type == RegionType.GrasslandsWithTreeClumps
                    || Region.TypeData.Type == RegionType.TemperateForestDeciduous,
                    () => Character.CurrentChunk.GameEntities.Find( Entity => Entity.TypeData.Type == GameEntityType.WalnutAutumn && ClearFloorTileBeside( Entity ) != null ) );
            }
            Assert.NotNull( tree );
            Chunk chunk = Character.CurrentChunk;

            // The tree stands somewhere along hundreds of tiles of random ground: the character is
            // brought beside it, on its floor, and casts at it until it falls. The region's
            // monsters (a dozen and more) fall as if killed, as they would take the shots and the
            // character's life first.
            foreach ( GameEntity hostile in chunk.GameEntities.Where( Entity => Entity.TypeData.Category == GameEntityCategory.Actor
                && Entity.TypeData.CollisionProfile.AttackStance == AttackStance.IAmOnTheMonsterTeam && !Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) ).ToArray() )
                hostile.FromChunkOwner_AddToStamina( -hostile.CurrentStamina );
            ZenmevelPoint spot = ClearFloorTileBeside( tree ).CalculateEntityLowerCentralSeedSpot( 1 );
            Character.SetCurrentLocation( spot, CollisionType.WithActor, true );
            GameDriver.RunFrames( 60 );
            Assert.True( Math.Abs( Character.CurrentLocation.X - spot.X ) < 32 && Math.Abs( Character.CurrentLocation.Y - spot.Y ) < 16 );
            for ( int i = 0; i < 20 && tree.CurrentStamina > 0; i++ )
            {
                CloseHint();
                CastAt( tree, KeyCode.Alpha1 );
                GameDriver.RunFrames( 60 );
            }
            Assert.True( tree.CurrentStamina <= 0 );
            GameEntity drop = null;
            Assert.True( GameDriver.RunUntil( () => ( drop = chunk.GameEntities.Find( Entity => Entity.Inventory != null
                && Entity.Inventory.GetAmountOfItem( InventoryItemType.Commodity, MaterialType.Walnut ) > 0 ) ) != null, 120 ) );
            Func<bool> pickedUp = () => Character.GetCountOfMaterialInRelevantSettlementInventory( MaterialType.Walnut ) == 1;
            for ( int i = 0; i < 3 && !pickedUp(); i++ )
                WalkUntil( DirectionTowards( drop ), () => pickedUp() || Math.Abs( Character.CurrentLocation.X - drop.CurrentLocation.X ) < 8, 600 );
            Assert.True( pickedUp() );
            Assert.False( File.Exists( Path.Combine( GameDriver.AppDataFolder, "UnhandledErrors.txt" ) ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    /// <summary>
    /// A floor tile (one on which entities stand) two to four tiles beside the entity in its row,
    /// with floor tiles all the way between and no other object (a tree, a building, a gate) on
    /// the way to take the shots; null when there is none.
    /// </summary>
    private static Tile ClearFloorTileBeside( GameEntity Entity )
    {
        Chunk chunk = Entity.CurrentChunk;
        int size = Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;
        int row = ( Entity.CurrentLocation.Y - 1 ) / size;
        int column = Entity.CurrentLocation.X / size;
        foreach ( int side in new[] { -1, 1 } )
            for ( int tiles = 0; tiles <= 4; tiles++ )
            {
                int x = column + side * tiles;
                if ( x < 0 || x >= chunk.CurrentWidthInTiles || ( chunk.Tiles[ row ][ x ].BehaviorType != TileBehaviorType.EntitySeedSurfaceAny
                    && chunk.Tiles[ row ][ x ].BehaviorType != TileBehaviorType.EntitySeedSurfaceNonInteractiveOnly ) )
                    break;
                ZenmevelRectangle way = ZenmevelRectangle.Create( Math.Min( x, column ) * size - size, ( row - 1 ) * size, ( tiles + 3 ) * size, 2 * size );
                if ( chunk.GameEntities.Any( Other => Other != Entity && Other.TypeData.StaticObjectSubData != null && Other.TypeData.HasCollisionRectangle
                    && Other.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular ).GetIntersectionWith( way ).Width > 0 ) )
                    break;
                if ( tiles >= 2 )
                    return chunk.Tiles[ row ][ x ];
            }
        return null;
    }

    /// <summary>
    /// From the start's chunk: off its edge onto the world map, then into the regions the
    /// condition wants, nearest first (on foot), until Found gives something in the chunk entered
    /// (else back out onto the world map); null when three such regions gave nothing or none is
    /// near.
    /// </summary>
    private static T EnterRegionsNearTheStartUntil<T>( Func<Region, bool> Wanted, Func<T> Found ) where T : class
    {
        GameEntityInstancePlayerCharacterSubData player = Character.PlayerCharacterInstanceSubData;
        Assert.True( WalkUntil( Character.CurrentChunk.Metadata.IsWorldMapOnLeft ? KeyCode.LeftArrow : KeyCode.RightArrow, () => player.IsOnWorldMap_DoNotSetDirectly, 2400 ) );
        Assert.True( GameDriver.RunUntil( () => Game.Instance.QueuedCrossChunkEffects.Count == 0 && Game.Instance.LoadingItems <= 0, 600 ) );
        List<Region> tried = new List<Region>();
        for ( int regions = 0; regions < 3; regions++ )
        {
            List<Region> way = FindWayOnFootTo( player.WorldMapLocationSim, Region => Wanted( Region ) && !tried.Contains( Region ), 6 );
            if ( way == null )
                return null;
            foreach ( Region step in way )
                Assert.True( WalkOnWorldMapTo( player, step ) );
            tried.Add( way[ way.Count - 1 ] );
            CloseHint();
            Interact();
            Assert.True( GameDriver.RunUntil( () => GameDriver.IsInChunk() && !player.IsOnWorldMap_DoNotSetDirectly, 1200 ) );
            CloseHint();
            T found = Found();
            if ( found != null )
                return found;
            Assert.True( WalkUntil( Character.CurrentChunk.Metadata.IsWorldMapOnLeft ? KeyCode.LeftArrow : KeyCode.RightArrow, () => player.IsOnWorldMap_DoNotSetDirectly, 2400 ) );
            Assert.True( GameDriver.RunUntil( () => Game.Instance.QueuedCrossChunkEffects.Count == 0 && Game.Instance.LoadingItems <= 0, 600 ) );
        }
        return null;
    }

    /// <summary>
    /// The regions, one step apart, from the start to the nearest wanted region the character can
    /// walk to, at most the given number of steps away; null when there is none.
    /// </summary>
    private static List<Region> FindWayOnFootTo( ZenmevelPoint Start, Func<Region, bool> Wanted, int MaxSteps )
    {
        Dictionary<ZenmevelPoint, ZenmevelPoint> cameFrom = new Dictionary<ZenmevelPoint, ZenmevelPoint> { { Start, Start } };
        Dictionary<ZenmevelPoint, int> steps = new Dictionary<ZenmevelPoint, int> { { Start, 0 } };
        Queue<ZenmevelPoint> open = new Queue<ZenmevelPoint>();
        open.Enqueue( Start );
        while ( open.Count > 0 )
        {
            ZenmevelPoint point = open.Dequeue();
            if ( point != Start && Wanted( World.Instance.FindRegionAtWorldMapLocation( point ) ) )
            {
                List<Region> way = new List<Region>();
                for ( ; point != Start; point = cameFrom[ point ] )
                    way.Insert( 0, World.Instance.FindRegionAtWorldMapLocation( point ) );
                return way;
            }
            if ( steps[ point ] >= MaxSteps )
                continue;
            foreach ( ZenmevelPoint next in new[] { ZenmevelPoint.Create( point.X + 1, point.Y ), ZenmevelPoint.Create( point.X - 1, point.Y ),
                ZenmevelPoint.Create( point.X, point.Y + 1 ), ZenmevelPoint.Create( point.X, point.Y - 1 ) } )
            {
                Region nextRegion = World.Instance.FindRegionAtWorldMapLocation( next );
                if ( nextRegion == null || !nextRegion.GetCanBeEnteredBy( Character ) || cameFrom.ContainsKey( next ) )
                    continue;
                cameFrom[ next ] = point;
                steps[ next ] = steps[ point ] + 1;
                open.Enqueue( next );
            }
        }
        return null;
    }
}
