using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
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
        // World generation may have given the settlement's region a mission of its own.
        continent.AvailableMissions.RemoveAll( Other => Other.RegionID == home.Region.RegionPrimaryKeyID );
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

    /// <summary>
    /// The douse is cast beside one of a boss gang room's nests; the room's other nests are set
    /// down, where the room seeds a nest, well out of its range, and no nest stays by the way in,
    /// where the spell is picked up. The room's monsters (its bosses first) fall as they come, as
    /// they would wear the character down; the nests stand. A boss may stand again as it falls,
    /// with the twentieth more stamina that rebuilding its stats can give it (GameEntity.ProcessSimStep.cs), so
    /// they fall again while any stands. The character's mana is raised, as upgrade stones raise
    /// it, to the spell's cost.
    /// </summary>
    [Fact]
    public void TheDouseCastBesideABossGangRoomsNestStandsHarmlessAndKeepsThatNestFromSpawningWhileANestOutOfItsRangeSpawns()
    {
        GameDriver.Start();
        long errorsBefore = ErrorsWritten();
        try
        {
            EnterTheRoomOfANewMission( MissionType.BossGangInterior );
            Chunk room = Character.CurrentChunk;
            Func<GameEntity, bool> isNest = Entity => IsHostile( Entity ) && Entity.TypeData.ActorSubData.MonsterSpawnerType != MonsterSpawnerType.None;
            Assert.True( GameDriver.RunUntil( () =>
            {
                GameEntity[] standing = room.GameEntities.Where( Entity => IsHostile( Entity ) && !isNest( Entity ) ).ToArray();
                foreach ( GameEntity monster in standing )
                    monster.FromChunkOwner_AddToStamina( -monster.CurrentStamina );
                return standing.Length == 0;
            }, 60 ) );
            GameEntity[] nests = room.GameEntities.Where( isNest ).ToArray();
            Assert.True( nests.Length >= 2 );
            GameEntity doused = nests[ 0 ];
            foreach ( GameEntity nest in nests )
            {
                // A nest by the way in may stand on the pick-up's spot, two tiles left of the
                // character: held off by the nest, the character jumped over both and never
                // reached the pick-up.
                Func<bool> misplaced = () => Mat.ApproxDistanceBetweenPointsFast( nest.CurrentLocation, Character.CurrentLocation ) < 300
                    || ( nest != doused && Mat.ApproxDistanceBetweenPointsFast( nest.CurrentLocation, doused.CurrentLocation ) < 900 );
                for ( int tries = 0; tries < 50 && misplaced(); tries++ )
                {
                    ZenmevelPoint elsewhere = room.GetRandomLocationForNewEntityOfType( nest.TypeData.Type, FindLocationType.NonBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 300, true,
                        SortMethod.Random, Override.None, Configuration.PermanentRandom );
                    if ( elsewhere.X > 0 )
                        nest.SetCurrentLocation( elsewhere, CollisionType.WithActor, true );
                }
                Assert.False( misplaced() );
            }

            // The way in may stand by the room's left wall, with no floor two tiles left of it
            // for the pick-up.
            Assert.True( WalkUntil( KeyCode.RightArrow, () => Character.CurrentLocation.X >= 4 * Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS, 300 ) );
            PickUp( InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.DouseMonsterNest ) );
            while ( Character.GetEffectiveMaxMana() < AbilityTypeData.Lookup[ (int)AbilityType.DouseMonsterNest ].GetManaCost( 1, false, Character ) )
                Character.CharacterInstanceSubData.UpgradedMaxManaPoints++;
            Character.SetManaToMax();
            Character.SetCurrentLocation( doused.CurrentLocation, CollisionType.WithActor, true );
            GameDriver.RunFrames( 10 );
            PressBarKeyOf( InventoryItemType.SpellGem, AbilityType.DouseMonsterNest );
            GameEntity douse = null;
            Assert.True( GameDriver.RunUntil( () => ( douse = room.GameEntities.Find( Entity => Entity.TypeData.Type == GameEntityType.DouseMonsterNest ) ) != null, 60 ) );
            Assert.False( IsHostile( douse ) );
            GameDriver.RunFrames( 30 );
            ZenmevelPoint spot = douse.CurrentLocation;
            float health = Character.CurrentStamina;

            // Where each monster is first seen tells the nest it came from.
            HashSet<GameEntity> seen = new HashSet<GameEntity>( room.GameEntities );
            List<ZenmevelPoint> spawnedAt = new List<ZenmevelPoint>();
            Assert.True( GameDriver.RunUntil( () =>
            {
                foreach ( GameEntity monster in room.GameEntities.Where( Entity => seen.Add( Entity ) && IsHostile( Entity ) ).ToArray() )
                {
                    spawnedAt.Add( monster.CurrentLocation );
                    monster.FromChunkOwner_AddToStamina( -monster.CurrentStamina );
                }
                return spawnedAt.Count > 0;
            }, 6000 ) );
            Assert.DoesNotContain( spawnedAt, Spot => Mat.ApproxDistanceBetweenPointsFast( Spot, doused.CurrentLocation ) < 300 );
            Assert.Equal( health, Character.CurrentStamina );
            Assert.Contains( douse, room.GameEntities );
            Assert.Equal( spot, douse.CurrentLocation );
            Assert.Equal( errorsBefore, ErrorsWritten() );
        }
        finally
        {
            BackToMainMenu();
        }
    }
}
