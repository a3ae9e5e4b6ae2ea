using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
        long errorsBefore = ErrorsWritten();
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

            // The prisoner and the character are set down on the level floor nearest to the prisoner
            // (its own, but where it stands on a short ledge or in a pit), with two free rows above
            // it for five tiles and a sixth beyond and no nest standing on them; the character walks
            // four tiles along it (its first move ends the invincibility it came in with, until which
            // no NPC follows it and no nest stops it) and the prisoner comes after it. A nest met
            // while the character still climbs the snow slope a floor may start with holds it there.
            // The floor runs on for two tiles behind them as well: for its first frames the prisoner
            // keeps walking the way it wandered, up to some 40 pixels, and set down on the body of a
            // killed monster it is lifted off the floor and passes the first tile's edge still in the
            // air, so a pit beside that tile would take it, and it does not climb out in time.
            int size = Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;
            Func<int, int, bool> solid = ( Column, Row ) => room.GetTileAtTileCoordinate( Column, Row ) == null
                || room.GetTileAtTileCoordinate( Column, Row ).GetBasicWouldEntityCollideWithLayers( npc.TypeData.CollisionProfile, npc.CalculatePlayerCollisionType() );
            var floor = ( from Row in Enumerable.Range( 0, room.CurrentHeightInTiles ) from Column in Enumerable.Range( 0, room.CurrentWidthInTiles ) from Side in new[] { -1, 1 }
                where Enumerable.Range( -2, 8 ).All( Tiles => !solid( Column + Side * Tiles, Row ) && !solid( Column + Side * Tiles, Row - 1 ) && solid( Column + Side * Tiles, Row + 1 ) )
                    && !room.GameEntities.Any( Entity => IsHostile( Entity ) && Entity.CurrentStamina > 0 && Entity.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular )
                    .IntersectsWith( ZenmevelRectangle.Create( Math.Min( Column, Column + Side * 5 ) * size, ( Row - 1 ) * size, 6 * size, 2 * size ) ) )
                orderby Math.Abs( Column * size + 32 - npc.CurrentLocation.X ) + Math.Abs( ( Row + 1 ) * size - npc.CurrentLocation.Y ) select new { Row, Column, Side } ).First();
            ZenmevelPoint npcFrom = ZenmevelPoint.Create( floor.Column * size + 32, ( floor.Row + 1 ) * size );
            npc.SetCurrentLocation( npcFrom, CollisionType.SkipCollision, false );
            Character.SetCurrentLocation( npcFrom, CollisionType.SkipCollision, true );
            Assert.True( WalkUntil( floor.Side < 0 ? KeyCode.LeftArrow : KeyCode.RightArrow, () => Math.Abs( Character.CurrentLocation.X - npcFrom.X ) >= 4 * size, 300 ) );
            Assert.True( GameDriver.RunUntil( () => Math.Abs( npc.CurrentLocation.X - npcFrom.X ) >= 96 && Math.Abs( npc.CurrentLocation.X - Character.CurrentLocation.X ) < 96
                && Math.Abs( npc.CurrentLocation.Y - Character.CurrentLocation.Y ) < 64, 600 ) );

            DefeatTheHostilesOf( room );
            Assert.True( GameDriver.RunUntil( () => !continent.AvailableMissions.Contains( mission ), 600 ) );
            Assert.True( npc.CurrentStamina > 0 );
            Assert.Equal( errorsBefore, ErrorsWritten() );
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

    [Fact]
    public void ACharacterThatDiesInADraconiteDunkIsFollowedByANewOneThatStartsInItsStagingArea()
    {
        GameDriver.Start();
        try
        {
            Mission mission = EnterStagingAreaOf( MissionType.DraconiteDunkUnderground );
            Chunk staging = Character.CurrentChunk;
            GoThroughTheDoorInward();
            Assert.False( mission.TypeData.DeathMeansFailure );
            GameEntity dead = Character;
            CloseHint();
            GameDriver.PressKey( KeyCode.Escape );
            GameDriver.Click( EscapeMenu.Instance, "EscapeMen_btnAbandonCharacter" );
            GameDriver.Click( ConfirmPopup.Instance, "OK" );
            Assert.True( GameDriver.RunUntil( () => PickNewCharacterMenu.Instance.ShouldBeDrawnNextGUIFrame, 120 ) );
            GameDriver.RunFrames( 30 );
            GameDriver.Click( ( (ZenmevelButton[])typeof( PickNewCharacterMenu ).GetField( "buttons", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( PickNewCharacterMenu.Instance ) )[ 2 ] );
            Assert.True( GameDriver.RunUntil( () => GameDriver.IsInChunk() && !Character.TypeData.IsDeadPlayer && Character.CurrentStamina > 0, 1200 ) );
            Assert.NotSame( dead, Character );
            Assert.Equal( staging.ChunkPrimaryKeyID, Character.CurrentChunk.ChunkPrimaryKeyID );
            Assert.Contains( mission, Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk().AvailableMissions );
            Assert.Equal( -1, Game.Instance.LocalPlayerAccount.ShouldRespawnInAreaOfMissionID );
            Assert.False( File.Exists( Path.Combine( GameDriver.AppDataFolder, "UnhandledErrors.txt" ) ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void TheLavaOfALavaEscapeRoomRisesFromItsBottomWhileTheMissionIsOpenAndHurtsTheCharacterItReaches()
    {
        GameDriver.Start();
        try
        {
            Mission mission = EnterStagingAreaOf( MissionType.LavaEscapeInterior );
            GoThroughTheDoorInward();
            Chunk room = Character.CurrentChunk;
            Assert.Equal( DungeonNodeType.InteriorLavaEscapeRoom, room.Metadata.DungeonNode.NodeType );
            // The hostiles but the highest fall as if killed, as they would wear the character
            // down before the lava comes; the one left keeps the mission open.
            GameEntity kept = room.GameEntities.Where( IsHostile ).OrderBy( Entity => Entity.CurrentLocation.Y ).First();
            foreach ( GameEntity hostile in room.GameEntities.Where( Entity => IsHostile( Entity ) && Entity != kept ).ToArray() )
                hostile.FromChunkOwner_AddToStamina( -hostile.CurrentStamina );
            // A step ends the protection the character has on entering a chunk.
            GameDriver.PressKey( KeyCode.RightArrow );
            float health = Character.CurrentStamina, lava = room.RisingLavaHeight;
            GameDriver.RunFrames( 60 );
            Assert.True( room.RisingLavaHeight > lava );
            Assert.True( GameDriver.RunUntil( () => room.RisingLavaHeight > room.CurrentHeightInPixels - Character.CurrentLocation.Y, 3600 ) );
            Assert.Equal( health, Character.CurrentStamina );
            Assert.Contains( mission, Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk().AvailableMissions );
            Assert.True( GameDriver.RunUntil( () => Character.CurrentStamina < health, 90 ) );
            Assert.False( File.Exists( Path.Combine( GameDriver.AppDataFolder, "UnhandledErrors.txt" ) ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void ALavaEscapeRoomKeepsTheTwoWideLaddersUpThroughItsFloors()
    {
        GameDriver.Start();
        try
        {
            EnterStagingAreaOf( MissionType.LavaEscapeInterior );
            GoThroughTheDoorInward();
            Chunk room = Character.CurrentChunk;
            Assert.Equal( DungeonNodeType.InteriorLavaEscapeRoom, room.Metadata.DungeonNode.NodeType );
            // An interior ladder is a column of top-solid platforms, climbed by jumping up through it.
            Func<int, int, bool> isLadder = ( Row, Column ) => room.Tiles[ Row ][ Column ].LayersThatCanIncludeNulls.Any( Layer => Layer != null && Layer.TypeForSerialization == TileLayerType.TopSolidPlatform );
            Assert.Contains( room.Tiles.SelectMany( Row => Row ), Tile => Tile.ColumnInChunk + 1 < room.CurrentWidthInTiles
                && isLadder( Tile.RowInChunk, Tile.ColumnInChunk ) && isLadder( Tile.RowInChunk, Tile.ColumnInChunk + 1 ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void TheInteractionKeyAtTheVictoryExitOfAJourneyToPerfectionWinsTheMission()
    {
        GameDriver.Start();
        try
        {
            Mission mission = EnterStagingAreaOf( MissionType.JourneyToPerfectionInterior );
            Continent continent = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk();
            GoThroughTheDoorInward();
            Chunk room = Character.CurrentChunk;
            Assert.Equal( DungeonNodeType.InteriorJourneyToPerfection, room.Metadata.DungeonNode.NodeType );
            GameDriver.RunFrames( 60 );
            Assert.Contains( mission, continent.AvailableMissions );

            // The exit stands on the far side of the room, past its monsters; the character is set
            // down at it unchecked, as a move checked from across the room stops short at a monster
            // standing there (or stays at the arrival door, whose E leaves the room).
            Character.SetCurrentLocation( room.GameEntities.Single( Entity => Entity.TypeData.Type == GameEntityType.MissionVictoryExitUnactivated ).CurrentLocation, CollisionType.SkipCollision, true );
            CloseHint();
            Interact();
            Assert.True( GameDriver.RunUntil( () => !continent.AvailableMissions.Contains( mission ), 600 ) );
            Assert.Contains( room.GameEntities, Entity => Entity.TypeData.Type == GameEntityType.MissionVictoryExitActivated );
            Assert.True( room.GetHasAnyHostiles() );
            Assert.Contains( continent.ContinentEvents, Event => Event.TypeData.Type == ContinentEventType.GuardianPowerMissionComplete );
            Assert.False( File.Exists( Path.Combine( GameDriver.AppDataFolder, "UnhandledErrors.txt" ) ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void ASupplyDepotsMeteorsFallOnTheNearestCratesAndHurtTheCharacterAndItIsWonOnceItsMonstersAreDefeated()
    {
        GameDriver.Start();
        long errorsBefore = ErrorsWritten();
        try
        {
            Mission mission = EnterStagingAreaOf( MissionType.SurfaceSupplyDepotMeteorStormMission );
            Continent continent = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk();
            CrossInwardUntil( Node => Node.NodeType == DungeonNodeType.GroundLevelSupplyDepotMeteorStormArea );
            Chunk depot = Character.CurrentChunk;
            Assert.Contains( depot.GameEntities, IsHostile );

            // The trees and shrubs planted at random would take a meteor on its way; the character
            // steps off the spot it came in on, which ends its arrival invincibility.
            foreach ( GameEntity tree in depot.GameEntities.Where( Entity => Entity.TypeData.StaticObjectSubData != null && Entity.TypeData.CanBeDestroyed
                && Entity.TypeData.Type != GameEntityType.SupplyDepotMissionCrate ).ToArray() )
                tree.ProcessFirstStageOfRemoval( new RemovalData( tree, false, false ), true );
            Assert.True( WalkUntil( KeyCode.RightArrow, () => !Character.ActorInstanceSubData.IsInvincibleThisFrame, 300 ) );

            // A meteor just started, high over the depot, is aimed at the centre of the crate
            // nearest to it (of two as near, one) and carries the storm's shot magnitude as its
            // attack power. The character, set down on that crate where the meteor's way meets its
            // top, is hit with that power, which a new character does not survive. A meteor whose
            // step of fall ends right on the character's head comes to rest there, as a shot does
            // on solid ground; then the next one is taken.
            float power = MacrogameEnvironmentalThreatTypeData.Lookup[ (int)MacrogameEnvironmentalThreatType.MeteorStorm ].BaseShotMagnitude;
            float stamina = Character.CurrentStamina;
            for ( int meteors = 0; meteors < 3 && !Character.TypeData.IsDeadPlayer && Character.CurrentStamina > stamina - power; meteors++ )
            {
                GameEntity meteor = null;
                Assert.True( GameDriver.RunUntil( () => ( meteor = depot.GameEntities.Find( Entity => Entity.TypeData.Type == GameEntityType.MeteorStormShot
                    && !Entity.DoNotSetDirectly_ToBeRemovedNow && Entity.CurrentLocation.Y < 400 ) ) != null, 1200 ) );
                Assert.Equal( power, meteor.OverridingAttackPower );
                ZenmevelPoint start = meteor.CurrentLocation;
                float dx = meteor.ActorInstanceSubData.TargetMovementDeltaX, dy = meteor.ActorInstanceSubData.TargetMovementDeltaY;
                GameEntity[] crates = depot.GameEntities.Where( Entity => Entity.TypeData.Type == GameEntityType.SupplyDepotMissionCrate
                    && !Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.MostPessimisticForTargeting ) ).ToArray();
                int nearest = crates.Min( Crate => Mat.ApproxDistanceBetweenPointsFast( start, Crate.CalculateCenterOfMass( 0 ) ) );
                GameEntity crate = crates.Single( Crate => Mat.ApproxDistanceBetweenPointsFast( start, Crate.CalculateCenterOfMass( 0 ) ) == nearest
                    && Math.Abs( dx * ( Crate.CalculateCenterOfMass( 0 ).Y - start.Y ) - dy * ( Crate.CalculateCenterOfMass( 0 ).X - start.X ) ) < 2 * Math.Sqrt( dx * dx + dy * dy ) );
                int top = crate.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular ).Top;
                Character.SetCurrentLocation( ZenmevelPoint.Create( start.X + (int)( ( top - start.Y ) * dx / dy ), top ), CollisionType.SkipCollision, true );
                stamina = Character.CurrentStamina;
                Assert.True( GameDriver.RunUntil( () => meteor.DoNotSetDirectly_ToBeRemovedNow, 900 ) );
            }
            Assert.True( Character.TypeData.IsDeadPlayer || Character.CurrentStamina <= stamina - power );
            Assert.Contains( mission, continent.AvailableMissions );

            DefeatTheHostilesOf( depot );
            Assert.True( GameDriver.RunUntil( () => !continent.AvailableMissions.Contains( mission ), 600 ) );
            Assert.Contains( continent.ContinentEvents, Event => Event.TypeData.Type == ContinentEventType.GuardianPowerMissionComplete );
            Assert.Equal( errorsBefore, ErrorsWritten() );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    /// <summary>
    /// The generator puts the enemy base at the right with its towers before it, the ally base at
    /// the left, by the way in.
    /// </summary>
    [Fact]
    public void ABattlegroundsBasesAndTowersStandAndItIsWonOnceTheEnemyBaseTowersAndHostilesFallWhileTheAllyBaseStands()
    {
        GameDriver.Start();
        long errorsBefore = ErrorsWritten();
        try
        {
            Mission mission = EnterStagingAreaOf( MissionType.Battleground );
            Continent continent = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk();
            DungeonNode staging = Character.CurrentChunk.Metadata.DungeonNode;
            CrossInwardUntil( Node => Node != staging );
            Chunk arena = Character.CurrentChunk;
            GameEntity enemyBase = arena.GameEntities.Single( Entity => Entity.TypeData.Type == GameEntityType.EnemyMissionBase );
            GameEntity allyBase = arena.GameEntities.Single( Entity => Entity.TypeData.Type == GameEntityType.AllyMissionBase );
            GameEntity[] towers = arena.GameEntities.Where( Entity => Entity.TypeData.Type >= GameEntityType.EnemyMissionTower_RedFire && Entity.TypeData.Type <= GameEntityType.EnemyMissionTower_PurpleEntropy ).ToArray();
            Assert.NotEmpty( towers );
            GameEntity[] standing = towers.Concat( new[] { enemyBase, allyBase } ).ToArray();
            ZenmevelPoint[] spots = standing.Select( Entity => Entity.CurrentLocation ).ToArray();
            GameDriver.RunFrames( 600 );
            Assert.Equal( spots, standing.Select( Entity => Entity.CurrentLocation ) );

            // Fire Touch is picked up on the way to the enemy base, whose ground a tower is then
            // brought onto. Where the base's floor ends in a slope two tiles left of the base, the
            // walk to the pick-up takes the character down it, below the base's floor, from where
            // its casts strike the step; so once the walk's slide has ended (else it carries the
            // character 19 pixels on from where it is set), it is set down on the tile left of the
            // base's, on the base's floor.
            Character.SetCurrentLocation( ZenmevelPoint.Create( enemyBase.CurrentLocation.X - 128, enemyBase.CurrentLocation.Y ), CollisionType.WithActor, true );
            PickUp( InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.FireTouch ) );
            GameDriver.RunFrames( 30 );
            Character.SetCurrentLocation( arena.GetTileAtPoint( enemyBase.CurrentLocation.X - Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS, enemyBase.CurrentLocation.Y - 1 ).CalculateEntityLowerCentralSeedSpot( 1 ), CollisionType.WithActor, true );
            // The staging area's coffer can stand where the character comes in by the gate, and the
            // flare the character then takes from it goes on key 1, before Fire Touch.
            KeyCode fireTouch = BarKeyOf( InventoryItemType.SpellGem, AbilityType.FireTouch );
            foreach ( GameEntity target in new[] { enemyBase, towers[ 0 ] } )
            {
                if ( target != enemyBase )
                    target.SetCurrentLocation( enemyBase.CurrentLocation, CollisionType.WithActor, false );
                for ( int casts = 0; casts < 20 && target.CurrentStamina > 0; casts++ )
                {
                    CastAt( target, fireTouch );
                    GameDriver.RunFrames( 20 );
                }
                Assert.True( target.CurrentStamina <= 0 );
            }
            DefeatTheHostilesOf( arena );
            Assert.True( GameDriver.RunUntil( () => !continent.AvailableMissions.Contains( mission ), 600 ) );
            Assert.Contains( allyBase, arena.GameEntities );
            Assert.True( allyBase.CurrentStamina > 0 );
            Assert.Equal( errorsBefore, ErrorsWritten() );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    /// <summary>
    /// The flare is taken from the coffer of the staging area and Fire Touch picked up there after
    /// it: key 1 puts the flare down where the character stands, key 2 casts Fire Touch.
    /// </summary>
    [Fact]
    public void ABattlegroundsCommandFlareStandsOnThePlayersSideUntouchedByTheCharactersCastsAndTheMissionIsWonWithItStanding()
    {
        GameDriver.Start();
        long errorsBefore = ErrorsWritten();
        try
        {
            Mission mission = EnterStagingAreaOf( MissionType.Battleground );
            Continent continent = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk();
            DungeonNode staging = Character.CurrentChunk.Metadata.DungeonNode;
            TakeFromTheCoffer( () => Character.Inventory != null && Character.Inventory.GetCountOfItemWithTypeAndAbilityType( InventoryItemType.SpellGem, AbilityType.BattlefieldCommandFlare ) > 0 );
            // Fire Touch goes on the inward crossing, whose ground is levelled to the area's edge: the
            // coffer can stand against the area's sealed side, where two tiles left is in the cliff.
            ZenmevelPoint crossing = Character.CurrentChunk.FindTileWithBehaviorType( TileBehaviorType.OutdoorCrossChunkInward, 2 ).CalculateBottomCenterPoint();
            Character.SetCurrentLocation( ZenmevelPoint.Create( crossing.X + 128, crossing.Y ), CollisionType.WithActor, true );
            PickUp( InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.FireTouch ) );
            CrossInwardUntil( Node => Node != staging );
            Chunk arena = Character.CurrentChunk;
            PressBarKeyOf( InventoryItemType.SpellGem, AbilityType.BattlefieldCommandFlare );
            GameEntity flare = null;
            Assert.True( GameDriver.RunUntil( () => ( flare = arena.GameEntities.Find( Entity => Entity.TypeData.Type == GameEntityType.BattlefieldCommandFlare ) ) != null, 60 ) );
            Assert.False( IsHostile( flare ) );

            // The character steps off and casts Fire Touch at the flare, whose shots pass it.
            GameDriver.RunFrames( 30 );
            ZenmevelPoint spot = flare.CurrentLocation;
            float health = flare.CurrentStamina;
            Assert.True( WalkUntil( KeyCode.RightArrow, () => Character.CurrentLocation.X - spot.X >= 128, 300 ) );
            for ( int casts = 0; casts < 5; casts++ )
            {
                CastAt( flare, KeyCode.Alpha2 );
                GameDriver.RunFrames( 20 );
            }
            Assert.Equal( health, flare.CurrentStamina );

            DefeatTheHostilesOf( arena );
            Assert.True( GameDriver.RunUntil( () => !continent.AvailableMissions.Contains( mission ), 600 ) );
            Assert.Contains( flare, arena.GameEntities );
            Assert.Equal( spot, flare.CurrentLocation );
            Assert.Equal( errorsBefore, ErrorsWritten() );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    /// <summary>
    /// A Draconite Dunk's room has no monsters but its three Draconites other than those its nests
    /// spawn.
    /// </summary>
    [Fact]
    public void ADraconiteDunksNestsStandWhereTheyArePutAndSpawnTheRoomsMonsters()
    {
        GameDriver.Start();
        long errorsBefore = ErrorsWritten();
        try
        {
            EnterStagingAreaOf( MissionType.DraconiteDunkUnderground );
            GoThroughTheDoorInward();
            Chunk room = Character.CurrentChunk;
            Assert.Equal( DungeonNodeType.UndergroundDraconiteDunk, room.Metadata.DungeonNode.NodeType );
            GameEntity[] nests = room.GameEntities.Where( Entity => Entity.TypeData.Type == GameEntityType.InvincibleMonsterNest ).ToArray();
            Assert.NotEmpty( nests );
            Assert.Contains( room.GameEntities, Entity => IsHostile( Entity ) && !nests.Contains( Entity ) && Entity.TypeData.Type != GameEntityType.Draconite );
            ZenmevelPoint[] spots = nests.Select( Nest => Nest.CurrentLocation ).ToArray();
            GameDriver.RunFrames( 1200 );
            Assert.Equal( spots, nests.Select( Nest => Nest.CurrentLocation ) );
            Assert.Equal( errorsBefore, ErrorsWritten() );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    /// <summary>
    /// An Umbra Vortex chamber's nests spawn its monsters while it is generated, each at a twentieth
    /// of its size on a spot beside a nest, from where it stands on the floor (not inside the
    /// chamber's bottom row), growing as far as the monsters around it leave room. Fire Touch is
    /// picked up in the staging area.
    /// </summary>
    [Fact]
    public void TheMonstersAnUmbraVortexsNestsSpawnStandOnItsFloorAndFallToFireTouchAsANestDoesUntilTheMissionIsWon()
    {
        GameDriver.Start();
        long errorsBefore = ErrorsWritten();
        try
        {
            Mission mission = EnterStagingAreaOf( MissionType.UmbraVortexUnderground );
            Continent continent = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk();
            PickUp( InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.FireTouch ) );
            GoThroughTheDoorInward();
            Chunk chamber = Character.CurrentChunk;
            Assert.Equal( DungeonNodeType.UndergroundUmbraVortexChamber, chamber.Metadata.DungeonNode.NodeType );
            GameEntity nest = chamber.GameEntities.First( Entity => IsHostile( Entity ) && Entity.TypeData.ActorSubData.MonsterSpawnerType != MonsterSpawnerType.None );
            GameEntity[] spawned = chamber.GameEntities.Where( Entity => IsHostile( Entity ) && Entity.TypeData.ActorSubData.MonsterSpawnerType == MonsterSpawnerType.None
                && Entity.CharacterInstanceSubData.BossType == BossType.None ).ToArray();
            // The character has not moved since it came in, so it keeps its arrival invincibility
            // and no monster pursues it; a flyer goes on its way and the shots aimed at it pass
            // over it, so a walker is the one cast at.
            GameEntity walker = spawned.First( Monster => !Monster.GetEffectiveCanFly( false ) );
            Assert.All( spawned, Monster => Assert.True( Monster.CurrentLocation.Y <= chamber.CurrentHeightInPixels - Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS
                && !chamber.GetTileAtPoint( Monster.CurrentLocation.X, Monster.CurrentLocation.Y - 1 ).GetBasicWouldEntityCollideWithLayers( Monster.TypeData.CollisionProfile, PlayerCollisionType.None ) ) );

            // The other hostiles fall as if killed, as they would take the shots; a monster, then the
            // nest, is brought beside the character, who casts at it until it falls.
            foreach ( GameEntity hostile in chamber.GameEntities.Where( Entity => IsHostile( Entity ) && Entity != walker && Entity != nest ).ToArray() )
                hostile.FromChunkOwner_AddToStamina( -hostile.CurrentStamina );
            foreach ( GameEntity target in new[] { walker, nest } )
            {
                target.SetCurrentLocation( SeedSpotBesideCharacter( 2 ), CollisionType.WithActor, false );
                for ( int casts = 0; casts < 20 && target.CurrentStamina > 0; casts++ )
                {
                    CastAt( target, KeyCode.Alpha1 );
                    GameDriver.RunFrames( 20 );
                }
                Assert.True( target.CurrentStamina <= 0 );
            }
            DefeatTheHostilesOf( chamber );
            Assert.True( GameDriver.RunUntil( () => !continent.AvailableMissions.Contains( mission ), 600 ) );
            Assert.Equal( errorsBefore, ErrorsWritten() );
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
        // World generation may have given the settlement's region a mission of its own.
        continent.AvailableMissions.RemoveAll( Other => Other.RegionID == home.Region.RegionPrimaryKeyID );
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
