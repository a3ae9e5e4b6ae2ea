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
    public void ATownhouseOfASmallTownNearTheStartIsEnteredWalkedToItsStashRoomWhoseFindingUnlocksAndWhoseLootIsTakenAndLeft()
    {
        GameDriver.Start();
        try
        {
            string errors = Path.Combine( GameDriver.AppDataFolder, "UnhandledErrors.txt" );
            long errorsBefore = File.Exists( errors ) ? new FileInfo( errors ).Length : 0;
            // A small town lies a few regions from the start in most worlds; its first chunk holds
            // two to four of its buildings, a townhouse among them in most.
            GameEntity townhouse = null;
            for ( int worlds = 0; worlds < 5 && townhouse == null; worlds++ )
            {
                if ( worlds > 0 )
                    BackToMainMenu();
                GameDriver.CreateWorld( "Town" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
                townhouse = EnterRegionsNearTheStartUntil( Region => Region.TypeData.Type == RegionType.SmallTown,
                    () => Character.CurrentChunk.GameEntities.Find( Entity => Entity.TypeData.TypeForUnlockComparisons == GameEntityType.Townhouse ) );
            }
            Assert.NotNull( townhouse );
            Chunk outside = Character.CurrentChunk;
            Assert.All( outside.GameEntities.Where( Entity => Entity.TypeData.StaticObjectSubData != null && Entity.TypeData.StaticObjectSubData.InteriorGen != null
                && Entity.TypeData.StaticObjectSubData.EntranceAbilityType == AbilityType.EnterLinkedChunkThroughDoor ),
                Building => Assert.Contains( Building.TypeData.StaticObjectSubData.InteriorGen.InteriorChunkScriptType, new[] { "SmallTownHome", "WoodOutbuilding" } ) );

            // The townhouse stands on a random spot of a wide chunk, so it is brought to the
            // character; E enters it. Its rooms' monsters (the stash room's twice as many) fall as
            // if killed on arrival, as fighting them all takes longer than a test may.
            DefeatTheHostilesOf( Character.CurrentChunk );
            townhouse.SetCurrentLocation( Character.CurrentLocation, CollisionType.WithActor, true );
            GameDriver.RunFrames( 10 );
            InteractUntilInAnotherChunk();
            DungeonNode atrium = Character.CurrentChunk.Metadata.DungeonNode;
            Assert.Equal( DungeonNodeType.InteriorAtrium, atrium.NodeType );
            Assert.Equal( townhouse.PrimaryKeyID, atrium.Dungeon.ContainingGameEntityID );

            // The stash room is the one farthest in; the character walks there room by room.
            DungeonNode stash = atrium.Dungeon.DungeonNodeList.Single( Node => Node.HasStash );
            List<DungeonNode> way = new List<DungeonNode>();
            for ( DungeonNode node = stash; node != atrium; node = node.ParentNode )
                way.Insert( 0, node );
            Assert.Equal( atrium.Dungeon.DungeonNodeList.Max( Node => Node.DistanceFromDungeonExterior ), stash.DistanceFromDungeonExterior );
            foreach ( DungeonNode node in way )
            {
                Assert.False( World.Instance.GetIsConditionUnlocked( UnlockConditionType.FindStashIn_Townhouse_Tier1 ) );
                DefeatTheHostilesOf( Character.CurrentChunk );
                GoThrough( DoorTo( node ) );
                Assert.Same( node, Character.CurrentChunk.Metadata.DungeonNode );
            }
            Assert.True( GameDriver.RunUntil( () => World.Instance.GetIsConditionUnlocked( UnlockConditionType.FindStashIn_Townhouse_Tier1 ), 60 ) );

            // Its loot lies on its floor; the character walks onto a piece of it (a pickup of it
            // stays for the other players).
            DefeatTheHostilesOf( Character.CurrentChunk );
            Chunk room = Character.CurrentChunk;
            GameEntity loot = room.GameEntities.Find( Entity => Entity.TypeData.Type == GameEntityType.ItemPickupWithBlacklist || Entity.TypeData.Type == GameEntityType.ExperiencePointsContainer );
            Assert.NotNull( loot );
            Func<bool> taken = () => !room.GameEntities.Contains( loot ) || loot.DoNotSetDirectly_ToBeRemovedNow || loot.ToBeRemovedAfterShrinks
                || loot.GetIsPlayerIDExcludedFromPickingThisUpByBlacklistOrWhitelist( Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID );
            for ( int i = 0; i < 3 && !taken(); i++ )
                WalkUntil( DirectionTowards( loot ), () => taken() || Math.Abs( Character.CurrentLocation.X - loot.CurrentLocation.X ) < 8, 1200 );
            Assert.True( taken() );

            // Out the way it came, room by room, and out of the townhouse's door.
            while ( Character.CurrentChunk.Metadata.DungeonNode != atrium )
                GoThrough( DoorOut( DoorType.IntraDungeon ) );
            GoThrough( DoorOut( DoorType.InterDungeon ) );
            Assert.Equal( outside.ChunkPrimaryKeyID, Character.CurrentChunk.ChunkPrimaryKeyID );
            Assert.Equal( errorsBefore, File.Exists( errors ) ? new FileInfo( errors ).Length : 0 );
        }
        finally
        {
            BackToMainMenu();
        }
    }


    [Fact]
    public void AWalnutTreeGrownInTheGrasslandsNearTheStartDropsItsWalnutWhenBroken()
    {
        GameDriver.Start();
        try
        {
            string errors = Path.Combine( GameDriver.AppDataFolder, "UnhandledErrors.txt" );
            long errorsBefore = File.Exists( errors ) ? new FileInfo( errors ).Length : 0;
            // The nearest grassland or deciduous forest lies a few regions from the start; its first
            // chunk holds a walnut tree or two among its trees, now and then none (then the next
            // such region is tried, or another world).
            GameEntity tree = null;
            for ( int worlds = 0; worlds < 8 && tree == null; worlds++ )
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
            // character's life first. The character is set down there unchecked, as a move checked
            // against the world from across the chunk stops on the way or is pushed off the spot
            // by the fallen monsters.
            DefeatTheHostilesOf( Character.CurrentChunk );
            ZenmevelPoint spot = ClearFloorTileBeside( tree ).CalculateEntityLowerCentralSeedSpot( 1 );
            Character.SetCurrentLocation( spot, CollisionType.SkipCollision, true );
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
            Assert.Equal( errorsBefore, File.Exists( errors ) ? new FileInfo( errors ).Length : 0 );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    /// <summary>
    /// A level floor tile (one on which entities stand, not a slope's) two to four tiles beside the
    /// entity in its row, with level floor tiles all the way between and no other object (a tree, a
    /// building, a gate) on the way to take the shots; null when there is none.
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
                // The foot of a slope is a floor tile too, but its seeding spot lies inside the
                // slope: the character set down there unchecked stands in it, and each shot it
                // casts starts in the slope and is gone at once.
                TileLayer wall = chunk.Tiles[ row ][ x ].GetLayerOrNull( TileLayerFunction.CenterWalls );
                if ( wall != null && wall.TypeData.UsesAngledCollisions )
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
}
