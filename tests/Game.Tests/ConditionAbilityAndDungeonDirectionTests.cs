using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class ConditionAbilityAndDungeonDirectionTests
{
    private static long ErrorsWritten()
    {
        string errors = Path.Combine( GameDriver.AppDataFolder, "UnhandledErrors.txt" );
        return File.Exists( errors ) ? new FileInfo( errors ).Length : 0;
    }

    /// <summary>
    /// The battleground's bases make their fighters by their conditions' pulses.
    /// </summary>
    [Fact]
    public void ABattlegroundMissionIsEnteredPlayedAndLeftByTheEscapeMenuWithNoUnhandledError()
    {
        GameDriver.Start();
        long errorsBefore = ErrorsWritten();
        try
        {
            GameDriver.CreateWorld( "Battle" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            TakeFireTouchFromTheCoffer();
            Continent continent = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk();
            GameEntityInstancePlayerCharacterSubData player = Character.PlayerCharacterInstanceSubData;
            Assert.True( WalkUntil( KeyCode.D, () => player.IsOnWorldMap_DoNotSetDirectly, 1200 ) );
            Assert.True( GameDriver.RunUntil( () => Game.Instance.QueuedCrossChunkEffects.Count == 0 && Game.Instance.LoadingItems <= 0, 600 ) );
            Mission offered = null;
            foreach ( Mission candidate in continent.AvailableMissions.ToArray() )
                if ( offered == null && WalkOnWorldMapTo( player, candidate.GetRegion() ) )
                    offered = candidate;
            Assert.NotNull( offered );
            // A battleground is offered only after three missions are won: the region's mission is
            // made one.
            Mission battleground = Mission.CreateBrandNew( MissionType.Battleground );
            battleground.RegionID = offered.RegionID;
            battleground.CreationType = offered.CreationType;
            continent.AvailableMissions[ continent.AvailableMissions.IndexOf( offered ) ] = battleground;

            CloseHint();
            Interact();
            Assert.True( GameDriver.RunUntil( () => GameDriver.IsInChunk() && !player.IsOnWorldMap_DoNotSetDirectly, 1200 ) );
            GameEntity gate = Character.CurrentChunk.GameEntities.Find( Entity => Entity.TypeData.StaticObjectSubData != null && Entity.TypeData.StaticObjectSubData.IsDoorToMissionArea );
            gate.SetCurrentLocation( Character.CurrentLocation, CollisionType.WithActor, true );
            GameDriver.RunFrames( 10 );
            InteractUntilInAnotherChunk();
            Assert.Equal( battleground.MissionID, Character.CurrentChunk.Metadata.DungeonNode.Dungeon.ParentMissionID );
            WalkInwardTo( DungeonNodeType.GroundLevelMutualBaseAttackBattleground );
            Chunk arena = Character.CurrentChunk;
            int fighters = arena.GameEntities.Count( Entity => Entity.TypeData.Category == GameEntityCategory.Actor );

            Assert.True( RunWhileCasting( () => arena.GameEntities.Count( Entity => Entity.TypeData.Category == GameEntityCategory.Actor ) > fighters + 2, 1200 ) );
            Assert.Equal( errorsBefore, ErrorsWritten() );
            GameDriver.ReturnToMainMenu();
            Assert.Equal( errorsBefore, ErrorsWritten() );
        }
        finally
        {
            BackToMainMenu();
        }
    }
}
