using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class MissionGoalTests
{
    [Fact]
    public void AWindShelterMissionStaysOpenUntilItsSiteIsBuiltAndIsWonWhenItIs()
    {
        GameDriver.Start();
        try
        {
            Mission mission = EnterStagingAreaOf( MissionType.BuildWindShelter );
            Continent continent = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk();
            WalkInwardTo( DungeonNodeType.GroundLevelPotentialWindshelter );
            Chunk chunk = Character.CurrentChunk;
            GameDriver.RunFrames( 120 );
            Assert.Contains( mission, continent.AvailableMissions );

            // The site stands at a random spot of the chunk; it is brought to the character.
            GameEntity site = chunk.GameEntities.Single( Entity => Entity.TypeData.Type == GameEntityType.PotentialWindShelterSite );
            site.SetCurrentLocation( Character.CurrentLocation, CollisionType.WithActor, true );
            GameDriver.RunFrames( 10 );
            CloseHint();
            Interact();
            Assert.True( GameDriver.RunUntil( () => !continent.AvailableMissions.Contains( mission ), 600 ) );
            Assert.Contains( chunk.GameEntities, Entity => Entity.TypeData.Type == GameEntityType.WindShelter );
            Assert.Contains( continent.ContinentEvents, Event => Event.TypeData.Type == ContinentEventType.GuardianPowerMissionComplete );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void ThePrisonerOfAnUndergroundRescueBegunWithTheInteractionKeyFollowsTheCharacterInItsSuitUntilTheMissionIsWon()
    {
        GameDriver.Start();
        string errors = Path.Combine( GameDriver.AppDataFolder, "UnhandledErrors.txt" );
        long errorsBefore = File.Exists( errors ) ? new FileInfo( errors ).Length : 0;
        try
        {
            Mission mission = EnterStagingAreaOf( MissionType.RescueNPCUnderground );
            Continent continent = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk();
            GoThroughTheDoorInward();
            Chunk room = Character.CurrentChunk;
            Assert.Equal( DungeonNodeType.UndergroundNPCRescueMission, room.Metadata.DungeonNode.NodeType );
            GameEntity npc = World.Instance.FindDescriptorForNPC( mission.RescuableNPCID ).Entity;
            Assert.Same( room, npc.CurrentChunk );
            BeginTheRescueOf( npc );

            // The room's monsters fall as if killed; its nests stand, so the mission stays open. In
            // the cold of the start's region (or the heat deep under it) the prisoner is in its suit.
            foreach ( GameEntity monster in room.GameEntities.Where( Entity => IsHostile( Entity ) && Entity.TypeData.ActorSubData.MonsterSpawnerType == MonsterSpawnerType.None ).ToArray() )
                monster.FromChunkOwner_AddToStamina( -monster.CurrentStamina );
            Assert.True( GameDriver.RunUntil( () => npc.TypeData.ActorSubData.ColdResistance + npc.TypeData.ActorSubData.HeatResistance > 0, 600 ) );

            // The character walks off, to a side where no drop of more than a tile opens (the other
            // such side where a wall stands in the way), and the prisoner comes after it.
            Func<int, int, bool> solid = ( X, Y ) => room.GetTileAtPoint( X, Y ).GetBasicWouldEntityCollideWithLayers( Character.TypeData.CollisionProfile, Character.CalculatePlayerCollisionType() );
            ZenmevelPoint from = Character.CurrentLocation, npcFrom = npc.CurrentLocation;
            foreach ( int side in new[] { -1, 1 }.Where( Side => Enumerable.Range( 1, 2 ).All( Tiles => solid( from.X + Side * Tiles * 64, from.Y + 1 ) || solid( from.X + Side * Tiles * 64, from.Y + 65 ) ) ) )
                if ( WalkUntil( side < 0 ? KeyCode.LeftArrow : KeyCode.RightArrow, () => Math.Abs( Character.CurrentLocation.X - from.X ) >= 128, 300 ) )
                    break;
            Assert.True( Math.Abs( Character.CurrentLocation.X - from.X ) >= 128 );
            Assert.True( GameDriver.RunUntil( () => Math.Abs( npc.CurrentLocation.X - npcFrom.X ) >= 96 && Math.Abs( npc.CurrentLocation.X - Character.CurrentLocation.X ) < 96
                && Math.Abs( npc.CurrentLocation.Y - Character.CurrentLocation.Y ) < 64, 600 ) );

            DefeatTheHostilesOf( room );
            Assert.True( GameDriver.RunUntil( () => !continent.AvailableMissions.Contains( mission ), 600 ) );
            Assert.True( npc.CurrentStamina > 0 );
            Assert.Equal( errorsBefore, File.Exists( errors ) ? new FileInfo( errors ).Length : 0 );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void AnAnachronismsRoomHoldsMonstersFromOtherTimesAndIsWonOnceTheyAreDefeated()
    {
        GameDriver.Start();
        try
        {
            Mission mission = EnterStagingAreaOf( MissionType.FixTheAnachronismsInterior );
            Continent continent = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk();
            GoThroughTheDoorInward();
            Chunk room = Character.CurrentChunk;
            Assert.Equal( DungeonNodeType.InteriorFixTheAnachronismsRoom, room.Metadata.DungeonNode.NodeType );
            GameDriver.RunFrames( 60 );
            Assert.Contains( mission, continent.AvailableMissions );

            // The anachronisms: monsters that no region type of the room's own time period seeds.
            TimePeriod local = room.Region.TypeData.FromTimePeriod;
            GameEntity[] anachronisms = room.GameEntities.Where( Entity => Entity.TypeData.Category == GameEntityCategory.Actor
                && Entity.TypeData.CollisionProfile.AttackStance == AttackStance.IAmOnTheMonsterTeam && !Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking )
                && !RegionTypeData.Lookup.Any( Type => Type.FromTimePeriod == local && Type.GameEntityTypesThatMayBeSeededHere.Contains( Entity.TypeData.Type ) ) ).ToArray();
            Assert.NotEmpty( anachronisms );

            // They fall as if killed: finding them all in the room takes longer than a test may.
            foreach ( GameEntity anachronism in anachronisms )
                anachronism.FromChunkOwner_AddToStamina( -anachronism.CurrentStamina );
            Assert.True( GameDriver.RunUntil( () => !continent.AvailableMissions.Contains( mission ), 600 ) );
            Assert.True( room.GetHasAnyHostiles() );
            Assert.Contains( continent.ContinentEvents, Event => Event.TypeData.Type == ContinentEventType.GuardianPowerMissionComplete );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    /// <summary>
    /// A new world's settlement region is given the mission as world generation gives a region its
    /// missions; its gate in the first chunk leads to the mission's staging area.
    /// </summary>
    private static Mission EnterStagingAreaOf( MissionType Type )
    {
        GameDriver.CreateWorld( "Goal" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ), GameStartType.SkipIntroMission );
        CloseHint();
        Continent continent = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk();
        Chunk home = Character.CurrentChunk;
        Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade = true;
        try
        {
            continent.AddMissionToRegion( home.Region, MissionTypeData.Lookup[ (int)Type ], MissionCreationType.GuardianPower, 0, -1, true, null );
        }
        finally
        {
            Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade = false;
        }
        Mission mission = home.Region.GetAvailableNonSecretMission();
        Assert.Equal( Type, mission.TypeData.Type );
        EnterStagingAreaByTheGate( mission );
        return mission;
    }
}
