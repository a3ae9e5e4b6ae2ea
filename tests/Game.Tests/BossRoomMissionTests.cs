using System;
using System.IO;
using System.Linq;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class BossRoomMissionTests
{
    private static bool IsBoss( GameEntity Entity )
    {
        return IsHostile( Entity ) && Entity.CharacterInstanceSubData != null && Entity.CharacterInstanceSubData.BossType > BossType.None;
    }

    private static bool IsPassage( GameEntity Entity )
    {
        return Entity.TypeData.StaticObjectSubData != null && Entity.TypeData.StaticObjectSubData.EntranceDefinitions != null && !Entity.TypeData.StaticObjectSubData.IsMissionExit;
    }

    /// <summary>
    /// A mission of the type put in the first chunk's region (as a mission is made: a new mission
    /// of a region on the continent's list), entered by the region's gate (brought to the
    /// character) and by its staging area's way in: the character stands in the mission's room.
    /// </summary>
    private static Mission EnterTheRoomOfANewMission( MissionType Type )
    {
        GameDriver.CreateWorld( "Boss" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ), GameStartType.SkipIntroMission );
        CloseHint();
        Continent continent = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk();
        Chunk home = Character.CurrentChunk;
        Mission mission = Mission.CreateBrandNew( Type );
        mission.RegionID = home.Region.RegionPrimaryKeyID;
        mission.CreationType = MissionCreationType.WorldMap;
        continent.AvailableMissions.Add( mission );

        GoThrough( EnterStagingAreaByTheGate( mission ).GameEntities.Find( IsPassage ) );
        Assert.Equal( mission.MissionID, Character.CurrentChunk.Metadata.DungeonNode.Dungeon.ParentMissionID );
        return mission;
    }

    /// <summary>
    /// The bosses (and what else is hostile there) fall as if beaten, again while any stands, until
    /// the mission is won.
    /// </summary>
    private static bool DefeatUntilWon( Chunk Room, Mission Mission )
    {
        Continent continent = Mission.GetRegion().SuperRegion.Continent;
        for ( int rounds = 0; rounds < 20 && continent.AvailableMissions.Contains( Mission ); rounds++ )
        {
            DefeatTheHostilesOf( Room );
            GameDriver.RunUntil( () => !continent.AvailableMissions.Contains( Mission ), 60 );
        }
        return !continent.AvailableMissions.Contains( Mission );
    }

    [Theory]
    [InlineData( MissionType.BossGangInterior, DungeonNodeType.InteriorBossGangRoom )]
    [InlineData( MissionType.BossGangUnderground, DungeonNodeType.UndergroundBossGangChamber )]
    public void ABossGangRoomHoldsItsBossesAndTheWayBackAndTheMissionIsWonOnceTheyAreDefeated( MissionType Type, DungeonNodeType RoomType )
    {
        GameDriver.Start();
        try
        {
            Mission mission = EnterTheRoomOfANewMission( Type );
            Chunk room = Character.CurrentChunk;
            Assert.Equal( RoomType, room.Metadata.DungeonNode.NodeType );
            Assert.True( room.GameEntities.Count( IsBoss ) >= 3 );
            GameEntity wayBack = room.GameEntities.Find( IsPassage );
            Assert.NotNull( wayBack );
            GameDriver.RunFrames( 60 );
            Assert.Contains( mission, mission.GetRegion().SuperRegion.Continent.AvailableMissions );

            Assert.True( DefeatUntilWon( room, mission ) );
            Assert.Contains( mission.GetRegion().SuperRegion.Continent.ContinentEvents, Event => Event.TypeData.Type == ContinentEventType.WorldMapMissionComplete );
            GoThrough( wayBack );
            Assert.True( Character.CurrentChunk.Metadata.DungeonNode.GetIsMissionStagingAreaNode() );
            Assert.False( File.Exists( Path.Combine( GameDriver.AppDataFolder, "UnhandledErrors.txt" ) ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void AStealthAssassinationRoomHoldsItsTargetAndAMissionExitAndTheMissionIsWonOnceTheTargetIsDefeated()
    {
        GameDriver.Start();
        try
        {
            Mission mission = EnterTheRoomOfANewMission( MissionType.StealthAssassinationInterior );
            Chunk room = Character.CurrentChunk;
            Assert.Equal( DungeonNodeType.InteriorStealthBoss, room.Metadata.DungeonNode.NodeType );
            Assert.True( room.GameEntities.Any( IsBoss ) );
            GameEntity exit = room.GameEntities.Find( Entity => Entity.TypeData.StaticObjectSubData != null && Entity.TypeData.StaticObjectSubData.IsMissionExit );
            Assert.NotNull( exit );
            GameDriver.RunFrames( 60 );
            Assert.Contains( mission, mission.GetRegion().SuperRegion.Continent.AvailableMissions );

            Assert.True( DefeatUntilWon( room, mission ) );
            GoThrough( exit );
            Assert.Equal( mission.RegionID, Character.CurrentChunk.Region.RegionPrimaryKeyID );
            Assert.True( Character.CurrentChunk.Metadata.DungeonNode.Dungeon.ParentMissionID < 0 );
            Assert.False( File.Exists( Path.Combine( GameDriver.AppDataFolder, "UnhandledErrors.txt" ) ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }
}
