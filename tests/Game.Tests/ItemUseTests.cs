/*
 * Each test starts the game through GameDriver, creates a new single-player world, closes the
 * starting hint and drives items through keys, mouse drags and walking. The items covered are a
 * deployable platform, an enchant unequipped by dragging, an experience container, an attractive
 * drop, the snowsuit toggle, the two world-map exits, the two time-of-day spells and a switch.
 * Entities a fresh world lacks near the start are placed beside the character through
 * AddEntityBesideCharacter. Most waits are polled with GameDriver.RunUntil rather than fixed frame
 * counts. The finally block always returns to the main menu, so the next test begins from the same
 * place whatever failed.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

/// <summary>
/// xUnit runs the test classes of one named collection one after another and never in parallel,
/// which these tests rely on because they all act on the same static Game, World and Character
/// state.
/// </summary>
[Collection( "Game" )]
public class ItemUseTests
{
    [Fact]
    public void AWoodPlatformFromTheSecondChunksCofferIsPutDownWithItsKeyAndStandsWhereItWasAimed()
    {
        GameDriver.Start();
        try
        {
            // The "N" format gives 32 hex digits with no hyphens, and the first 8 are kept, so
            // each run gets a new name such as "Deploy3f9a01bc" and never reopens an earlier world
            // of that name.
            GameDriver.CreateWorld( "Deploy" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            // The platform is taken from the coffer of the GroundLevelTutorial2 node, so the
            // character is walked inward to that chunk first.
            WalkInwardTo( DungeonNodeType.GroundLevelTutorial2 );
            // Counts the deployable items that carry no ability, and gives 0 while the character
            // has no inventory object at all, so the lambda is safe to call before anything has
            // been picked up.
            Func<int> platforms = () => Character.Inventory == null ? 0 : Character.Inventory.GetCountOfItemWithTypeAndAbilityType( InventoryItemType.DeployableItem, AbilityType.None );
            TakeFromTheCoffer( () => platforms() > 0 );
            // The count is read after the coffer has been emptied, so the assertion after placing
            // can require exactly one fewer.
            int carried = platforms();

            ZenmevelPoint aim = Character.CalculateCenterOfMass( 0 );
            // The aim point is 300 units in front of the character's centre of mass, on the side
            // it faces, and 200 less in Y. For example, a centre of (1000, 500) facing east gives
            // (1300, 300).
            aim.X += Character.ActorInstanceSubData.Facing == ActorFacingDirection.West ? -300 : 300;
            aim.Y -= 200;
            AimAt( aim );
            GameDriver.PressKey( KeyCode.Y );
            GameEntity platform = null;
            // The platform is caught through the assignment inside the predicate, so the later
            // assertions hold the very entity that appeared rather than searching again.
            Assert.True( GameDriver.RunUntil( () => ( platform = Character.CurrentChunk.GameEntities.Find( Entity => Entity.TypeData.Type == GameEntityType.WoodPlatform ) ) != null, 60 ) );
            Assert.Equal( carried - 1, platforms() );
            // Waiting another 120 frames before the remaining checks makes sure the platform still
            // belongs to the chunk and has not moved more than 20 units from the aim on either
            // axis after it settled.
            GameDriver.RunFrames( 120 );
            Assert.Contains( platform, Character.CurrentChunk.GameEntities );
            Assert.InRange( platform.CurrentLocation.X, aim.X - 20, aim.X + 20 );
            Assert.InRange( platform.CurrentLocation.Y, aim.Y - 20, aim.Y + 20 );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void AnEquippedEnchantDraggedOutOfItsSlotIsDroppedInABagAndNoLongerCounts()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Unequip" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            InventoryItem enchant = InventoryItem.CreateEnchant( InventoryItemType.OutgoingDamageIncreasingEnchant );
            PickUp( enchant );
            EquipEnchantFromTheEnchantInventory();
            EquipmentSlot rightArm = null;
            // EquipmentSlots is read with ?. because it can be null until equipment is set up. The
            // wait ends only once the right-arm slot holds an item and the outgoing damage
            // modifier total has reached 10.
            Assert.True( GameDriver.RunUntil( () => ( rightArm = Character.CharacterInstanceSubData.EquipmentSlots?[ (int)EquipmentSlotType.RightArm ] ) != null && rightArm.EquippedItem != null
                && Character.CharacterInstanceSubData.TotalOutgoingDamageModifierPercentFromOngoingConditions == 10, 60 ) );

            // Dragged from its equipment slot (column: slot type less one) and let go outside every slot.
            PointMouseAt( ChunkNonGUIHUD.EquipmentSlotActiveScreenZones[ (int)EquipmentSlotType.RightArm - 1 ].ScreenRectangle );
            // Press, move and release each get frames of their own, so the GUI sees a press on the
            // slot, a drag to the screen centre, and then a release there, instead of one combined
            // input.
            Input.PressMouseButton( 0 );
            GameDriver.RunFrames( 2 );
            Input.SetMousePosition( Screen.width / 2, Screen.height / 2 );
            GameDriver.RunFrames( 2 );
            Input.ReleaseMouseButton( 0 );
            GameEntity bag = null;
            // The dropped bag is recognised by its type being one of the player item bag types,
            // and not by one fixed type.
            Assert.True( GameDriver.RunUntil( () => ( bag = Character.CurrentChunk.GameEntities.Find( Entity => InventoryItemTypeData.PlayerItemBags.Contains( Entity.TypeData.Type ) ) ) != null, 60 ) );
            Assert.Equal( 1, bag.Inventory.GetAmountOfItem( enchant ) );
            Assert.Null( rightArm.EquippedItem );
            Assert.Equal( 0, Character.GetCountOfEnchantType( InventoryItemType.OutgoingDamageIncreasingEnchant ) );
            // The modifier total is polled, as it was when equipping, rather than read once after
            // the drop.
            Assert.True( GameDriver.RunUntil( () => Character.CharacterInstanceSubData.TotalOutgoingDamageModifierPercentFromOngoingConditions == 0, 60 ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void AnExperienceContainerWalkedOverAddsToTheEnchantPoints()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Points" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            // Experience containers stand in interiors and stashes, far from the start.
            GameEntity container = AddEntityBesideCharacter( GameEntityType.ExperiencePointsContainer, -2 );
            // A new world begins with no progress toward the next enchant, so any rise after
            // walking comes from the container.
            Assert.Equal( 0f, Game.Instance.LocalPlayerAccount.GetPercentProgressTowardsNextEnchant() );
            Assert.True( WalkUntil( KeyCode.LeftArrow, () => Game.Instance.LocalPlayerAccount.GetPercentProgressTowardsNextEnchant() > 0f, 600 ) );
            // Net enchant points (collected less spent) must be exactly 7 after this single
            // container.
            Assert.Equal( 7, World.Instance.TotalCollectedEnchantPoints - Game.Instance.LocalPlayerAccount.SpentEnchantPoints );
            // The container is only flagged for removal, and the flag is set once its points have
            // been taken.
            Assert.True( container.DoNotSetDirectly_ToBeRemovedNow );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void TheItemsOfAnAttractiveDropAreTakenByTheCharacterReachingIt()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Absorb" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            // Nothing in the code leaves an attractive drop yet (a dead player's character drops nothing), so one is placed.
            GameEntity drop = AddEntityBesideCharacter( GameEntityType.ItemAttractiveDroppedOnDeath, -4 );
            // The drop holds a single Fire Touch spell gem, so the walk below ends when the
            // character holds exactly one.
            drop.AddItemToInventory( InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.FireTouch ) );
            Assert.True( WalkUntil( KeyCode.LeftArrow, () => Character.Inventory != null && Character.Inventory.GetCountOfItemWithTypeAndAbilityType( InventoryItemType.SpellGem, AbilityType.FireTouch ) == 1, 600 ) );
            // The drop is flagged for removal once its only item has been taken.
            Assert.True( drop.DoNotSetDirectly_ToBeRemovedNow );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void AnItemOfADropThatTheFullCharacterCannotHoldStaysInTheDropWhileTheOthersAreTaken()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Full" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            // Every on-hand slot holds a crest: more crests stack there, a spell gem has no room.
            if ( Character.Inventory == null )
                Character.Inventory = Inventory.Create();
            Inventory inventory = Character.Inventory;
            // Rows are added until the on-hand list holds its maximum, so no free row can appear
            // later to take the gem.
            while ( inventory.OnHandUsablesSlotRows.Count < Inventory.MAXIMUM_ROWS_IN_ONHAND_ROWLIST )
                inventory.AddRowTo( inventory.OnHandUsablesSlotRows, -1 );
            // Only empty slots are filled, with one crest each, so every on-hand slot then holds a
            // crest.
            foreach ( InventorySlot slot in inventory.OnHandUsablesSlotRows.SelectMany( Row => Row ).Where( Slot => Slot.Item == null ) )
                slot.Store( InventoryItem.Create( InventoryItemType.Crest ) );
            // This crest is never stored; it only serves as the item to count with
            // GetAmountOfItem.
            InventoryItem crest = InventoryItem.Create( InventoryItemType.Crest );
            int crests = inventory.GetAmountOfItem( crest );
            // An offset of 0 places the drop on the character itself, so it is absorbed without
            // walking.
            GameEntity drop = AddEntityBesideCharacter( GameEntityType.ItemAttractiveDroppedOnDeath, 0 );
            drop.AddItemToInventory( InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.Fireball ) );
            drop.AddItemToInventory( InventoryItem.Create( InventoryItemType.Crest ) );
            drop.AddItemToInventory( InventoryItem.Create( InventoryItemType.Crest ) );
            // The two crests from the drop must stack onto the crests already carried, giving
            // exactly crests + 2.
            Assert.True( GameDriver.RunUntil( () => inventory.GetAmountOfItem( crest ) == crests + 2, 60 ) );
            // The Fireball gem finds no slot and must still be in the drop's own inventory.
            Assert.Equal( 1, drop.Inventory.GetCountOfItemWithTypeAndAbilityType( InventoryItemType.SpellGem, AbilityType.Fireball ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void ASnowsuitPutsTheCharacterIntoItsSuitAndTakesItOffAgain()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Suit" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            // The entity is held in a local, so the checks after the swap can show that the same
            // object changed type.
            GameEntity character = Character;
            // The character's own type is kept, so taking the suit off can be checked against it.
            GameEntityType own = character.TypeData.Type;
            PickUp( InventoryItem.CreateAbilityRelated( InventoryItemType.InfiniteAbilityObject, AbilityType.TogglePlayerSnowsuit ) );
            PressBarKeyOf( InventoryItemType.InfiniteAbilityObject, AbilityType.TogglePlayerSnowsuit );
            Assert.True( GameDriver.RunUntil( () => character.TypeData.Type == GameEntityType.SnowsuitMale, 60 ) );
            GameDriver.RunFrames( 150 );
            // After 150 frames, Character must still be the same object, so the suit is a change
            // of type on the entity and not a new entity.
            Assert.Same( character, Character );
            Assert.Equal( AttackStance.IAmOnThePlayerTeam, character.TypeData.CollisionProfile.AttackStance );
            Assert.Equal( 100, character.TypeData.ActorSubData.ColdResistance );
            PressBarKeyOf( InventoryItemType.InfiniteAbilityObject, AbilityType.TogglePlayerSnowsuit );
            Assert.True( GameDriver.RunUntil( () => character.TypeData.Type == own, 60 ) );
            // The toggle is not used up: exactly one remains after wearing and removing the suit.
            Assert.Equal( 1, character.Inventory.GetCountOfItemWithTypeAndAbilityType( InventoryItemType.InfiniteAbilityObject, AbilityType.TogglePlayerSnowsuit ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void TheExitToWorldMapSpellAndTheElusionScrollTakeTheCharacterToTheWorldMap()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Elude" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            PickUp( InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.ExitToWorldMapSpell ),
                InventoryItem.CreateAbilityRelated( InventoryItemType.SpellScroll, AbilityType.ElusionScroll ) );
            // The player data is kept in a local because Character.CurrentChunk is null while the
            // character is on the world map.
            GameEntityInstancePlayerCharacterSubData player = Character.PlayerCharacterInstanceSubData;

            PressBarKeyOf( InventoryItemType.SpellGem, AbilityType.ExitToWorldMapSpell );
            Assert.True( GameDriver.RunUntil( () => player.IsOnWorldMap_DoNotSetDirectly && Character.CurrentChunk == null, 600 ) );
            // The queued cross-chunk effects are allowed to drain before interacting, so the
            // return into a chunk starts from a settled world map.
            Assert.True( GameDriver.RunUntil( () => Game.Instance.QueuedCrossChunkEffects.Count == 0, 600 ) );
            // The character is taken back into a chunk, so the scroll is also cast from inside a
            // chunk.
            InteractUntilInAnotherChunk();
            CloseHint();

            PressBarKeyOf( InventoryItemType.SpellScroll, AbilityType.ElusionScroll );
            Assert.True( GameDriver.RunUntil( () => player.IsOnWorldMap_DoNotSetDirectly && Character.CurrentChunk == null, 600 ) );
            // The scroll is used up by the cast, leaving none.
            Assert.Equal( 0, Character.Inventory.GetCountOfItemWithTypeAndAbilityType( InventoryItemType.SpellScroll, AbilityType.ElusionScroll ) );
            Assert.True( GameDriver.RunUntil( () => Game.Instance.QueuedCrossChunkEffects.Count == 0, 600 ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void NightfallBringsTheSunsetAndSunriseTheMorning()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Sun" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            PickUp( InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.Nightfall ),
                InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.Sunrise ) );
            // Each costs 480 mana, more than a new character has; upgrade stones raise it.
            Character.CharacterInstanceSubData.UpgradedMaxManaPoints = 20;
            // The season is read once because sunset and sunrise start times are looked up per
            // season.
            int season = World.Instance.CurrentSeason;

            PressBarKeyOf( InventoryItemType.SpellGem, AbilityType.Nightfall );
            // Success is a time of day within 0.2 of the season's sunset start.
            Assert.True( GameDriver.RunUntil( () => Math.Abs( World.Instance.CurrentTimeOfDay - SkyTypeData.SunsetStart( season ) ) < 0.2f, 60 ) );
            // 8 * 60 = 480 frames pass between the two casts.
            GameDriver.RunFrames( 8 * 60 );
            PressBarKeyOf( InventoryItemType.SpellGem, AbilityType.Sunrise );
            Assert.True( GameDriver.RunUntil( () => Math.Abs( World.Instance.CurrentTimeOfDay - SkyTypeData.SunriseStart( season ) ) < 0.2f, 60 ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void ASwitchPulledWithTheActionKeyBecomesAnActivatedSwitch()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Switch" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            // The chunk is kept in a local, so the checks after interacting look at the chunk
            // where the lever was placed.
            Chunk chunk = Character.CurrentChunk;
            // Switches stand in the switch rooms of interiors.
            GameEntity lever = AddEntityBesideCharacter( GameEntityType.Switch, -2 );
            // The placed lever must make the chunk report an unactivated switch, otherwise the
            // final check would prove nothing.
            Assert.True( chunk.CalculateIsAtLeastOneUnactivatedSwitchInChunk() );
            Assert.True( WalkOnto( lever, 600 ) );
            Interact();
            GameEntity pulled = null;
            Assert.True( GameDriver.RunUntil( () => ( pulled = chunk.GameEntities.Find( Entity => Entity.TypeData.Type == GameEntityType.SwitchActivated ) ) != null, 60 ) );
            // The activated switch appears at exactly the lever's location, and the lever itself
            // is flagged for removal, so the switch is replaced in place.
            Assert.Equal( lever.CurrentLocation, pulled.CurrentLocation );
            Assert.True( lever.DoNotSetDirectly_ToBeRemovedNow );
            Assert.False( chunk.CalculateIsAtLeastOneUnactivatedSwitchInChunk() );
        }
        finally
        {
            BackToMainMenu();
        }
    }
}
