using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class TravelTests
{
    [Fact]
    public void AWarpGateLeadsIntoItsWarpRoomWhoseExitLeadsBackToTheGate()
    {
        GameDriver.Start();
        try
        {
            GameEntity gate = EnterTheWarpRoomOfTheNextRegion();
            Assert.Equal( DungeonNodeType.InteriorWarpGate, Character.CurrentChunk.Metadata.DungeonNode.NodeType );
            Assert.Equal( gate.PrimaryKeyID, Character.CurrentChunk.Metadata.DungeonNode.Dungeon.ContainingGameEntityID );

            InteractUntilTheChunkChanges();
            Assert.True( GameDriver.RunUntil( GameDriver.IsInChunk, 1200 ) );
            Assert.Equal( gate.CurrentChunk.ChunkPrimaryKeyID, Character.CurrentChunk.ChunkPrimaryKeyID );
            Assert.Equal( gate.CurrentLocation.X, Character.CurrentLocation.X );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void FromTheWarpRoomTheInteriorMapWarpsTheCharacterToTheGateOfAKnownPlaceOnceConfirmed()
    {
        GameDriver.Start();
        try
        {
            GameEntity gate = EnterTheWarpRoomOfTheNextRegion();
            DungeonNode known = gate.CurrentChunk.Metadata.DungeonNode;

            GameDriver.PressKey( KeyCode.Period );
            ClickZone( RegionMap.Instance.NodeActiveScreenZones, known.Dungeon.DungeonID );
            ClickZone( DungeonMap.Instance.NodeActiveScreenZones, known.NodeID );
            Assert.True( ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame );
            GameDriver.Click( ConfirmPopup.Instance, "OK" );
            Assert.True( GameDriver.RunUntil( () => GameDriver.IsInChunk() && Character.CurrentChunk.ChunkPrimaryKeyID == known.ChunkID, 1200 ) );
            Assert.Equal( gate.CurrentLocation, Character.CurrentLocation );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void AShipIsBoardedAtAPortOfTheWorldMapSailsWhereNoWalkerGoesAndIsLeftAtThePort()
    {
        GameDriver.Start();
        try
        {
            GameEntityInstancePlayerCharacterSubData player = null;
            List<Region> way = null;
            // Ports lie by land that may be beyond four regions from the start's wind shelter, so
            // under a windstorm, and no canoe puts out from such land. Where the start's land is an
            // island ringed only by such sea (a few worlds in a hundred), no port is reachable on
            // foot; up to three worlds are made.
            for ( int worlds = 0; worlds < 3 && way == null; worlds++ )
            {
                if ( worlds > 0 )
                    BackToMainMenu();
                GameDriver.CreateWorld( "Ship" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
                player = Character.PlayerCharacterInstanceSubData;
                Assert.True( WalkUntil( KeyCode.D, () => player.IsOnWorldMap_DoNotSetDirectly, 1200 ) );
                Assert.True( GameDriver.RunUntil( () => Game.Instance.QueuedCrossChunkEffects.Count == 0 && Game.Instance.LoadingItems <= 0, 600 ) );
                way = FindWayOnFootToAPort( player.WorldMapLocationSim );
            }
            Assert.NotNull( way );
            foreach ( Region step in way )
                Assert.True( WalkOnWorldMapTo( player, step ) );
            Region port = way[ way.Count - 1 ];
            ZenmevelPoint sea = default( ZenmevelPoint );
            KeyCode seaward = new[] { KeyCode.W, KeyCode.A, KeyCode.S, KeyCode.D }.FirstOrDefault( Key =>
                GetIsOnlyForShips( sea = Beside( player.WorldMapLocationSim, Key ) ) );
            Assert.NotEqual( KeyCode.None, seaward );

            CloseHint();
            Interact();
            Assert.Equal( PlayerWorldMapStatus.InDeepSeaShip, player.WorldMapStatus );
            Assert.True( StepOnWorldMap( seaward ) );
            Assert.Equal( sea, player.WorldMapLocationSim );
            Assert.True( WalkOnWorldMapTo( player, port ) );
            Interact();
            Assert.Equal( PlayerWorldMapStatus.Normal, player.WorldMapStatus );
            Assert.False( StepOnWorldMap( seaward ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void ATunnelEntranceLeadsDownIntoTheUndergroundItLinksToWhoseOverflowPassageBetweenDungeonsLeadsBackUp()
    {
        GameDriver.Start();
        long errorsBefore = ErrorsWritten();
        try
        {
            GameDriver.CreateWorld( "Tunnel" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            EnterTheRegionEastOfTheStart();
            CrossInwardUntil( Node => Node.NodeType == DungeonNodeType.GroundLevelLinkToSubDungeon );
            Chunk outside = Character.CurrentChunk;
            GameEntity tunnel = PassageInPlaceOfTheArch( false, GameEntityType.TunnelEntranceDown );
            InteractUntilInAnotherChunk();
            DungeonMetadata underground = Character.CurrentChunk.Metadata.DungeonNode.Dungeon;
            Assert.True( underground.IsUnderground );
            Assert.Contains( underground.DungeonID, outside.Metadata.DungeonNode.SubDungeonIDs );
            Assert.Equal( tunnel.PrimaryKeyID, underground.ContainingGameEntityID );

            PassageInPlaceOfTheArch( true, GameEntityType.HoleOverflowInterUp );
            InteractUntilInAnotherChunk();
            Assert.Equal( outside.ChunkPrimaryKeyID, Character.CurrentChunk.ChunkPrimaryKeyID );
            Assert.Equal( tunnel.CurrentLocation.X, Character.CurrentLocation.X );
            Assert.Equal( errorsBefore, ErrorsWritten() );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void FromTheWayDownOfAGrasslandOrForestRegionTheCharacterLandsOnSolidGroundUnderTheWayUpOfItsUndergroundAndLeavesByIt()
    {
        GameDriver.Start();
        long errorsBefore = ErrorsWritten();
        try
        {
            // These regions take the general underground; one lies a few regions from the start in
            // most worlds.
            Chunk entered = null;
            for ( int worlds = 0; worlds < 5 && entered == null; worlds++ )
            {
                if ( worlds > 0 )
                    BackToMainMenu();
                GameDriver.CreateWorld( "Underground" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
                entered = EnterRegionsNearTheStartUntil( Region => Region.TypeData.Type == RegionType.Grasslands || Region.TypeData.Type == RegionType.GrasslandsWithTreeClumps
                    || Region.TypeData.Type == RegionType.TemperateForestDeciduous || Region.TypeData.Type == RegionType.TemperateForestEvergreen, () => Character.CurrentChunk );
            }
            Assert.NotNull( entered );
            CrossInwardUntil( Node => Node.NodeType == DungeonNodeType.GroundLevelLinkToSubDungeon );
            Chunk outside = Character.CurrentChunk;
            GameEntity down = outside.GameEntities.Single( Entity => Entity.TypeData.StaticObjectSubData != null
                && Entity.TypeData.StaticObjectSubData.UsesRegionUndergroundPopulationScripts && !Entity.TypeData.StaticObjectSubData.IsInteriorSideEntrance );
            down.SetCurrentLocation( Character.CurrentLocation, CollisionType.WithActor, true );
            GameDriver.RunFrames( 10 );
            InteractUntilInAnotherChunk();
            Chunk underground = Character.CurrentChunk;
            Assert.Equal( "GeneralUnderground", underground.Metadata.ChunkScriptType );
            GameEntity up = underground.GameEntities.Single( Entity => Entity.TypeData.StaticObjectSubData != null
                && Entity.TypeData.StaticObjectSubData.UsesRegionUndergroundPopulationScripts && Entity.TypeData.StaticObjectSubData.IsInteriorSideEntrance );

            DefeatTheHostilesOf( underground );
            GameDriver.RunFrames( 60 );
            Assert.True( Character.ActorInstanceSubData.IsStandingOnSolidGround );
            Assert.Equal( up.CurrentLocation.X, Character.CurrentLocation.X );
            Assert.True( Math.Abs( up.CurrentLocation.Y - Character.CurrentLocation.Y ) < Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS );
            InteractUntilInAnotherChunk();
            Assert.Equal( outside.ChunkPrimaryKeyID, Character.CurrentChunk.ChunkPrimaryKeyID );
            Assert.Equal( down.CurrentLocation.X, Character.CurrentLocation.X );
            Assert.Equal( errorsBefore, ErrorsWritten() );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    /// <summary>
    /// The chunk's passage to the dungeon above (Up) or below (an arch in most chunks) is taken
    /// away and one of the type is placed as the generator places one in a chunk that has none,
    /// then brought to the character.
    /// </summary>
    private static GameEntity PassageInPlaceOfTheArch( bool Up, GameEntityType Type )
    {
        Chunk chunk = Character.CurrentChunk;
        GameEntity arch = chunk.GameEntities.Single( Entity => Entity.TypeData.StaticObjectSubData != null
            && Entity.TypeData.StaticObjectSubData.UsesRegionUndergroundPopulationScripts && Entity.TypeData.StaticObjectSubData.IsInteriorSideEntrance == Up );
        arch.ProcessFirstStageOfRemoval( new RemovalData( arch, false, false ), true );
        GameEntity passage = chunk.ResultGenerationOnly_AddNewEntity( Type, chunk.GetRandomLocationForNewEntityOfType( Type, FindLocationType.NonBossORNPC,
            CollisionFlags.None, PlayerCollisionType.None, 400, false, SortMethod.Random, Override.None, Configuration.PermanentRandom ), 1f, Configuration.PermanentRandom );
        passage.SetCurrentLocation( Character.CurrentLocation, CollisionType.SkipCollision, true );
        GameDriver.RunFrames( 10 );
        return passage;
    }

    /// <summary>
    /// From a new world's first chunk into the region east of it, then confirm at the warp gate its
    /// first chunk has (brought to the character).
    /// </summary>
    private static GameEntity EnterTheWarpRoomOfTheNextRegion()
    {
        GameDriver.CreateWorld( "Warp" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
        EnterTheRegionEastOfTheStart();

        GameEntity gate = Character.CurrentChunk.GameEntities.Find( Entity => Entity.TypeData.StaticObjectSubData != null
            && Entity.TypeData.StaticObjectSubData.EntranceAbilityType == AbilityType.EnterLinkedChunkViaWarpGate );
        Assert.NotNull( gate );
        // The gate stands on a random spot of the chunk, often beyond a walk's reach.
        gate.SetCurrentLocation( Character.CurrentLocation, CollisionType.WithActor, true );
        GameDriver.RunFrames( 10 );
        InteractUntilTheChunkChanges();
        Assert.True( GameDriver.RunUntil( GameDriver.IsInChunk, 1200 ) );
        return gate;
    }

    /// <summary>
    /// The interact key, again after a hint popup took it, until the character leaves its chunk.
    /// </summary>
    private static void InteractUntilTheChunkChanges()
    {
        Chunk from = Character.CurrentChunk;
        for ( int tries = 0; tries < 3 && Character.CurrentChunk == from; tries++ )
        {
            CloseHint();
            Interact();
            GameDriver.RunUntil( () => Character.CurrentChunk != from, 300 );
        }
        Assert.NotEqual( from, Character.CurrentChunk );
    }

    private static ZenmevelPoint Beside( ZenmevelPoint Point, KeyCode Key )
    {
        return ZenmevelPoint.Create( Point.X + ( Key == KeyCode.D ? 1 : Key == KeyCode.A ? -1 : 0 ), Point.Y + ( Key == KeyCode.S ? 1 : Key == KeyCode.W ? -1 : 0 ) );
    }

    /// <summary>
    /// Open sea: no region but within the continents, or ocean too far out for a canoe.
    /// </summary>
    private static bool GetIsOnlyForShips( ZenmevelPoint Point )
    {
        Region region = World.Instance.FindRegionAtWorldMapLocation( Point );
        if ( region == null )
            return Continent.GetWorldSetOfContinentsOverallBoundingRectangle().ContainsPoint( Point );
        return region.TypeData.Type == RegionType.Ocean && !region.GetCanBeEnteredBy( Character );
    }

    /// <summary>
    /// The regions, one step apart, from the start to the nearest deep sea port the character can
    /// reach on foot (by canoe along coasts included) and that has a cell only for ships beside it
    /// (some have none); null when none is reachable.
    /// </summary>
    private static List<Region> FindWayOnFootToAPort( ZenmevelPoint Start )
    {
        Dictionary<ZenmevelPoint, ZenmevelPoint> cameFrom = new Dictionary<ZenmevelPoint, ZenmevelPoint> { { Start, Start } };
        Queue<ZenmevelPoint> open = new Queue<ZenmevelPoint>();
        open.Enqueue( Start );
        while ( open.Count > 0 )
        {
            ZenmevelPoint point = open.Dequeue();
            Region region = World.Instance.FindRegionAtWorldMapLocation( point );
            if ( region.TypeData.Type == RegionType.DeepSeaPort
                && new[] { KeyCode.W, KeyCode.A, KeyCode.S, KeyCode.D }.Any( Key => GetIsOnlyForShips( Beside( point, Key ) ) ) )
            {
                List<Region> way = new List<Region>();
                for ( ; point != Start; point = cameFrom[ point ] )
                    way.Insert( 0, World.Instance.FindRegionAtWorldMapLocation( point ) );
                return way;
            }
            foreach ( KeyCode key in new[] { KeyCode.W, KeyCode.A, KeyCode.S, KeyCode.D } )
            {
                ZenmevelPoint next = Beside( point, key );
                Region nextRegion = World.Instance.FindRegionAtWorldMapLocation( next );
                if ( nextRegion == null || !nextRegion.GetCanBeEnteredBy( Character ) || cameFrom.ContainsKey( next ) )
                    continue;
                cameFrom[ next ] = point;
                open.Enqueue( next );
            }
        }
        return null;
    }

    /// <summary>
    /// Holds the movement key until the character's place on the world map changes; false when it
    /// does not within a second.
    /// </summary>
    private static bool StepOnWorldMap( KeyCode Key )
    {
        GameEntityInstancePlayerCharacterSubData player = Character.PlayerCharacterInstanceSubData;
        CloseHint();
        ZenmevelPoint before = player.WorldMapLocationSim;
        Input.PressKey( Key );
        bool moved = GameDriver.RunUntil( () => player.WorldMapLocationSim != before, 60 );
        Input.ReleaseKey( Key );
        GameDriver.RunFrames( 10 );
        return moved;
    }
}
