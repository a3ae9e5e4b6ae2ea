/*
 * Tests of items reached through the ability bar. A workbench equips a known Fireball as a spell
 * gem. The row key switches the bar to a second inventory row made by dragging. Eight upgrade
 * stones from a tutorial bedroom buy the attack upgrade shown in their window. A dropped grow gem
 * grows a plum tree where it is aimed. Each starts in a fresh world and returns to the main menu.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class ItemAbilityTests
{
    [Fact]
    public void EquipKnownSpellsAtAWorkbenchPutsAKnownSpellOnTheAbilityBar()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "EquipKnown" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            // The tutorial's workbenches stand six levels underground (TutorialTests walks there);
            // this one is set beside the character.
            WalkOntoAWorkbenchPlacedBesideTheCharacter();
            // The lookup is indexed by the enum's integer value.
            AbilityTypeData fireball = AbilityTypeData.Lookup[ (int)AbilityType.Fireball ];
            // Fireball is known but no Fireball gem is held, so any gem found later came from the
            // workbench. A null inventory counts as zero.
            Assert.True( fireball.GetIsAnyTierKnownOnContinent( Character ) );
            Assert.Equal( 0, Character.Inventory == null ? 0 : Character.Inventory.GetCountOfItemWithTypeAndAbilityType( InventoryItemType.SpellGem, AbilityType.Fireball ) );

            Interact();
            GameDriver.Click( ButtonStartingWith( CraftingCategoryMenu.Instance, "Craft_EquipKnownSpell_Name" ) );
            Assert.True( CraftingEquipKnownMenu.Instance.ShouldBeDrawnNextGUIFrame );
            CloseHint();
            // The tier-1 Fireball button is clicked up to three times, stopping as soon as the
            // description window is drawn.
            for ( int i = 0; i < 3 && !CraftingItemDescriptionWindow.Instance.ShouldBeDrawnNextGUIFrame; i++ )
                GameDriver.Click( CraftingButtonStartingWith( CraftingEquipKnownMenu.Instance, fireball.GetAbilityName( 1 ) ) );
            GameDriver.Click( ButtonStartingWithText( CraftingItemDescriptionWindow.Instance, string.Format( Language.Current.GetValue( "Crafting_AddToInventory" ), 0 ) ) );
            // The gem must reach a slot of the active bar row, and exactly one must be held.
            Assert.True( GameDriver.RunUntil( () => Character.Inventory != null && ActiveAbilityBarRow().Any( Slot => Slot.Item != null
                && Slot.Item.TypeData.Type == InventoryItemType.SpellGem && Slot.Item.CanBeUsedToPerformAbility == AbilityType.Fireball ), 60 ) );
            Assert.Equal( 1, Character.Inventory.GetCountOfItemWithTypeAndAbilityType( InventoryItemType.SpellGem, AbilityType.Fireball ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void TheRowKeySwitchesTheAbilityBarToTheNextRowOfTheInventory()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Rows" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            WalkInwardTo( DungeonNodeType.GroundLevelTutorial3 );
            // The walk to the third tutorial node leaves one usables row, with the platforms in
            // its second slot.
            Assert.Equal( 1, Character.Inventory.OnHandUsablesSlotRows.Count );
            InventorySlot[] firstRow = Character.Inventory.OnHandUsablesSlotRows[ 0 ];
            InventoryItem platforms = firstRow[ 1 ].Item;
            Assert.Equal( InventoryItemType.DeployableItem, platforms.TypeData.Type );

            // The usables inventory drags the second item of the row onto the empty row it offers
            // above, which makes a second row.
            GameDriver.PressKey( KeyCode.Z );
            GameDriver.RunFrames( 5 );
            PointMouseAt( ChunkNonGUIHUD.InventorySlotActiveScreenZones[ 1 ][ 1 ].ScreenRectangle );
            // The button is held for a frame at the source slot so the drag starts before the
            // pointer moves.
            Input.PressMouseButton( 0 );
            GameDriver.RunFrames( 1 );
            PointMouseAt( ChunkNonGUIHUD.InventorySlotActiveScreenZones[ 0 ][ 0 ].ScreenRectangle );
            Input.ReleaseMouseButton( 0 );
            Assert.True( GameDriver.RunUntil( () => Character.Inventory.OnHandUsablesSlotRows.Count == 2, 30 ) );
            // Z again closes the usables inventory while the bar still shows the first row.
            GameDriver.PressKey( KeyCode.Z );
            Assert.Same( firstRow, ActiveAbilityBarRow() );

            // With two rows, R moves to the second, whose first slot now holds the platforms, and
            // a second R wraps back.
            GameDriver.PressKey( KeyCode.R );
            Assert.True( GameDriver.RunUntil( () => ActiveAbilityBarRow() != firstRow, 30 ) );
            Assert.Same( platforms, ActiveAbilityBarRow()[ 0 ].Item );
            GameDriver.PressKey( KeyCode.R );
            Assert.True( GameDriver.RunUntil( () => ActiveAbilityBarRow() == firstRow, 30 ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void UpgradeStonesFromTheTutorialHouseAreUsedForTheAttackTheirWindowOffers()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Upgrade" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            WalkInwardTo( DungeonNodeType.GroundLevelTutorial4 );
            GoThrough( Character.CurrentChunk.GameEntities.Find( Entity => Entity.TypeData.Type == GameEntityType.IceAgeBridgeHouseTutorialA ) );
            // The fifth intra-dungeon door inside the bridge house leads to the bedroom.
            GoThrough( Character.CurrentChunk.GameEntities.FindAll( Entity => Entity.TypeData.StaticObjectSubData != null
                && Entity.TypeData.StaticObjectSubData.DoorType == DoorType.IntraDungeon )[ 4 ] );
            Assert.Equal( DungeonNodeType.InteriorBedroom2TutorialBuildingA, Character.CurrentChunk.Metadata.DungeonNode.NodeType );
            Func<int> stones = () => Character.Inventory.GetCountOfItemWithTypeAndAbilityType( InventoryItemType.SingleUseAbilityObject, AbilityType.UpgradeStone );
            // Walks right until exactly eight stones are held.
            Assert.True( WalkUntil( KeyCode.RightArrow, () => stones() == 8, 1200 ) );
            // Eight is what the next magical attack upgrade needs. The strength for argument 1 is
            // taken as the value after that upgrade and must exceed the current one.
            Assert.Equal( 8, Character.CalculateNumberOfUpgradeStonesNeededForNextMagicalAttackUpgrade() );
            float attackAfterUpgrade = Character.GetEffectiveAttackStrengthPercentage( 1 );
            Assert.True( attackAfterUpgrade > Character.GetEffectiveAttackStrengthPercentage( 0 ) );

            PressBarKeyOf( InventoryItemType.SingleUseAbilityObject, AbilityType.UpgradeStone );
            Assert.True( GameDriver.RunUntil( () => UpgradeWindow.Instance.ShouldBeDrawnNextGUIFrame, 30 ) );
            // Opening the window spends no stones.
            Assert.Equal( 8, stones() );
            string attack = Language.Current.GetValue( "CharacterStats_Attack" );
            ZenmevelButton upgradeAttack = ButtonStartingWithText( UpgradeWindow.Instance, "[#999999]" + string.Format( Language.Current.GetValue( "CharacterStats_Upgrade" ), attack ) );
            // The button shows the after-upgrade strength as a whole percentage; for example, 0.35
            // becomes "35%".
            Assert.Contains( ( attackAfterUpgrade * 100f ).ToString( "0" ) + "%", upgradeAttack.GetText() );
            GameDriver.Click( upgradeAttack );

            // After the click there is one upgrade point, all eight stones are spent, the current
            // strength equals the previewed one, and the button reports one upgrade applied.
            Assert.True( GameDriver.RunUntil( () => Character.CharacterInstanceSubData.UpgradedMagicalAttackPoints == 1, 30 ) );
            Assert.Equal( 0, stones() );
            Assert.Equal( attackAfterUpgrade, Character.GetEffectiveAttackStrengthPercentage( 0 ) );
            Assert.EndsWith( string.Format( Language.Current.GetValue( "CharacterStats_UpgradesApplied" ), 1 ), upgradeAttack.GetText() );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void AGrowGemPickedUpGrowsItsPlantWhereItIsAimedAndIsUsedUp()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Grow" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            // A grow gem comes from shrinking a plant with the Shrink spell, whose dispersia no vein
            // of the tutorial gives; the gem is dropped beside the character.
            PickUp( () => Character.Inventory != null && Character.Inventory.GetCountOfItemWithType( InventoryItemType.GrowGem ) == 1, InventoryItem.CreateEntityTypeRelated( InventoryItemType.GrowGem, GameEntityType.PlumTree ) );

            ZenmevelPoint spot = SeedSpotBesideCharacter( -4 );
            AimAt( spot );
            PressBarKeyOf( InventoryItemType.GrowGem, AbilityType.None );
            // A PlumTree must appear within one tile width on X of the aimed spot, and the gem
            // must be used up.
            Assert.True( GameDriver.RunUntil( () => Character.CurrentChunk.GameEntities.Exists( Entity => Entity.TypeData.Type == GameEntityType.PlumTree
                && Math.Abs( Entity.CurrentLocation.X - spot.X ) < Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS ), 30 ) );
            Assert.Equal( 0, Character.Inventory.GetCountOfItemWithType( InventoryItemType.GrowGem ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }
}
