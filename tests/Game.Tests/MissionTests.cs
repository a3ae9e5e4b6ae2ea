/*
 * Plays missions end to end. EnterTheChunkOfAMission walks off the first chunk onto the world map,
 * crosses to the first mission region it can reach, enters through the mission gate and walks from
 * the staging area into the mission chunk. The success test then brings monsters to the character
 * one at a time and casts at them until the mission leaves the available list. It checks the
 * settlement stockpile and the completion event, walks back out through the staging area's mission
 * exit and shows the event. The failure test lets the monsters kill the character and checks that
 * nothing was rewarded. InteractWith moves an entity onto the character and retries interacting.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class MissionTests
{
    [Fact]
    public void AMissionEnteredByTheGateOfItsRegionSucceedsOnceItsChunkIsClearedAndGivesItsRewardsAndAContinentEvent()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Mission" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            TakeFireTouchFromTheCoffer();
            Continent continent = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk();
            Mission mission = EnterTheChunkOfAMission( continent );
            Chunk arena = Character.CurrentChunk;
            CityManagementSubData city = continent.GetSettlement().CitySubData;
            // Stock counts are kept in reward order, so the loops after the fight can compare each
            // reward by the same index.
            int[] materialsBefore = mission.AdditionalRewardMaterials.Select( Reward => city.GetAmountInStockpile( Game.Instance.LocalPlayerAccount, Reward.ResourceType ) ).ToArray();
            int[] scrollsBefore = mission.AdditionalRewardPowers.Select( Power => city.GetAmountInStockpile( Power ) ).ToArray();

            // The chunk's monsters are brought one by one beside the character, who casts at them: onto
            // the ground levelled behind the chunk's entrance, since inward the ground may step or
            // slope, and a shot from the character's centre (actors being 10 high) meets it there.
            for ( int casts = 0; casts < 600 && continent.AvailableMissions.Contains( mission ); casts++ )
            {
                // Only monster-team actors that are alive and not absent from full simulation are
                // targets. One is handled per round.
                GameEntity monster = arena.GameEntities.FirstOrDefault( Entity => Entity.TypeData.Category == GameEntityCategory.Actor && Entity.CurrentStamina > 0
                    && Entity.TypeData.CollisionProfile.AttackStance == AttackStance.IAmOnTheMonsterTeam && !Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) );
                // A monster more than 300 away in X or 200 in Y is moved beside the character. The
                // side is chosen by IsWorldMapOnLeft.
                if ( monster != null && ( Math.Abs( monster.CurrentLocation.X - Character.CurrentLocation.X ) > 300 || Math.Abs( monster.CurrentLocation.Y - Character.CurrentLocation.Y ) > 200 ) )
                    monster.SetCurrentLocation( SeedSpotBesideCharacter( arena.Metadata.IsWorldMapOnLeft ? -1 : 1 ), CollisionType.WithActor, false );
                // The casts press Alpha1. The loop stops after 600 rounds or once the mission has
                // left the available list, with 20 frames per round.
                if ( monster != null )
                    CastAt( monster, KeyCode.Alpha1 );
                GameDriver.RunFrames( 20 );
            }
            Assert.DoesNotContain( mission, continent.AvailableMissions );
            Assert.True( Character.CurrentStamina > 0 );
            ContinentEvent completion = continent.ContinentEvents.Find( Event => Event.TypeData.Type == ContinentEventType.WorldMapMissionComplete );
            Assert.NotNull( completion );
            for ( int i = 0; i < materialsBefore.Length; i++ )
                Assert.True( city.GetAmountInStockpile( Game.Instance.LocalPlayerAccount, mission.AdditionalRewardMaterials[ i ].ResourceType ) >= materialsBefore[ i ] + mission.AdditionalRewardMaterials[ i ].Quantity );
            for ( int i = 0; i < scrollsBefore.Length; i++ )
                Assert.Equal( scrollsBefore[ i ] + 1, city.GetAmountInStockpile( mission.AdditionalRewardPowers[ i ] ) );

            // The walk goes toward the world-map side until the arena is left, with a limit of
            // 2400.
            Assert.True( WalkUntil( arena.Metadata.IsWorldMapOnLeft ? KeyCode.LeftArrow : KeyCode.RightArrow, () => Character.CurrentChunk != arena, 2400 ) );
            Assert.True( GameDriver.RunUntil( () => GameDriver.IsInChunk() && Character.CurrentChunk.Metadata.DungeonNode.IsMissionStagingArea, 600 ) );
            InteractWith( Character.CurrentChunk.GameEntities.Find( Entity => Entity.TypeData.StaticObjectSubData != null && Entity.TypeData.StaticObjectSubData.IsMissionExit ) );
            // A ParentMissionID below zero marks a dungeon outside any mission, so the wait ends
            // once the character is back in the region's own chunks.
            Assert.True( GameDriver.RunUntil( () => GameDriver.IsInChunk() && Character.CurrentChunk.Metadata.DungeonNode.Dungeon.ParentMissionID < 0, 1200 ) );
            Assert.Equal( mission.RegionID, Character.CurrentChunk.Region.RegionPrimaryKeyID );

            CloseHint();
            // The completion event is shown by its index in the continent's event list, and its
            // popup title must equal the event's name.
            ShowContinentEvent( continent.ContinentEvents.IndexOf( completion ) );
            Assert.Equal( completion.GetName(), Popup.Instance.ToolbarText );
            GameDriver.Click( Popup.Instance, "OK" );
            GameDriver.Click( ViewContinentEventsWindow.Instance, "ReferenceMen_btnClose" );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void AMissionWhereDeathMeansFailureFailsWhenTheCharacterDiesInItAndGivesNoRewards()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Failed" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            Continent continent = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk();
            Mission mission = EnterTheChunkOfAMission( continent );
            Assert.True( mission.TypeData.DeathMeansFailure );
            GameEntity character = Character;
            CityManagementSubData city = continent.GetSettlement().CitySubData;
            // The scroll count is kept, so the check after death can require that no scroll was
            // added.
            int scrollsBefore = city.StoredGuardianPowerScrolls.Count;
            // ToArray takes the monsters before any are moved. Each is put two steps ahead on the
            // side the character faces.
            foreach ( GameEntity monster in character.CurrentChunk.GameEntities.Where( Entity => Entity.TypeData.Category == GameEntityCategory.Actor
                && Entity.TypeData.CollisionProfile.AttackStance == AttackStance.IAmOnTheMonsterTeam ).ToArray() )
                monster.SetCurrentLocation( SeedSpotBesideCharacter( Character.ActorInstanceSubData.Facing == ActorFacingDirection.West ? -2 : 2 ), CollisionType.WithActor, false );
            // The walk ends as soon as any actor is pursuing the character.
            Assert.True( WalkUntil( character.ActorInstanceSubData.Facing == ActorFacingDirection.West ? KeyCode.LeftArrow : KeyCode.RightArrow,
                () => character.CurrentChunk.GameEntities.Any( Entity => Entity.ActorInstanceSubData != null && Entity.ActorInstanceSubData.PursuingTarget == character ), 600 ) );
            // The wait limit is 120 * 60 = 7200 for the failed mission to leave the available
            // list.
            Assert.True( GameDriver.RunUntil( () => !continent.AvailableMissions.Contains( mission ), 120 * 60 ) );
            Assert.True( character.CurrentStamina <= 0 );
            // Character is read again here, because after death it must be an entity whose type is
            // a dead player.
            Assert.True( Character.TypeData.IsDeadPlayer );
            Assert.Equal( scrollsBefore, city.StoredGuardianPowerScrolls.Count );
            Assert.DoesNotContain( continent.ContinentEvents, Event => Event.TypeData.Type == ContinentEventType.WorldMapMissionComplete );
            Assert.Contains( continent.ContinentEvents, Event => Event.TypeData.Type == ContinentEventType.PlayerCharacterKilled );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    /// <summary>
    /// Brings the entity to where the character stands (the ground and the spots things are seeded
    /// on being random) and presses the interact key, again after a hint popup took it, until the
    /// character leaves the chunk.
    /// </summary>
    private static void InteractWith( GameEntity Target )
    {
        Chunk from = Character.CurrentChunk;
        // The entity is moved onto the character, so the interaction does not depend on where it
        // was seeded.
        Target.SetCurrentLocation( Character.CurrentLocation, CollisionType.WithActor, true );
        GameDriver.RunFrames( 10 );
        // Up to three tries run while the character stays in the same chunk. Each closes a hint
        // first, because a hint popup can take the interact press.
        for ( int tries = 0; tries < 3 && Character.CurrentChunk == from; tries++ )
        {
            CloseHint();
            Interact();
            GameDriver.RunUntil( () => Character.CurrentChunk != from, 300 );
        }
    }

    /// <summary>
    /// From the first chunk: off its edge onto the world map, over it to the region of one of the
    /// continent's missions, confirm to enter that region, confirm at its mission gate (brought to
    /// the character) and walk inward from the staging area.
    /// </summary>
    private static Mission EnterTheChunkOfAMission( Continent Continent )
    {
        GameEntityInstancePlayerCharacterSubData player = Character.PlayerCharacterInstanceSubData;
        // Walking right must put the character on the world map, and the effects and loading are
        // allowed to drain before walking over it.
        Assert.True( WalkUntil( KeyCode.D, () => player.IsOnWorldMap_DoNotSetDirectly, 1200 ) );
        Assert.True( GameDriver.RunUntil( () => Game.Instance.QueuedCrossChunkEffects.Count == 0 && Game.Instance.LoadingItems <= 0, 600 ) );
        Mission mission = null;
        foreach ( Mission candidate in Continent.AvailableMissions.ToArray() )
            if ( mission == null && WalkOnWorldMapTo( player, candidate.GetRegion() ) )
                mission = candidate;
        Assert.NotNull( mission );
        CloseHint();
        // This interaction confirms entering the chosen region.
        Interact();
        Assert.True( GameDriver.RunUntil( () => GameDriver.IsInChunk() && !player.IsOnWorldMap_DoNotSetDirectly, 1200 ) );

        Chunk outside = Character.CurrentChunk;
        GameEntity gate = outside.GameEntities.Find( Entity => Entity.TypeData.StaticObjectSubData != null && Entity.TypeData.StaticObjectSubData.IsDoorToMissionArea );
        // The gate must be drawn in the region's chunk before the character uses it.
        Assert.True( gate.GetShouldRender() );
        InteractWith( gate );
        Assert.True( GameDriver.RunUntil( () => GameDriver.IsInChunk() && Character.CurrentChunk != outside, 1200 ) );
        Chunk staging = Character.CurrentChunk;
        Assert.Equal( DungeonNodeType.GroundLevelMissionStagingArea, staging.Metadata.DungeonNode.NodeType );
        Assert.Equal( mission.MissionID, staging.Metadata.DungeonNode.Dungeon.ParentMissionID );
        Assert.Contains( mission, Continent.AvailableMissions );
        // The walk goes away from the world-map side, inward from the staging area, until the
        // staging chunk is left.
        Assert.True( WalkUntil( staging.Metadata.IsWorldMapOnLeft ? KeyCode.RightArrow : KeyCode.LeftArrow, () => Character.CurrentChunk != staging, 1200 ) );
        Assert.True( GameDriver.RunUntil( GameDriver.IsInChunk, 600 ) );
        // The chunk reached must belong to the same mission as the staging area.
        Assert.Equal( mission.MissionID, Character.CurrentChunk.Metadata.DungeonNode.Dungeon.ParentMissionID );
        return mission;
    }
}
