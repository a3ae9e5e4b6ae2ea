/*
 * Plays the tutorial from a fresh world with a random name. It walks inward to
 * GroundLevelTutorial6, where the character must hold one FireTouch spell gem. It then goes down
 * through an arch and holes to UndergroundTutorial6, clears the workshop there, breaks a blue
 * sapphire vein with the spell on key 1, and picks up a dropped gem. At the spell gem workbench it
 * learns tier 1 of IceCross. GoThrough clears the current chunk's hostiles before looking for the
 * passage, and its assert names the passage and node type it failed to find.
 */
using System;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class TutorialTests
{
    private static void GoThrough( GameEntityType Passage )
    {
        DefeatTheHostilesOf( Character.CurrentChunk );
        GameEntity passage = Character.CurrentChunk.GameEntities.Find( Entity => Entity.TypeData.Type == Passage );
        Assert.True( passage != null, "no " + Passage + " in " + Character.CurrentChunk.Metadata.DungeonNode.NodeType );
        PlayDriver.GoThrough( passage );
    }

    [Fact]
    public void TheTutorialsWorkbenchIsReachedByWalkingAndASpellIsLearnedThereFromTheGemsOfAVeinOnTheWay()
    {
        GameDriver.Start();
        try
        {
            // The first eight hex digits of a new GUID give each run its own world name.
            GameDriver.CreateWorld( "Tutorial" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            WalkInwardTo( DungeonNodeType.GroundLevelTutorial6 );
            Assert.Equal( 1, Character.Inventory.GetCountOfItemWithTypeAndAbilityType( InventoryItemType.SpellGem, AbilityType.FireTouch ) );
            GoThrough( GameEntityType.DoorStoneArchDown );
            // Descends hole after hole until the node type matches. A chunk without a hole fails
            // through GoThrough's assert.
            while ( Character.CurrentChunk.Metadata.DungeonNode.NodeType != DungeonNodeType.UndergroundTutorial6 )
                GoThrough( GameEntityType.DoorUndergroundHoleDown );

            // The workshop's monsters fall first: one wandering through the character, unmoved and so
            // invincible since it came in, stood between it and the dropped gems, and the jump over it
            // carried the character past them.
            Chunk workshop = Character.CurrentChunk;
            DefeatTheHostilesOf( workshop );
            GameEntity vein = workshop.GameEntities.Find( Entity => Entity.TypeData.Type == GameEntityType.BlueSapphireVein );
            GameEntity bench = workshop.GameEntities.Find( Entity => Entity.TypeData.Type == GameEntityType.WorkbenchSpellgem );
            // At most 20 casts, 60 frames apart, stopping as soon as the vein's stamina reaches
            // zero.
            for ( int i = 0; i < 20 && vein.CurrentStamina > 0; i++ )
            {
                CastAt( vein, KeyCode.Alpha1 );
                GameDriver.RunFrames( 60 );
            }
            Assert.True( vein.CurrentStamina <= 0 );
            // The gem is whichever entity's inventory holds raw blue sapphire.
            GameEntity gem = workshop.GameEntities.Find( Entity => Entity.Inventory != null && Entity.Inventory.GetAmountOfItem( InventoryItemType.RawGem, MaterialType.BlueSapphire ) > 0 );
            // Picking the gem up must add it to the settlement inventory, which is what the walk
            // waits for.
            Assert.True( WalkUntil( DirectionTowards( gem ), () => Character.GetCountOfMaterialInRelevantSettlementInventory( MaterialType.BlueSapphire ) > 0, 600 ) );
            Assert.True( WalkOnto( bench, 1200 ) );

            Interact();
            GameDriver.Click( ButtonStartingWith( CraftingCategoryMenu.Instance, "Craft_CraftNewSpell_Name" ) );
            AbilityTypeData iceCross = AbilityTypeData.Lookup[ (int)AbilityType.IceCross ];
            CloseHint();
            // Clicks at most three times, stopping once the description window opens.
            for ( int i = 0; i < 3 && !CraftingItemDescriptionWindow.Instance.ShouldBeDrawnNextGUIFrame; i++ )
                GameDriver.Click( CraftingButtonStartingWith( CraftingCraftNewMenu.Instance, iceCross.GetAbilityName( 1 ) ) );
            // The learn button is matched by its localized text, formatted with tier 1.
            GameDriver.Click( ButtonStartingWithText( CraftingItemDescriptionWindow.Instance, string.Format( Language.Current.GetValue( "Crafting_LearnNextTier" ), 1 ) ) );
            Assert.True( GameDriver.RunUntil( () => Character.Inventory.GetCountOfItemWithTypeAndAbilityType( InventoryItemType.SpellGem, AbilityType.IceCross ) == 1, 60 ) );
            Assert.Equal( 1, iceCross.GetTierOnContinent( Character ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }
}
