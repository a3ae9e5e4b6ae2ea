/*
 * Plays a single-player world from the keyboard. Keys are held through Unity's Input while frames
 * run, and each step checks the character's position or chunk. Hold is the shared helper: it holds
 * a key until a condition is met, closing hint popups along the way. WaitForTheArrival lets a
 * chunk or world-map transition finish before the next check. One test covers jumping, walking,
 * crossing chunk edges, the world map and the region map. The other finds the tutorial house,
 * enters it by its door and leaves it again.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class PlayTests
{
    /// <summary>
    /// Holds the key until the condition holds or the frames run out; a hint popup that comes up
    /// meanwhile is closed with OK, as a player would, and the key is held again.
    /// </summary>
    private static bool Hold( KeyCode Key, Func<bool> Condition, int MaxFrames )
    {
        Input.PressKey( Key );
        bool reached = false;
        // The condition is checked before each frame, and its last result is kept in reached. The
        // loop therefore runs at most MaxFrames frames and returns whether the condition was met,
        // not whether the frames ran out.
        for ( int i = 0; i < MaxFrames && !( reached = Condition() ); i++ )
        {
            if ( Popup.Instance.ShouldBeDrawnNextGUIFrame )
            {
                // The key is released while OK is clicked, so the held key does not act on the
                // popup. It is then pressed again so the walk goes on.
                Input.ReleaseKey( Key );
                GameDriver.Click( Popup.Instance, "OK" );
                Input.PressKey( Key );
            }
            GameDriver.RunFrames( 1 );
        }
        // One more frame after the release lets the game see the key go up before the caller acts.
        Input.ReleaseKey( Key );
        GameDriver.RunFrames( 1 );
        return reached;
    }

    /// <summary>
    /// Runs up to 600 frames until no cross-chunk effect is queued and the character is no longer
    /// pulled out of time, without checking whether that happened. It then closes any popup and
    /// lets 10 frames pass so the new chunk settles.
    /// </summary>
    private static void WaitForTheArrival()
    {
        GameDriver.RunUntil( () => Game.Instance.QueuedCrossChunkEffects.Count == 0 && !Character.IsPulledOutOfTime, 600 );
        if ( Popup.Instance.ShouldBeDrawnNextGUIFrame )
            GameDriver.Click( Popup.Instance, "OK" );
        GameDriver.RunFrames( 10 );
    }

    [Fact]
    public void TheCharacterWalksJumpsLandsCrossesChunkEdgesAndTravelsByTheWorldMap()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Play" );
            GameEntity character = Character;
            Chunk outermost = character.CurrentChunk;
            KeyCode inward = outermost.Metadata.IsWorldMapOnLeft ? KeyCode.D : KeyCode.A;
            KeyCode outward = inward == KeyCode.D ? KeyCode.A : KeyCode.D;

            int groundY = character.CurrentLocation.Y;
            int highestY = groundY;
            // Smaller Y is higher on screen. The condition mostly serves to record the lowest Y
            // reached in each frame while the jump key is held for up to 20 frames.
            Hold( KeyCode.Space, () => ( highestY = Math.Min( highestY, character.CurrentLocation.Y ) ) < 0, 20 );
            // Recording continues while the character falls, until it stands on solid ground
            // again.
            Assert.True( GameDriver.RunUntil( () => ( highestY = Math.Min( highestY, character.CurrentLocation.Y ) ) >= 0
                && character.ActorInstanceSubData.IsStandingOnSolidGround, 300 ) );
            // The jump must have risen more than two tiles, and the landing must be at the
            // starting height.
            Assert.True( groundY - highestY > 2 * Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS );
            Assert.Equal( groundY, character.CurrentLocation.Y );
            // Holding S while standing on ground must not move the character down.
            Hold( KeyCode.S, () => false, 30 );
            Assert.Equal( groundY, character.CurrentLocation.Y );

            int startX = character.CurrentLocation.X;
            Hold( inward, () => false, 60 );
            GameDriver.RunFrames( 30 );
            // After 60 frames of walking and 30 frames to stop, the distance covered must lie
            // between 0.8 and 1.1 times the type's MaximumMovementRate.
            Assert.InRange( Math.Abs( character.CurrentLocation.X - startX ), 0.8f * character.TypeData.ActorSubData.MaximumMovementRate,
                1.1f * character.TypeData.ActorSubData.MaximumMovementRate );

            Assert.True( Hold( inward, () => character.CurrentChunk != outermost, 1500 ) );
            WaitForTheArrival();
            // Walking inward from the outermost chunk must lead into the first sub-chunk of its
            // dungeon node.
            Assert.Equal( outermost.Metadata.DungeonNode.SubChunks[ 0 ].ChunkID, character.CurrentChunk.ChunkPrimaryKeyID );
            Assert.True( Game.Instance.GetViewportRectangle().ContainsPoint( character.CurrentLocation ) );
            Assert.True( Hold( outward, () => character.CurrentChunk != null && character.CurrentChunk.ChunkPrimaryKeyID == outermost.ChunkPrimaryKeyID, 1500 ) );
            WaitForTheArrival();
            // Walking outward past the outermost chunk leaves the character with no chunk, which
            // means it is on the world map.
            Assert.True( Hold( outward, () => character.CurrentChunk == null, 1500 ) );
            WaitForTheArrival();
            Assert.True( character.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly );

            Region home = outermost.Region;
            Func<Region> regionOnTheMap = () => World.Instance.FindRegionAtWorldMapLocation( character.PlayerCharacterInstanceSubData.WorldMapLocationSim );
            Assert.Equal( home, regionOnTheMap() );
            // D moves across the map until the region under the character changes. E then enters
            // that region at a ground-level chunk.
            Assert.True( Hold( KeyCode.D, () => regionOnTheMap() != home, 120 ) );
            Region chosen = regionOnTheMap();
            GameDriver.RunFrames( 10 );
            GameDriver.PressKey( KeyCode.E );
            Assert.True( GameDriver.RunUntil( GameDriver.IsInChunk, 1200 ) );
            Assert.Equal( chosen.RegionPrimaryKeyID, character.CurrentChunk.RegionPrimaryKeyID );
            Assert.True( character.CurrentChunk.GetIsGroundLevelChunk() );

            // Period opens the region map, which must have a zone for the current dungeon. The
            // second press closes it again.
            GameDriver.PressKey( KeyCode.Period );
            GameDriver.RunFrames( 5 );
            Assert.Contains( RegionMap.Instance.NodeActiveScreenZones, zone => zone.RelatedEntityID == character.CurrentChunk.Metadata.DungeonNode.Dungeon.DungeonID );
            GameDriver.PressKey( KeyCode.Period );
            Assert.False( File.Exists( Path.Combine( GameDriver.AppDataFolder, "UnhandledErrors.txt" ) ) );
        }
        finally
        {
            GameDriver.ReturnToMainMenu();
        }
    }

    [Fact]
    public void TheCharacterEntersTheTutorialHouseByItsDoorAndComesBackOut()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Doors" );
            KeyCode inward = Character.CurrentChunk.Metadata.IsWorldMapOnLeft ? KeyCode.D : KeyCode.A;
            GameEntity house = null;
            // Up to six chunks are walked through inward until one holds the tutorial house.
            for ( int i = 0; i < 6 && house == null; i++ )
            {
                Chunk chunk = Character.CurrentChunk;
                house = chunk.GameEntities.Find( Entity => Entity.TypeData.Type == GameEntityType.IceAgeBridgeHouseTutorialA );
                if ( house == null && Hold( inward, () => Character.CurrentChunk != chunk, 1500 ) )
                    WaitForTheArrival();
            }
            Chunk outside = house.CurrentChunk;
            // The character walks toward the house until it stands within 20 pixels of it.
            Assert.True( Hold( house.CurrentLocation.X < Character.CurrentLocation.X ? KeyCode.A : KeyCode.D,
                () => Math.Abs( Character.CurrentLocation.X - house.CurrentLocation.X ) < 20, 1500 ) );

            GameDriver.PressKey( KeyCode.E );
            Assert.True( GameDriver.RunUntil( () => Character.CurrentChunk != null && Character.CurrentChunk != outside, 600 ) );
            WaitForTheArrival();
            // The dungeon the character entered must belong to the house, and the character must
            // stand on its interior-side entrance.
            Assert.Equal( house.PrimaryKeyID, Character.CurrentChunk.Metadata.DungeonNode.Dungeon.ContainingGameEntityID );
            int entrance;
            GameEntity exit = Character.CurrentChunk.GetCollidingEntrance( Character.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular ), out entrance );
            Assert.True( exit != null && exit.TypeData.StaticObjectSubData.IsInteriorSideEntrance );

            GameDriver.PressKey( KeyCode.E );
            Assert.True( GameDriver.RunUntil( () => Character.CurrentChunk != null && Character.CurrentChunk.ChunkPrimaryKeyID == outside.ChunkPrimaryKeyID, 600 ) );
            WaitForTheArrival();
            // Leaving by the door puts the character back exactly at the house's X.
            Assert.Equal( house.CurrentLocation.X, Character.CurrentLocation.X );
        }
        finally
        {
            GameDriver.ReturnToMainMenu();
        }
    }
}
