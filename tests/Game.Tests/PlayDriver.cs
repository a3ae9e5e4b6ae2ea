using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// What the tests of play share, through GameDriver's input: the local character, hints, the
/// reference menu, walking in a chunk and on the world map, casting, and the way back to the main
/// menu.
/// </summary>
public static class PlayDriver
{
    public static GameEntity Character
    {
        get { return Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity; }
    }

    /// <summary>
    /// The length of UnhandledErrors.txt, 0 while there is none.
    /// </summary>
    public static long ErrorsWritten()
    {
        string errors = Path.Combine( GameDriver.AppDataFolder, "UnhandledErrors.txt" );
        return File.Exists( errors ) ? new FileInfo( errors ).Length : 0;
    }

    public static void CloseHint()
    {
        if ( Popup.Instance.ShouldBeDrawnNextGUIFrame )
            GameDriver.Click( Popup.Instance, "OK" );
    }

    /// <summary>
    /// From anywhere in a world: hint and open windows closed, the main menu's outer display shown.
    /// </summary>
    public static void BackToMainMenu()
    {
        CloseHint();
        if ( !MainMenu.Instance.ShouldBeDrawnNextGUIFrame )
            GameDriver.ReturnToMainMenu();
        GameDriver.ShowOuterMainMenu();
    }

    public static ZenmevelButton ButtonStartingWith( AbstractZenmevelWindow Window, string LanguageKey )
    {
        return ButtonStartingWithText( Window, Language.Current.GetValue( LanguageKey ) );
    }

    public static ZenmevelButton ButtonStartingWithText( AbstractZenmevelWindow Window, string Text )
    {
        ZenmevelButton button = null;
        GameDriver.RunUntil( () => ( button = GameDriver.Controls( Window ).OfType<ZenmevelButton>()
            .FirstOrDefault( b => b.IsVisible && b.GetText().StartsWith( Text ) && GameDriver.DrawnBounds( b ).width > 0 ) ) != null, 60 );
        Assert.True( button != null, "no button '" + Text + "' in " + Window.GetType() );
        return button;
    }

    /// <summary>
    /// The reference menu opened afresh with the V key, on the given section.
    /// </summary>
    public static void OpenReferenceSection( ReferenceMenu.ReferenceSection Section )
    {
        if ( ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame )
            GameDriver.PressKey( KeyCode.V );
        GameDriver.PressKey( KeyCode.V );
        Assert.True( ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame );
        GameDriver.Click( ButtonStartingWithText( ReferenceMenu.Instance, ReferenceMenu.ReferenceSectionData.Lookup[ (int)Section ].SectionTitle ) );
    }

    public static void Interact()
    {
        Input.PressKey( KeyCode.E );
        GameDriver.RunFrames( 4 );
        Input.ReleaseKey( KeyCode.E );
        GameDriver.RunFrames( 5 );
    }

    /// <summary>
    /// Holds the direction key (jumping, the jump key held, where the way is blocked; closing hint
    /// popups) until the condition holds.
    /// </summary>
    public static bool WalkUntil( KeyCode Direction, Func<bool> Condition, int MaxFrames )
    {
        Input.PressKey( Direction );
        try
        {
            int lastX = Character.CurrentLocation.X;
            for ( int frame = 0; frame < MaxFrames && !Condition(); frame++ )
            {
                CloseHint();
                GameDriver.RunFrames( 1 );
                if ( frame % 20 == 9 )
                    Input.ReleaseKey( KeyCode.Space );
                if ( frame % 20 == 19 )
                {
                    if ( Character.CurrentLocation.X == lastX )
                        Input.PressKey( KeyCode.Space );
                    lastX = Character.CurrentLocation.X;
                }
            }
        }
        finally
        {
            Input.ReleaseKey( Direction );
            Input.ReleaseKey( KeyCode.Space );
        }
        GameDriver.RunFrames( 2 );
        CloseHint();
        return Condition();
    }

    /// <summary>
    /// Points the mouse at the target's middle, as abilities used by key are aimed, and presses the key.
    /// Whatever breakable object stands on the way (as a shrub between the character and the target
    /// takes the shot) is taken away first.
    /// </summary>
    public static void CastAt( GameEntity Target, KeyCode Key )
    {
        CloseHint();
        ZenmevelPoint from = Character.CalculateCenterOfMass( 0 ), to = Target.CalculateCenterOfMass( 0 );
        TakeAwayBreakablesIn( ZenmevelRectangle.Create( Math.Min( from.X, to.X ), Math.Min( from.Y, to.Y ) - 16, Math.Abs( to.X - from.X ) + 1, Math.Abs( to.Y - from.Y ) + 32 ), CollisionType.WithActor, Target );
        AimAt( Target.CalculateCenterOfMass( 0 ) );
        Input.PressKey( Key );
        GameDriver.RunFrames( 4 );
        Input.ReleaseKey( Key );
    }

    /// <summary>
    /// Takes away the breakable objects but the one given (the trees that the region scripts plant at
    /// random) whose collision rectangle of the type meets the zone.
    /// </summary>
    public static void TakeAwayBreakablesIn( ZenmevelRectangle Zone, CollisionType Type, GameEntity Except )
    {
        foreach ( GameEntity inTheWay in Character.CurrentChunk.GameEntities.Where( Entity => Entity != Except && Entity.TypeData.StaticObjectSubData != null && Entity.TypeData.CanBeDestroyed
            && Entity.TypeData.HasCollisionRectangle && Entity.GetCollisionRectangle( Type, CollisionFlavor.Regular ).IntersectsWith( Zone ) ).ToArray() )
            inTheWay.ProcessFirstStageOfRemoval( new RemovalData( inTheWay, false, false ), true );
    }

    /// <summary>
    /// The seeding spot on the floor of the tile the given number of tiles right (negative: left)
    /// of the character.
    /// </summary>
    public static ZenmevelPoint SeedSpotBesideCharacter( int Tiles )
    {
        int size = Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;
        return Character.CurrentChunk.Tiles[ ( Character.CurrentLocation.Y - 1 ) / size ][ Character.CurrentLocation.X / size + Tiles ].CalculateEntityLowerCentralSeedSpot( 1 );
    }

    /// <summary>
    /// Steps on the world map with the movement keys towards the region, along the other axis when
    /// one is blocked; false when neither gets any nearer.
    /// </summary>
    public static bool WalkOnWorldMapTo( GameEntityInstancePlayerCharacterSubData Player, Region Target )
    {
        for ( int steps = 0; steps < 30; steps++ )
        {
            int dx = Target.WorldMapCoordinateX - Player.WorldMapLocationSim.X;
            int dy = Target.WorldMapCoordinateY - Player.WorldMapLocationSim.Y;
            if ( dx == 0 && dy == 0 )
                return true;
            if ( !TryWorldMapStep( Player, dx > 0 ? KeyCode.D : dx < 0 ? KeyCode.A : KeyCode.None )
                && !TryWorldMapStep( Player, dy > 0 ? KeyCode.S : dy < 0 ? KeyCode.W : KeyCode.None ) )
                return false;
        }
        return false;
    }

    private static bool TryWorldMapStep( GameEntityInstancePlayerCharacterSubData Player, KeyCode Key )
    {
        if ( Key == KeyCode.None )
            return false;
        if ( Popup.Instance.ShouldBeDrawnNextGUIFrame )
        {
            GameDriver.Click( Popup.Instance, "OK" );
            GameDriver.RunFrames( 30 );
        }
        ZenmevelPoint before = Player.WorldMapLocationSim;
        Input.PressKey( Key );
        bool moved = GameDriver.RunUntil( () => Player.WorldMapLocationSim.X != before.X || Player.WorldMapLocationSim.Y != before.Y, 60 );
        Input.ReleaseKey( Key );
        GameDriver.RunFrames( 10 );
        return moved;
    }

    /// <summary>
    /// Clicks the zone of the region map's dungeon or the interior map's node once it is drawn; on a
    /// node, after the second of wall-clock time that the interior map keeps between two warp attempts.
    /// </summary>
    public static void ClickZone( List<ZenmevelRawGUIActiveScreenZone> Zones, int RelatedEntityID )
    {
        ZenmevelRawGUIActiveScreenZone zone = null;
        Assert.True( GameDriver.RunUntil( () => ( zone = Zones.FirstOrDefault( Zone => Zone.RelatedEntityID == RelatedEntityID ) ) != null, 60 ) );
        if ( Zones == DungeonMap.Instance.NodeActiveScreenZones )
            GameDriver.WaitOut( (DateTime)typeof( DungeonMap ).GetField( "LastWarpAttemptTime", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( DungeonMap.Instance ), 1000 );
        GameDriver.ClickAt( zone.ScreenRectangle.X + zone.ScreenRectangle.Width / 2f, zone.ScreenRectangle.Y + zone.ScreenRectangle.Height / 2f );
    }

    /// <summary>
    /// V, Continent Status, Continent Events, then a click on the event's icon, which shows it in a popup.
    /// </summary>
    public static void ShowContinentEvent( int Index )
    {
        CloseHint();
        OpenReferenceSection( ReferenceMenu.ReferenceSection.ContinentStatus );
        GameDriver.Click( ButtonStartingWith( ReferenceMenu.Instance, "Ref_ContinentEvents_Name" ) );
        Assert.True( ViewContinentEventsWindow.Instance.ShouldBeDrawnNextGUIFrame );
        GameDriver.Click( GameDriver.Controls( ViewContinentEventsWindow.Instance ).OfType<ZenmevelButton>()
            .Where( b => b.IsVisible && b.MiddleImage != null ).Distinct().ElementAt( Index ) );
        Assert.True( Popup.Instance.ShouldBeDrawnNextGUIFrame );
    }

    /// <summary>
    /// Walks to the first chunk's coffer until the Fire Touch gem it holds is in the inventory,
    /// where it goes on key 1.
    /// </summary>
    public static void TakeFireTouchFromTheCoffer()
    {
        TakeFromTheCoffer( () => Character.Inventory != null && Character.Inventory.GetCountOfItemWithTypeAndAbilityType( InventoryItemType.SpellGem, AbilityType.FireTouch ) > 0 );
    }

    /// <summary>
    /// Walks to the chunk's coffer until the condition (what it holds is taken) holds.
    /// </summary>
    public static void TakeFromTheCoffer( Func<bool> Taken )
    {
        GameEntity coffer = Character.CurrentChunk.GameEntities.Find( Entity => Entity.TypeData.Type == GameEntityType.UnlimitedItemCoffer );
        Assert.NotNull( coffer );
        Assert.True( WalkUntil( DirectionTowards( coffer ), Taken, 2400 ) );
    }

    /// <summary>
    /// Frames until the condition holds, the character casting the ability on key 1 every 50
    /// frames: the world clock stops after 30 seconds in which a player used no ability.
    /// </summary>
    public static bool RunWhileCasting( Func<bool> Condition, int MaxFrames )
    {
        for ( int frame = 0; frame < MaxFrames && !Condition(); frame += 50 )
        {
            CloseHint();
            GameDriver.PressKey( KeyCode.Alpha1 );
            GameDriver.RunUntil( Condition, 47 );
        }
        return Condition();
    }

    /// <summary>
    /// The drawn crafting button (a spell in the crafting menus) whose main text starts with the text.
    /// </summary>
    public static ZenmevelCraftingButton CraftingButtonStartingWith( AbstractZenmevelWindow Window, string Text )
    {
        ZenmevelCraftingButton button = null;
        GameDriver.RunUntil( () => ( button = GameDriver.Controls( Window ).OfType<ZenmevelCraftingButton>()
            .FirstOrDefault( b => b.IsVisible && b.MainText.StartsWith( Text ) && GameDriver.DrawnBounds( b ).width > 0 ) ) != null, 60 );
        Assert.True( button != null, "no spell '" + Text + "' in " + Window.GetType() );
        return button;
    }

    /// <summary>
    /// Walks inward (away from the world map) chunk after chunk until the character stands in a
    /// chunk of the given node type.
    /// </summary>
    public static void WalkInwardTo( DungeonNodeType NodeType )
    {
        KeyCode inward = Character.CurrentChunk.Metadata.IsWorldMapOnLeft ? KeyCode.RightArrow : KeyCode.LeftArrow;
        for ( int i = 0; i < 10 && Character.CurrentChunk.Metadata.DungeonNode.NodeType != NodeType; i++ )
        {
            Chunk chunk = Character.CurrentChunk;
            Assert.True( WalkUntil( inward, () => Character.CurrentChunk != chunk && GameDriver.IsInChunk(), 3000 ) );
            GameDriver.RunFrames( 30 );
            CloseHint();
        }
        Assert.Equal( NodeType, Character.CurrentChunk.Metadata.DungeonNode.NodeType );
    }

    /// <summary>
    /// Chunk after chunk inward until the character stands in a chunk whose node is reached: brought
    /// each time to the chunk's inward crossing (past the random ground and monsters between), from
    /// where it walks over the edge. The chunk's hostiles fall first: a flyer hovering at the
    /// crossing held the character off it (set back where it came in) and hurt it on the long walk.
    /// </summary>
    public static void CrossInwardUntil( Func<DungeonNode, bool> Reached )
    {
        for ( int i = 0; i < 30 && !Reached( Character.CurrentChunk.Metadata.DungeonNode ); i++ )
        {
            Chunk chunk = Character.CurrentChunk;
            DefeatTheHostilesOf( chunk );
            GameDriver.RunFrames( 10 );
            Character.SetCurrentLocation( chunk.FindTileWithBehaviorType( TileBehaviorType.OutdoorCrossChunkInward, 2 ).CalculateBottomCenterPoint(), CollisionType.WithActor, true );
            Assert.True( WalkUntil( chunk.Metadata.IsWorldMapOnLeft ? KeyCode.RightArrow : KeyCode.LeftArrow, () => Character.CurrentChunk != chunk && GameDriver.IsInChunk(), 600 ) );
            GameDriver.RunFrames( 30 );
            CloseHint();
        }
        Assert.True( Reached( Character.CurrentChunk.Metadata.DungeonNode ) );
    }

    /// <summary>
    /// A monster-team actor present in its chunk.
    /// </summary>
    public static bool IsHostile( GameEntity Entity )
    {
        return Entity.TypeData.Category == GameEntityCategory.Actor && Entity.TypeData.CollisionProfile.AttackStance == AttackStance.IAmOnTheMonsterTeam
            && !Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking );
    }

    /// <summary>
    /// The hostiles of the chunk fall as if killed: fighting them all takes longer than a test may.
    /// </summary>
    public static void DefeatTheHostilesOf( Chunk Chunk )
    {
        foreach ( GameEntity hostile in Chunk.GameEntities.Where( IsHostile ).ToArray() )
            hostile.FromChunkOwner_AddToStamina( -hostile.CurrentStamina );
    }

    /// <summary>
    /// The door of the character's chunk that leads inward to the node.
    /// </summary>
    public static GameEntity DoorTo( DungeonNode Node )
    {
        return Character.CurrentChunk.GameEntities.Single( Entity => Entity.TypeData.StaticObjectSubData != null && Entity.TypeData.StaticObjectSubData.DoorType == DoorType.IntraDungeon
            && !Entity.TypeData.StaticObjectSubData.IsInteriorSideEntrance && Entity.GetLinkedDungeonNodeBehindDoorNonSim( 0, false ) == Node );
    }

    /// <summary>
    /// The door of the character's chunk that leads back out (intra-dungeon: to the parent node;
    /// inter-dungeon: out of the building).
    /// </summary>
    public static GameEntity DoorOut( DoorType Type )
    {
        return Character.CurrentChunk.GameEntities.Single( Entity => Entity.TypeData.StaticObjectSubData != null && Entity.TypeData.StaticObjectSubData.DoorType == Type
            && Entity.TypeData.StaticObjectSubData.IsInteriorSideEntrance );
    }

    /// <summary>
    /// Walks onto the door or passage and goes through it with the interaction key, until the
    /// character stands in the chunk behind it.
    /// </summary>
    public static void GoThrough( GameEntity Passage )
    {
        Assert.True( WalkUntil( DirectionTowards( Passage ), () => Math.Abs( Character.CurrentLocation.X - Passage.CurrentLocation.X ) < 16, 1200 ) );
        InteractUntilInAnotherChunk();
        GameDriver.RunFrames( 30 );
        CloseHint();
    }

    /// <summary>
    /// Presses the interact key (again after a hint popup took it) until the character has come
    /// to stand in another chunk (from the world map: in a chunk).
    /// </summary>
    public static void InteractUntilInAnotherChunk()
    {
        Chunk from = Character.CurrentChunk;
        for ( int tries = 0; tries < 3 && Character.CurrentChunk == from; tries++ )
        {
            CloseHint();
            Interact();
            GameDriver.RunUntil( () => Character.CurrentChunk != from, 300 );
        }
        Assert.True( GameDriver.RunUntil( () => GameDriver.IsInChunk() && Character.CurrentChunk != from, 1200 ) );
    }

    /// <summary>
    /// From a new world's first chunk: off its edge onto the world map, one region east, and
    /// confirm to enter it.
    /// </summary>
    public static void EnterTheRegionEastOfTheStart()
    {
        GameEntityInstancePlayerCharacterSubData player = Character.PlayerCharacterInstanceSubData;
        Assert.True( WalkUntil( KeyCode.D, () => player.IsOnWorldMap_DoNotSetDirectly, 1200 ) );
        Assert.True( GameDriver.RunUntil( () => Game.Instance.QueuedCrossChunkEffects.Count == 0 && Game.Instance.LoadingItems <= 0, 600 ) );
        Assert.True( WalkOnWorldMapTo( player, World.Instance.FindRegionAtWorldMapLocation( ZenmevelPoint.Create( player.WorldMapLocationSim.X + 1, player.WorldMapLocationSim.Y ) ) ) );
        CloseHint();
        Interact();
        Assert.True( GameDriver.RunUntil( () => GameDriver.IsInChunk() && !player.IsOnWorldMap_DoNotSetDirectly, 1200 ) );
    }

    /// <summary>
    /// From the start's chunk: off its edge onto the world map, then into the regions the
    /// condition wants, nearest first (on foot), until Found gives something in the chunk entered
    /// (else back out onto the world map); null when three such regions gave nothing or none is
    /// near.
    /// </summary>
    public static T EnterRegionsNearTheStartUntil<T>( Func<Region, bool> Wanted, Func<T> Found ) where T : class
    {
        GameEntityInstancePlayerCharacterSubData player = Character.PlayerCharacterInstanceSubData;
        Assert.True( WalkUntil( Character.CurrentChunk.Metadata.IsWorldMapOnLeft ? KeyCode.LeftArrow : KeyCode.RightArrow, () => player.IsOnWorldMap_DoNotSetDirectly, 2400 ) );
        Assert.True( GameDriver.RunUntil( () => Game.Instance.QueuedCrossChunkEffects.Count == 0 && Game.Instance.LoadingItems <= 0, 600 ) );
        List<Region> tried = new List<Region>();
        for ( int regions = 0; regions < 3; regions++ )
        {
            List<Region> way = FindWayOnFootTo( player.WorldMapLocationSim, Region => Wanted( Region ) && !tried.Contains( Region ), 6 );
            if ( way == null )
                return null;
            foreach ( Region step in way )
                Assert.True( WalkOnWorldMapTo( player, step ) );
            tried.Add( way[ way.Count - 1 ] );
            CloseHint();
            Interact();
            Assert.True( GameDriver.RunUntil( () => GameDriver.IsInChunk() && !player.IsOnWorldMap_DoNotSetDirectly, 1200 ) );
            CloseHint();
            T found = Found();
            if ( found != null )
                return found;
            Assert.True( WalkUntil( Character.CurrentChunk.Metadata.IsWorldMapOnLeft ? KeyCode.LeftArrow : KeyCode.RightArrow, () => player.IsOnWorldMap_DoNotSetDirectly, 2400 ) );
            Assert.True( GameDriver.RunUntil( () => Game.Instance.QueuedCrossChunkEffects.Count == 0 && Game.Instance.LoadingItems <= 0, 600 ) );
        }
        return null;
    }

    /// <summary>
    /// The regions, one step apart, from the start to the nearest wanted region the character can
    /// walk to, at most the given number of steps away; null when there is none.
    /// </summary>
    private static List<Region> FindWayOnFootTo( ZenmevelPoint Start, Func<Region, bool> Wanted, int MaxSteps )
    {
        Dictionary<ZenmevelPoint, ZenmevelPoint> cameFrom = new Dictionary<ZenmevelPoint, ZenmevelPoint> { { Start, Start } };
        Dictionary<ZenmevelPoint, int> steps = new Dictionary<ZenmevelPoint, int> { { Start, 0 } };
        Queue<ZenmevelPoint> open = new Queue<ZenmevelPoint>();
        open.Enqueue( Start );
        while ( open.Count > 0 )
        {
            ZenmevelPoint point = open.Dequeue();
            if ( point != Start && Wanted( World.Instance.FindRegionAtWorldMapLocation( point ) ) )
            {
                List<Region> way = new List<Region>();
                for ( ; point != Start; point = cameFrom[ point ] )
                    way.Insert( 0, World.Instance.FindRegionAtWorldMapLocation( point ) );
                return way;
            }
            if ( steps[ point ] >= MaxSteps )
                continue;
            foreach ( ZenmevelPoint next in new[] { ZenmevelPoint.Create( point.X + 1, point.Y ), ZenmevelPoint.Create( point.X - 1, point.Y ),
                ZenmevelPoint.Create( point.X, point.Y + 1 ), ZenmevelPoint.Create( point.X, point.Y - 1 ) } )
            {
                Region nextRegion = World.Instance.FindRegionAtWorldMapLocation( next );
                if ( nextRegion == null || !nextRegion.GetCanBeEnteredBy( Character ) || cameFrom.ContainsKey( next ) )
                    continue;
                cameFrom[ next ] = point;
                steps[ next ] = steps[ point ] + 1;
                open.Enqueue( next );
            }
        }
        return null;
    }

    /// <summary>
    /// Through the mission gate of the character's chunk (brought to the character, as its spot is
    /// random) to the staging area of the mission.
    /// </summary>
    public static Chunk EnterStagingAreaByTheGate( Mission Mission )
    {
        Character.CurrentChunk.GameEntities.Find( Entity => Entity.TypeData.StaticObjectSubData != null && Entity.TypeData.StaticObjectSubData.IsDoorToMissionArea )
            .SetCurrentLocation( Character.CurrentLocation, CollisionType.WithActor, true );
        GameDriver.RunFrames( 10 );
        InteractUntilInAnotherChunk();
        Chunk staging = Character.CurrentChunk;
        Assert.True( staging.Metadata.DungeonNode.GetIsMissionStagingAreaNode() );
        Assert.Equal( Mission.MissionID, staging.Metadata.DungeonNode.Dungeon.ParentMissionID );
        return staging;
    }

    /// <summary>
    /// From a mission's staging area by its door (not the mission exit) into the mission's room.
    /// </summary>
    public static void GoThroughTheDoorInward()
    {
        GoThrough( Character.CurrentChunk.GameEntities.Find( Entity => Entity.TypeData.StaticObjectSubData != null && Entity.TypeData.StaticObjectSubData.EntranceDefinitions != null
            && !Entity.TypeData.StaticObjectSubData.IsMissionExit ) );
    }

    /// <summary>
    /// The character is brought to the prisoner (held far from the way in) and presses E there,
    /// again after a hint took it, until the rescue begins.
    /// </summary>
    public static void BeginTheRescueOf( GameEntity Prisoner )
    {
        for ( int tries = 0; tries < 3 && !Prisoner.GetHasCondition( OngoingConditionType.IsNPCBeingRescued ); tries++ )
        {
            CloseHint();
            Character.SetCurrentLocation( Prisoner.CurrentLocation, CollisionType.WithActor, true );
            Interact();
            GameDriver.RunUntil( () => Prisoner.GetHasCondition( OngoingConditionType.IsNPCBeingRescued ), 60 );
        }
        Assert.True( Prisoner.GetHasCondition( OngoingConditionType.IsNPCBeingRescued ) );
    }

    /// <summary>
    /// The arrow key that walks the character towards the entity.
    /// </summary>
    public static KeyCode DirectionTowards( GameEntity Entity )
    {
        return Entity.CurrentLocation.X < Character.CurrentLocation.X ? KeyCode.LeftArrow : KeyCode.RightArrow;
    }

    /// <summary>
    /// Walks towards the entity until it is the one the interaction key reaches.
    /// </summary>
    public static bool WalkOnto( GameEntity Entity, int MaxFrames )
    {
        return WalkUntil( DirectionTowards( Entity ), () => Character.GetCollidingEntityWithInteractionPossibility( PlayerInteractionInterfaceType.None ) == Entity, MaxFrames );
    }

    /// <summary>
    /// A new entity of the type, seeded on the floor of the tile the given number of tiles right
    /// (negative: left) of the character.
    /// </summary>
    public static GameEntity AddEntityBesideCharacter( GameEntityType Type, int Tiles )
    {
        return Character.CurrentChunk.ResultGenerationOnly_AddNewEntity( Type, SeedSpotBesideCharacter( Tiles ), 1f, Configuration.PermanentRandom );
    }

    /// <summary>
    /// A new entity of the type 200 pixels before the character, on the side it faces.
    /// </summary>
    public static GameEntity AddEntityBeforeCharacter( GameEntityType Type )
    {
        ZenmevelPoint spot = Character.CurrentLocation;
        spot.X += Character.ActorInstanceSubData.Facing == ActorFacingDirection.West ? -200 : 200;
        return Character.CurrentChunk.ResultGenerationOnly_AddNewEntity( Type, spot, 1f, Configuration.PermanentRandom );
    }

    /// <summary>
    /// A spell gem workbench set on the character's floor, at the nearest tile to its left where it
    /// stands level with the character (each one pushed off its spot is taken away, so that it
    /// blocks none of the later tries), and walked onto. The breakable objects on each spot tried
    /// are taken away first: the region scripts' trees could leave no spot within reach (two starts
    /// in a thousand), and the walk went to a given-up bench at 0,0 into the next chunk.
    /// </summary>
    public static GameEntity WalkOntoAWorkbenchPlacedBesideTheCharacter()
    {
        GameEntity bench = null;
        for ( int k = 1; k < 50 && ( bench == null || bench.CurrentLocation.Y != SeedSpotBesideCharacter( -k ).Y ); k++ )
        {
            if ( bench != null )
                bench.ProcessFirstStageOfRemoval( new RemovalData( bench, false, false ), true );
            ZenmevelPoint spot = SeedSpotBesideCharacter( -k );
            TakeAwayBreakablesIn( GameEntityTypeData.Lookup[ (int)GameEntityType.WorkbenchSpellgem ].GetCollisionRectangle( spot.X, spot.Y, 1f, 1f, CollisionType.WithWorldNoOverlap, CollisionFlavor.Regular ),
                CollisionType.WithWorldNoOverlap, null );
            bench = AddEntityBesideCharacter( GameEntityType.WorkbenchSpellgem, -k );
        }
        Assert.True( WalkOnto( bench, 600 ) );
        return bench;
    }

    /// <summary>
    /// A pickup holding the items, placed two tiles left of the character, walked over until all
    /// are in the inventory.
    /// </summary>
    public static void PickUp( params InventoryItem[] Items )
    {
        PickUp( () => Items.All( Item => Character.Inventory != null && Character.Inventory.GetAmountOfItem( Item ) > 0 ), Items );
    }

    /// <summary>
    /// A pickup holding the items, placed two tiles left of the character, walked over until the
    /// condition (the items are where they go) holds.
    /// </summary>
    public static void PickUp( Func<bool> PickedUp, params InventoryItem[] Items )
    {
        GameEntity pickup = AddEntityBesideCharacter( GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist, -2 );
        foreach ( InventoryItem item in Items )
            pickup.AddItemToInventory( item );
        Assert.True( WalkUntil( KeyCode.LeftArrow, PickedUp, 600 ) );
    }

    public static InventorySlot[] ActiveAbilityBarRow()
    {
        return Character.Inventory.OnHandUsablesSlotRows[ Game.Instance.LocalPlayerAccount.GetCurrentlyActiveUsablesInventoryRowIndex( Character.Inventory ) ];
    }

    /// <summary>
    /// The number key of the ability bar's slot that holds the item.
    /// </summary>
    public static KeyCode BarKeyOf( InventoryItemType Type, AbilityType Ability )
    {
        int column = Array.FindIndex( ActiveAbilityBarRow(), Slot => Slot.Item != null && Slot.Item.TypeData.Type == Type && Slot.Item.CanBeUsedToPerformAbility == Ability );
        Assert.InRange( column, 0, 9 );
        return column == 9 ? KeyCode.Alpha0 : KeyCode.Alpha1 + column;
    }

    /// <summary>
    /// Presses the number key of the ability bar's slot that holds the item.
    /// </summary>
    public static void PressBarKeyOf( InventoryItemType Type, AbilityType Ability )
    {
        GameDriver.PressKey( BarKeyOf( Type, Ability ) );
    }

    /// <summary>
    /// Points the mouse at the point of the chunk, as items and abilities used by key are aimed.
    /// </summary>
    public static void AimAt( ZenmevelPoint Point )
    {
        ZenmevelPoint onScreen = Game.Instance.PointToCursor( Point );
        Input.SetMousePosition( onScreen.X, Screen.height - onScreen.Y );
    }

    public static void PointMouseAt( ZenmevelRectangle Zone )
    {
        Input.SetMousePosition( Zone.X + Zone.Width / 2, Screen.height - ( Zone.Y + Zone.Height / 2 ) );
        GameDriver.RunFrames( 1 );
    }

    /// <summary>
    /// X opens the enchant inventory; a right click on its first slot equips the enchant there.
    /// </summary>
    public static void EquipEnchantFromTheEnchantInventory()
    {
        GameDriver.PressKey( KeyCode.X );
        GameDriver.RunFrames( 5 );
        PointMouseAt( ChunkNonGUIHUD.InventorySlotActiveScreenZones[ 1 ][ 0 ].ScreenRectangle );
        Input.PressMouseButton( 1 );
        GameDriver.RunFrames( 1 );
        Input.ReleaseMouseButton( 1 );
    }
}
