/*
 * Drives the game through GameDriver and PlayDriver to check combat and crafting: a spell's hit,
 * kill and drop; a workbench that refuses, then teaches, a spell, and the tier 3 costs it shows;
 * an enchant's damage bonus; a monster killing the character, then a new one being picked; and
 * monsters passing through a just-arrived character until its first step. Each test starts the
 * game, makes a uniquely named world, presses keys and clicks controls, and waits on game state
 * with bounded RunUntil calls. It then returns to the main menu in a finally block, so the next
 * test starts there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class CombatTests
{
    [Fact]
    public void ASpellGemWalkedOverGoesOnTheAbilityBarAndItsAttackWoundsThenKillsAMonsterThatLeavesItsDrops()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Combat" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            Chunk chunk = Character.CurrentChunk;
            TakeFireTouchFromTheCoffer();

            GameEntity monster = AddEntityBeforeCharacter( GameEntityType.Skelebot );
            float fullHealth = monster.CurrentStamina;
            // The test expects a Skelebot to start at 80 health scaled by the world's difficulty
            // multiplier; at a multiplier of 1.5 that is 120.
            Assert.Equal( 80 * Configuration.GetMonsterHealthMultiplierForCombatDifficulty( World.Instance.CombatDifficulty ), fullHealth );
            int dummy;
            // The expected first hit comes from the game's own rules: Fire Touch's attack strength
            // for the character, put through the monster's incoming-damage calculation as red
            // fire. The out value is not needed.
            float expectedHit = monster.CalculateEffectiveIncomingDamage(
                AbilityTypeData.Lookup[ (int)AbilityType.FireTouch ].GetEffectiveAttackStrengthForEntity( Character, -1 ), MagicElement.RedFire, false, out dummy );

            CastAt( monster, KeyCode.Alpha1 );
            Assert.True( GameDriver.RunUntil( () => monster.CurrentStamina < fullHealth, 60 ) );
            // Compared to three decimal places, so small float differences in the damage path
            // don't fail the test.
            Assert.Equal( fullHealth - expectedHit, monster.CurrentStamina, 3 );

            // At most 10 more casts; each wait ends early once stamina reaches zero, and the
            // assert after the loop checks the outcome.
            for ( int i = 0; i < 10 && monster.CurrentStamina > 0; i++ )
            {
                CastAt( monster, KeyCode.Alpha1 );
                GameDriver.RunUntil( () => monster.CurrentStamina <= 0, 60 );
            }
            Assert.True( monster.CurrentStamina <= 0 );
            // A dead monster stays in the chunk for a while before it is removed, so this wait has
            // the longest limit in the test, 1860.
            Assert.True( GameDriver.RunUntil( () => !chunk.GameEntities.Contains( monster ), 30 * 60 + 60 ) );
            // Once the monster is gone, the chunk must hold a minor healing drop, found by entity
            // type.
            Assert.Contains( chunk.GameEntities, Entity => Entity.TypeData.Type == GameEntityType.MinorHealingAttractiveDrop );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void AtAWorkbenchASpellIsRefusedWithoutItsMaterialAndLearnedOnceTheMaterialIsPickedUp()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Craft" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            GameEntity bench = WalkOntoAWorkbenchPlacedBesideTheCharacter();

            Interact();
            Assert.True( CraftingCategoryMenu.Instance.ShouldBeDrawnNextGUIFrame );
            GameDriver.Click( ButtonStartingWith( CraftingCategoryMenu.Instance, Language.Current.GetValue( "Craft_CraftNewSpell_Name" ) ) );
            // With no material, the New Spell section offers only the nothing-to-craft entry, and
            // this check finds it.
            Assert.NotNull( ButtonStartingWith( CraftingCategoryMenu.Instance, Language.Current.GetValue( "Craft_CraftNewNothingToCraft" ) ) );
            GameDriver.Click( CraftingCategoryMenu.Instance, "CraftingMen_btnClose" );

            // Tier 1 of Launch Rock costs this one Green Jade: after learning, the count below
            // must drop back to 0.
            PickUp( () => Character.GetCountOfMaterialInRelevantSettlementInventory( MaterialType.GreenJade ) == 1, InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, MaterialType.GreenJade ) );
            Assert.True( WalkOnto( bench, 600 ) );

            Interact();
            GameDriver.Click( ButtonStartingWith( CraftingCategoryMenu.Instance, Language.Current.GetValue( "Craft_CraftNewSpell_Name" ) ) );
            Assert.True( CraftingCraftNewMenu.Instance.ShouldBeDrawnNextGUIFrame );
            AbilityTypeData launchRock = AbilityTypeData.Lookup[ (int)AbilityType.LaunchRock ];
            CloseHint();
            GameDriver.Click( ButtonStartingWith( CraftingCraftNewMenu.Instance, launchRock.GetAbilityName( 1 ) ) );
            Assert.True( CraftingItemDescriptionWindow.Instance.ShouldBeDrawnNextGUIFrame );
            // The learn button's label is the localized LearnNextTier text formatted with the tier
            // number, here 1.
            GameDriver.Click( ButtonStartingWith( CraftingItemDescriptionWindow.Instance, string.Format( Language.Current.GetValue( "Crafting_LearnNextTier" ), 1 ) ) );
            Assert.True( GameDriver.RunUntil( () => Character.Inventory.GetCountOfItemWithTypeAndAbilityType( InventoryItemType.SpellGem, AbilityType.LaunchRock ) == 1, 60 ) );
            Assert.Equal( 1, launchRock.GetTierOnContinent( Character ) );
            Assert.Equal( 0, Character.GetCountOfMaterialInRelevantSettlementInventory( MaterialType.GreenJade ) );

            // Tier 2 learned as tier 1 was; the grimoire then shows the tier 3 costs. Each tier after
            // the first adds what tier 2 added to tier 1 (and its own orb), so tier 3 lists each
            // material of tier 2 as often as tier 2 does plus as often as tier 2 added it: tier 1's
            // Green Jade once.
            List<MaterialTypeData> tier1 = launchRock.GetCraftingCostsForTier( 1 ), tier2 = launchRock.GetCraftingCostsForTier( 2 );
            CloseHint();
            GameDriver.Click( CraftingCraftNewMenu.Instance, "CraftingMen_btnClose" );
            // Makes one item per entry of the tier 2 list, so a material listed twice is picked up
            // twice. The wait ends when the game says the craft can be performed.
            PickUp( () => launchRock.CanCraftingBePerformed( Character ), tier2.Select( Material => InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity, Material.Type ) ).ToArray() );
            Assert.True( WalkOnto( bench, 600 ) );
            Interact();
            GameDriver.Click( ButtonStartingWith( CraftingCategoryMenu.Instance, Language.Current.GetValue( "Craft_CraftNewSpell_Name" ) ) );
            CloseHint();
            GameDriver.Click( ButtonStartingWith( CraftingCraftNewMenu.Instance, launchRock.GetAbilityName( 2 ) ) );
            GameDriver.Click( ButtonStartingWith( CraftingItemDescriptionWindow.Instance, string.Format( Language.Current.GetValue( "Crafting_LearnNextTier" ), 2 ) ) );
            Assert.True( GameDriver.RunUntil( () => launchRock.GetTierOnContinent( Character ) == 2, 60 ) );
            CloseHint();
            GameDriver.Click( CraftingCraftNewMenu.Instance, "CraftingMen_btnClose" );
            // The grimoire is reached through the encyclopedia section of the reference menu: the
            // grimoire entry, then spells by tier, then the tier 3 list, then Launch Rock's tier
            // 3.
            OpenReferenceSection( ReferenceMenu.ReferenceSection.GiantEncyclopedia );
            GameDriver.Click( ButtonStartingWith( ReferenceMenu.Instance, Language.Current.GetValue( "Ref_CraftingGrimoire_Name" ) ) );
            GameDriver.Click( ButtonStartingWith( CraftingCategoryMenu.Instance, CraftingCategoryMenu.CraftingCategoryData.Lookup[ (int)CraftingCategoryMenu.CraftingCategory.GrimoreSpells_ByTier ].SectionTitle ) );
            GameDriver.Click( ButtonStartingWith( CraftingCategoryMenu.Instance, Language.Current.GetValue( "Craft_GrimoreSpells_Tier3ReadyToBeLearned_Name" ) ) );
            GameDriver.Click( ButtonStartingWith( CraftingCraftNewMenu.Instance, launchRock.GetAbilityName( 3 ) ) );
            Assert.True( CraftingItemDescriptionWindow.Instance.ShouldBeDrawnNextGUIFrame );
            // Two frames pass so that the window has drawn before its labels are collected.
            GameDriver.RunFrames( 2 );
            List<ZenmevelLabel> shown = GameDriver.Controls( CraftingItemDescriptionWindow.Instance ).OfType<ZenmevelLabel>().ToList();
            GameDriver.Click( CraftingItemDescriptionWindow.Instance, "Close" );
            GameDriver.Click( CraftingCraftNewMenu.Instance, "CraftingMen_btnClose" );
            // Orbs are skipped because each tier has its own orb. Each remaining material must
            // show as many icons as 2 times its tier 2 count minus its tier 1 count: Green Jade,
            // once in tier 1 and twice in tier 2, gives 2 × 2 − 1 = 3.
            foreach ( MaterialTypeData material in tier2.Where( Material => !Material.IsTierOrb ).Distinct() )
                Assert.Equal( 2 * tier2.Count( Material => Material == material ) - tier1.Count( Material => Material == material ), shown.Count( Label => Label.Image == material.GetStaticIcon() ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void AnEnchantPickedUpAndEquippedFromTheEnchantInventoryRaisesTheOutgoingDamageAsItsTypeSays()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Equip" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            // The enchant only lands in the enchant inventory here; the damage is read before it
            // is equipped.
            PickUp( () => Character.GetCountOfEnchantType( InventoryItemType.OutgoingDamageIncreasingEnchant ) == 1, InventoryItem.CreateEnchant( InventoryItemType.OutgoingDamageIncreasingEnchant ) );
            float damageBefore = Character.GetEffectiveOutgoingDamageMultiplierForElement( MagicElement.RedFire );

            EquipEnchantFromTheEnchantInventory();
            // Waits for the right-arm slot to hold an item; each null check comes before the next
            // index or member, so nothing throws while the slots are not yet set up.
            Assert.True( GameDriver.RunUntil( () => Character.CharacterInstanceSubData.EquipmentSlots != null
                && Character.CharacterInstanceSubData.EquipmentSlots[ (int)EquipmentSlotType.RightArm ] != null
                && Character.CharacterInstanceSubData.EquipmentSlots[ (int)EquipmentSlotType.RightArm ].EquippedItem != null, 30 ) );
            // The bonus is 10 percent from conditions, so a multiplier of 1.2 before must become
            // 1.32 after; the check is to four decimals.
            Assert.True( GameDriver.RunUntil( () => Character.CharacterInstanceSubData.TotalOutgoingDamageModifierPercentFromOngoingConditions == 10, 30 ) );
            Assert.Equal( damageBefore * 1.1f, Character.GetEffectiveOutgoingDamageMultiplierForElement( MagicElement.RedFire ), 4 );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void AMonsterLeavesTheJustArrivedCharacterAloneThenHuntsAndKillsItAndConfirmOffersANewCharacter()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Death" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            GameEntity character = Character;
            Chunk chunk = character.CurrentChunk;
            GameEntity monster = AddEntityBesideCharacter( GameEntityType.Skelebot, -2 );
            GameDriver.RunFrames( 30 );
            // After 30 frames beside the character the monster still has no target and the
            // character has full stamina, which shows the just-arrived character is left alone.
            Assert.Null( monster.ActorInstanceSubData.PursuingTarget );
            Assert.Equal( character.GetEffectiveMaxStamina( HealthMaxType.Normal ), character.CurrentStamina );

            // Walking towards the monster is the character's first step, which ends its arrival
            // protection; the wait ends when the monster targets it.
            Assert.True( WalkUntil( DirectionTowards( monster ), () => monster.ActorInstanceSubData.PursuingTarget == character, 600 ) );
            // Death puts a dead-player entity in Character's place, in the same chunk; the limit
            // here is 120 * 60 = 7200.
            Assert.True( GameDriver.RunUntil( () => Character != character, 120 * 60 ) );
            Assert.True( character.CurrentStamina <= 0 );
            Assert.True( Character.TypeData.IsDeadPlayer );
            Assert.Same( chunk, Character.CurrentChunk );

            CloseHint();
            // Interacting as the dead player opens the menu for picking a new character.
            Interact();
            Assert.True( GameDriver.RunUntil( () => PickNewCharacterMenu.Instance.ShouldBeDrawnNextGUIFrame, 60 ) );
            GameDriver.RunFrames( 30 );
            // The menu's buttons are a private array, read through reflection; the one at index 2
            // is clicked.
            GameDriver.Click( ( (ZenmevelButton[])typeof( PickNewCharacterMenu ).GetField( "buttons", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic ).GetValue( PickNewCharacterMenu.Instance ) )[ 2 ] );
            // Passes once the driver is back in a chunk with a living character that has stamina
            // left.
            Assert.True( GameDriver.RunUntil( () => GameDriver.IsInChunk() && !Character.TypeData.IsDeadPlayer && Character.CurrentStamina > 0, 1200 ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void MonstersPassThroughAJustArrivedCharacterUntilItsFirstStepThenStopAgainstItAndHurtItAndATrapAndAMonsterPassThroughEachOther()
    {
        GameDriver.Start();
        // The error count at the start is compared at the end: the whole scene must write no new
        // errors.
        long errorsBefore = ErrorsWritten();
        try
        {
            GameDriver.CreateWorld( "Through" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            Chunk chunk = Character.CurrentChunk;
            // Hostiles already in the chunk are defeated first, so only the monsters added below
            // can reach the character.
            DefeatTheHostilesOf( chunk );
            Assert.True( Character.GetHasCondition( OngoingConditionType.JustEnteredChunkInvincibility ) );
            ZenmevelPoint arrival = Character.CurrentLocation;
            float fullHealth = Character.CurrentStamina;
            // Inward is away from the chunk's world-map side: right when the map is on the left,
            // otherwise left.
            KeyCode inward = chunk.Metadata.IsWorldMapOnLeft ? KeyCode.RightArrow : KeyCode.LeftArrow;
            Func<GameEntity, GameEntity, bool> overlap = ( A, B ) => A.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular )
                .IntersectsWith( B.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular ) );

            // Until the character first moves, its arrival invincibility lets monsters through it: one
            // set on its spot stands in it and walks out of it, and the character stays unmoved and
            // unhurt. A Minor monster (the bear trap) and a Normal one pass through each other.
            GameEntity onTheCharacter = chunk.ResultGenerationOnly_AddNewEntity( GameEntityType.Skelebot, arrival, 1f, Configuration.PermanentRandom );
            // The trap goes three places to the inward side, so the character's first steps head
            // towards it.
            GameEntity trap = AddEntityBesideCharacter( GameEntityType.BearTrap, inward == KeyCode.RightArrow ? 3 : -3 );
            GameEntity onTheTrap = chunk.ResultGenerationOnly_AddNewEntity( GameEntityType.Skelebot, trap.CurrentLocation, 1f, Configuration.PermanentRandom );
            Assert.True( overlap( onTheCharacter, Character ) );
            Assert.True( overlap( onTheTrap, trap ) );
            Assert.True( GameDriver.RunUntil( () => !overlap( onTheCharacter, Character ), 600 ) );
            Assert.Equal( arrival, Character.CurrentLocation );
            Assert.Equal( fullHealth, Character.CurrentStamina );

            // Its first step ends the invincibility: from there the monsters stop against it, none
            // coming into it, and hurt it.
            GameEntity[] monsters = { onTheCharacter, trap, onTheTrap };
            Input.PressKey( inward );
            // Steps inward one frame at a time, for at most 600 frames, until the character loses
            // stamina; in every frame none of the three may overlap it.
            for ( int frame = 0; frame < 600 && Character.CurrentStamina >= fullHealth; frame++ )
            {
                CloseHint();
                GameDriver.RunFrames( 1 );
                Assert.DoesNotContain( monsters, Monster => overlap( Monster, Character ) );
            }
            Input.ReleaseKey( inward );
            Assert.False( Character.GetHasCondition( OngoingConditionType.JustEnteredChunkInvincibility ) );
            Assert.True( Character.CurrentStamina < fullHealth );
            Assert.Equal( errorsBefore, ErrorsWritten() );
        }
        finally
        {
            // Both arrows are released whatever happened, so no held key carries into the next
            // test.
            Input.ReleaseKey( KeyCode.LeftArrow );
            Input.ReleaseKey( KeyCode.RightArrow );
            BackToMainMenu();
        }
    }

    /// <summary>
    /// Retries for up to 30 RunUntil steps to find the first visible, drawn control with a width
    /// above zero whose button text, or crafting-button main text, starts with Text. It gives null
    /// if none appears in time, because each try overwrites found. Matching only the start lets a
    /// localized label still match when a count or tier number follows it.
    /// </summary>
    private static AbstractZenmevelControl ButtonStartingWith( AbstractZenmevelWindow Window, string Text )
    {
        AbstractZenmevelControl found = null;
        GameDriver.RunUntil( () => ( found = GameDriver.Controls( Window ).Find( Control => Control.IsVisible && GameDriver.DrawnBounds( Control ).width > 0
            && ( ( Control as ZenmevelButton )?.GetText() ?? ( Control as ZenmevelCraftingButton )?.MainText ?? "" ).StartsWith( Text ) ) ) != null, 30 );
        return found;
    }
}
