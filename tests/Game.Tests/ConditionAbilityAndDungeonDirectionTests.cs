/*
 * Tests that drive the game in a fresh world through the PlayDriver and GameDriver helpers. The
 * first swaps an offered world-map mission for a battleground, enters its arena, and waits while
 * casting until more fighters appear; it also checks that no error is written during play or on
 * leaving. The second finds a dungeon node with a warp gate, goes to that node's warp room, and
 * warps back to the node through the interior map. Each test starts the game first and returns to
 * the main menu in finally, so the next test in the serial "Game" collection starts from the menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class ConditionAbilityAndDungeonDirectionTests
{
    /// <summary>
    /// The battleground's bases make their fighters by their conditions' pulses.
    /// </summary>
    [Fact]
    public void ABattlegroundMissionIsEnteredPlayedAndLeftByTheEscapeMenuWithNoUnhandledError()
    {
        GameDriver.Start();
        // Baseline count of written errors. It is compared after play and again after leaving, so
        // any error raised by the battleground or by the exit fails the test.
        long errorsBefore = ErrorsWritten();
        try
        {
            // Eight hex characters of a new GUID give every run its own world name.
            GameDriver.CreateWorld( "Battle" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            TakeFireTouchFromTheCoffer();
            Continent continent = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk();
            GameEntityInstancePlayerCharacterSubData player = Character.PlayerCharacterInstanceSubData;
            Assert.True( WalkUntil( KeyCode.D, () => player.IsOnWorldMap_DoNotSetDirectly, 1200 ) );
            // Cross-chunk effects and loading must be finished before the world-map walk starts.
            Assert.True( GameDriver.RunUntil( () => Game.Instance.QueuedCrossChunkEffects.Count == 0 && Game.Instance.LoadingItems <= 0, 600 ) );
            Mission offered = null;
            // The list is walked over a snapshot because walking the map may change it. Once a
            // mission is found, the && stops any further walks, so the player stays on the first
            // region reached.
            foreach ( Mission candidate in continent.AvailableMissions.ToArray() )
                if ( offered == null && WalkOnWorldMapTo( player, candidate.GetRegion() ) )
                    offered = candidate;
            Assert.NotNull( offered );
            // A battleground is offered only after three missions are won: the region's mission is
            // made one.
            Mission battleground = Mission.CreateBrandNew( MissionType.Battleground );
            // The battleground copies the region and creation type and takes the offered mission's
            // index, so entering the region the player stands on enters the battleground.
            battleground.RegionID = offered.RegionID;
            battleground.CreationType = offered.CreationType;
            continent.AvailableMissions[ continent.AvailableMissions.IndexOf( offered ) ] = battleground;

            CloseHint();
            Interact();
            Assert.True( GameDriver.RunUntil( () => GameDriver.IsInChunk() && !player.IsOnWorldMap_DoNotSetDirectly, 1200 ) );
            // The door to the mission area is moved onto the character and given ten frames to
            // settle, so interacting reaches it without walking there.
            GameEntity gate = Character.CurrentChunk.GameEntities.Find( Entity => Entity.TypeData.StaticObjectSubData != null && Entity.TypeData.StaticObjectSubData.IsDoorToMissionArea );
            gate.SetCurrentLocation( Character.CurrentLocation, CollisionType.WithActor, true );
            GameDriver.RunFrames( 10 );
            InteractUntilInAnotherChunk();
            Assert.Equal( battleground.MissionID, Character.CurrentChunk.Metadata.DungeonNode.Dungeon.ParentMissionID );
            DungeonNode staging = Character.CurrentChunk.Metadata.DungeonNode;
            // Crosses inward until the character has left the staging node the mission was entered
            // at.
            CrossInwardUntil( Node => Node != staging );
            Chunk arena = Character.CurrentChunk;
            Assert.Equal( DungeonNodeType.GroundLevelMutualBaseAttackBattleground, arena.Metadata.DungeonNode.NodeType );
            // Actors present on arrival. Later growth in this count is taken as fighters made by
            // the bases.
            int fighters = arena.GameEntities.Count( Entity => Entity.TypeData.Category == GameEntityCategory.Actor );

            // More than two above the arrival count means at least three new actors. For example,
            // five on arrival needs nine.
            Assert.True( RunWhileCasting( () => arena.GameEntities.Count( Entity => Entity.TypeData.Category == GameEntityCategory.Actor ) > fighters + 2, 1200 ) );
            Assert.Equal( errorsBefore, ErrorsWritten() );
            // The second error check covers leaving by the escape menu.
            GameDriver.ReturnToMainMenu();
            Assert.Equal( errorsBefore, ErrorsWritten() );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void TheInteriorMapShowsADungeonsNodesApartAndFromAWarpRoomWarpsToTheNodeClicked()
    {
        GameDriver.Start();
        try
        {
            // The first node past the first chunk of the region east of the start that has a warp
            // gate, other than the outdoor boss's (blocked while the boss stands); another world
            // where none has.
            DungeonMetadata dungeon = null;
            DungeonNode target = null;
            // At most four worlds are tried, and each one after the first is reached through the
            // main menu. If none has a suitable node, target stays null and the assert fails.
            for ( int worlds = 0; worlds < 4 && target == null; worlds++ )
            {
                if ( worlds > 0 )
                    BackToMainMenu();
                GameDriver.CreateWorld( "Nodes" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
                EnterTheRegionEastOfTheStart();
                dungeon = Character.CurrentChunk.Metadata.DungeonNode.Dungeon;
                target = dungeon.DungeonNodeList.Skip( 1 ).FirstOrDefault( Node => Node.HasWarpGate && Node.NodeType != DungeonNodeType.GroundLevelOutdoorBoss );
            }
            Assert.NotNull( target );

            // Gone to, and left by its gate (brought to the character) for its warp room.
            CrossInwardUntil( Node => Node == target );
            // The warp gate is moved onto the character so the interaction that follows uses it.
            Character.CurrentChunk.GameEntities.Find( Entity => Entity.TypeData.StaticObjectSubData != null && Entity.TypeData.StaticObjectSubData.EntranceAbilityType == AbilityType.EnterLinkedChunkViaWarpGate )
                .SetCurrentLocation( Character.CurrentLocation, CollisionType.WithActor, true );
            GameDriver.RunFrames( 10 );
            InteractUntilInAnotherChunk();
            Assert.Equal( DungeonNodeType.InteriorWarpGate, Character.CurrentChunk.Metadata.DungeonNode.NodeType );

            // Period, then the dungeon's zone on the region map, brings up the dungeon map. The
            // wait confirms the target node has a zone there.
            GameDriver.PressKey( KeyCode.Period );
            ClickZone( RegionMap.Instance.NodeActiveScreenZones, dungeon.DungeonID );
            Assert.True( GameDriver.RunUntil( () => DungeonMap.Instance.NodeActiveScreenZones.Any( Zone => Zone.RelatedEntityID == target.NodeID ), 60 ) );
            List<ZenmevelRawGUIActiveScreenZone> zones = DungeonMap.Instance.NodeActiveScreenZones;
            Assert.True( zones.Count >= 2 );
            // Every pair of node zones is checked once, and no two screen rectangles may overlap.
            for ( int i = 0; i < zones.Count; i++ )
                for ( int j = i + 1; j < zones.Count; j++ )
                    Assert.False( zones[ i ].ScreenRectangle.IntersectsWith( zones[ j ].ScreenRectangle ) );
            ClickZone( zones, target.NodeID );
            Assert.True( ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame );
            GameDriver.Click( ConfirmPopup.Instance, "OK" );
            // The warp has worked only when the chunk the character stands in is the target node's
            // chunk.
            Assert.True( GameDriver.RunUntil( () => GameDriver.IsInChunk() && Character.CurrentChunk.ChunkPrimaryKeyID == target.ChunkID, 1200 ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }
}
