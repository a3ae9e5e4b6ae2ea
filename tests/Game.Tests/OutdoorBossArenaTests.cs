using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class OutdoorBossArenaTests
{
    [Fact]
    public void WalkingInwardThroughTheRegionNextToTheStartReachesItsOutdoorBossWhichFallsToTheCharacterWhoWalksOnOutOfTheArena()
    {
        GameDriver.Start();
        string errors = Path.Combine( GameDriver.AppDataFolder, "UnhandledErrors.txt" );
        long errorsBefore = File.Exists( errors ) ? new FileInfo( errors ).Length : 0;
        try
        {
            // A region beside the start whose outdoor boss chunk is an arena of room maps; where
            // none is (the sea, or other arenas), another world is made.
            GameEntityInstancePlayerCharacterSubData player = null;
            Region region = null;
            for ( int worlds = 0; worlds < 3 && region == null; worlds++ )
            {
                if ( worlds > 0 )
                    BackToMainMenu();
                GameDriver.CreateWorld( "Arena" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
                TakeFireTouchFromTheCoffer();
                player = Character.PlayerCharacterInstanceSubData;
                Chunk home = Character.CurrentChunk;
                Assert.True( WalkUntil( home.Metadata.IsWorldMapOnLeft ? KeyCode.LeftArrow : KeyCode.RightArrow, () => player.IsOnWorldMap_DoNotSetDirectly, 2400 ) );
                Assert.True( GameDriver.RunUntil( () => Game.Instance.QueuedCrossChunkEffects.Count == 0 && Game.Instance.LoadingItems <= 0, 600 ) );
                ZenmevelPoint start = player.WorldMapLocationSim;
                region = new[] { 1, -1 }.SelectMany( d => new[] { ZenmevelPoint.Create( start.X + d, start.Y ), ZenmevelPoint.Create( start.X, start.Y + d ) } )
                    .Select( Point => World.Instance.FindRegionAtWorldMapLocation( Point ) )
                    .FirstOrDefault( Candidate => Candidate != null && Candidate.GetCanBeEnteredBy( Character )
                        && ( Candidate.TypeData.OutdoorBossMapStyle == InteriorGenerationStyle.OutdoorBossArena || Candidate.TypeData.OutdoorBossMapStyle == InteriorGenerationStyle.OutdoorBossArenaHardToTraverse ) );
            }
            Assert.NotNull( region );
            Assert.True( WalkOnWorldMapTo( player, region ) );
            CloseHint();
            InteractUntilInAnotherChunk();

            KeyCode inward = Character.CurrentChunk.Metadata.IsWorldMapOnLeft ? KeyCode.RightArrow : KeyCode.LeftArrow;
            CrossInwardUntil( Node => Node.NodeType == DungeonNodeType.GroundLevelOutdoorBoss );
            Chunk arena = Character.CurrentChunk;
            Assert.Equal( DungeonNodeType.GroundLevelOutdoorBoss, arena.Metadata.DungeonNode.NodeType );
            GameEntity boss = arena.GameEntities.Find( Entity => Entity.CharacterInstanceSubData != null && Entity.CharacterInstanceSubData.BossType > BossType.None );
            Assert.NotNull( boss );

            // The boss is brought before the character, who casts at it until it falls.
            for ( int casts = 0; casts < 300 && boss.CurrentStamina > 0 && Character.CurrentStamina > 0; casts++ )
            {
                if ( Math.Abs( boss.CurrentLocation.X - Character.CurrentLocation.X ) > 300 || Math.Abs( boss.CurrentLocation.Y - Character.CurrentLocation.Y ) > 200 )
                    boss.SetCurrentLocation( SeedSpotBesideCharacter( Character.ActorInstanceSubData.Facing == ActorFacingDirection.West ? -2 : 2 ), CollisionType.WithActor, false );
                CastAt( boss, KeyCode.Alpha1 );
                GameDriver.RunFrames( 20 );
            }
            Assert.True( boss.CurrentStamina <= 0 );
            Assert.True( Character.CurrentStamina > 0 );

            // On across the arena and out of its far side into the next chunk; the last chunk of a
            // ground level has none, so from there the way is back. The arena's other hostiles fall
            // first: a character rolled with little stamina fell to them on the way (one run in three).
            DefeatTheHostilesOf( arena );
            DungeonNode node = arena.Metadata.DungeonNode;
            bool onward = node.SubChunks.Count > 0;
            Assert.True( WalkUntil( onward ? inward : inward == KeyCode.LeftArrow ? KeyCode.RightArrow : KeyCode.LeftArrow,
                () => Character.CurrentChunk != arena && GameDriver.IsInChunk(), 3000 ) );
            Assert.Same( onward ? node.SubChunks[ 0 ] : node.ParentNode, Character.CurrentChunk.Metadata.DungeonNode );
            Assert.Equal( errorsBefore, File.Exists( errors ) ? new FileInfo( errors ).Length : 0 );
        }
        finally
        {
            BackToMainMenu();
        }
    }
}
