/*
 * Checks the settlement stockpile and building from a guardian power scroll. The first world walks
 * left until blue shards reach the stockpile, then reads its row. The second world starts past the
 * intro and is given a workshop scroll and red shards. With too few shards the build is refused
 * with a stockpile error and no new structure. With enough, the scroll builds the workshop, is
 * used up, leaves 10 shards, and shows in the structures window. The helpers wrap key and menu
 * steps: C opens the stockpile, V the reference menu, and popups are closed after a few frames.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class StructureTests
{
    private static void DismissPopup()
    {
        // A few frames let a pending hint appear before CloseHint acts on it.
        GameDriver.RunFrames( 5 );
        CloseHint();
    }

    private static string[] StockpileRow()
    {
        GameDriver.PressKey( KeyCode.C );
        Assert.True( SettlementStockpileWindow.Instance.ShouldBeDrawnNextGUIFrame );
        // Reads the texts of grid row 1. Callers take cell 1 as the material name and cell 2 as
        // the amount.
        string[] row = GameDriver.Controls( SettlementStockpileWindow.Instance ).OfType<ZenmevelGrid>().First().Rows[ 1 ].Cells.Select( c => c.Text ).ToArray();
        GameDriver.PressKey( KeyCode.Escape );
        return row;
    }

    private static void OpenFromContinentStatus( string LanguageKey )
    {
        // V is pressed only when the menu is hidden, so an open menu is reused as it is.
        if ( !ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame )
            GameDriver.PressKey( KeyCode.V );
        // Buttons are found by their shown text: first the section title, then the entry's text
        // for LanguageKey in the current language.
        GameDriver.Click( ButtonStartingWithText( ReferenceMenu.Instance, ReferenceMenu.ReferenceSectionData.Lookup[ (int)ReferenceMenu.ReferenceSection.ContinentStatus ].SectionTitle ) );
        GameDriver.Click( ButtonStartingWithText( ReferenceMenu.Instance, Language.Current.GetValue( LanguageKey ) ) );
    }

    /// <summary>
    /// The settlement's scrolls from the reference menu, past the scroll hint, then a click on the
    /// first scroll's button.
    /// </summary>
    private static void ClickFirstScroll()
    {
        OpenFromContinentStatus( "Ref_GuardianPowerScrolls_Name" );
        Assert.True( GuardianPowerInterface.Instance.ShouldBeDrawnNextGUIFrame );
        DismissPopup();
        GameDriver.Click( GameDriver.Controls( GuardianPowerInterface.Instance ).OfType<ZenmevelCraftingButton>().First( b => b.IsVisible ) );
        // The frames let the confirm popup or the refusal popup appear before the caller checks
        // them.
        GameDriver.RunFrames( 5 );
    }

    [Fact]
    public void PickedUpShardsShowInTheStockpileAndAScrollBuildsItsStructureFromItOrIsRefused()
    {
        GameDriver.Start();
        try
        {
            // The intro's first chunk holds a cache of blue shards left of the start; walked over, it
            // goes to the settlement stockpile.
            GameDriver.CreateWorld( "Struct1" );
            CityManagementSubData city = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk().GetSettlement().CitySubData;
            // At most four attempts. A popup stops the walk, so each pass closes it and walks left
            // again until a popup shows or shards arrive.
            for ( int i = 0; i < 4 && city.GetAmountInStockpile( Game.Instance.LocalPlayerAccount, MaterialType.ConsciousnessShardBlue ) == 0; i++ )
            {
                DismissPopup();
                Input.PressKey( KeyCode.A );
                GameDriver.RunUntil( () => Popup.Instance.ShouldBeDrawnNextGUIFrame || city.GetAmountInStockpile( Game.Instance.LocalPlayerAccount, MaterialType.ConsciousnessShardBlue ) > 0, 600 );
                Input.ReleaseKey( KeyCode.A );
            }
            DismissPopup();
            // Skips the row's first cell and expects the blue shard name and an amount of 200.
            Assert.Equal( new[] { MaterialTypeData.Lookup[ (int)MaterialType.ConsciousnessShardBlue ].GetMaterialName(), "200" }, StockpileRow().Skip( 1 ) );
            GameDriver.ReturnToMainMenu();

            // Building scrolls are listed only in the settlement chunk (skip-intro start); scrolls and
            // these shards come from won missions and far caches, so they are given here.
            GameDriver.CreateWorld( "Struct2", GameStartType.SkipIntroMission );
            DismissPopup();
            city = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk().GetSettlement().CitySubData;
            // The structure count before building, so the refused and the accepted attempt can
            // each be measured against it.
            int structures = city.Structures.Count;
            city.AddToStockpile( GuardianPowerType.BuildForgicalArtsWorkshop, 1 );
            // 150 is short of the 200 the refusal message below is formatted with.
            city.AddToStockpile( MaterialType.ConsciousnessShardRed, 150 );

            ClickFirstScroll();
            // A refusal opens no confirm popup; the error is in a plain popup label.
            Assert.False( ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame );
            string lacking = string.Format( Language.Current.GetValue( "GuardianPowerInterface_Error_FailedDueToContinentSettlementStockpileDoesNotContainEnoughOfThatResource" ),
                200, MaterialTypeData.Lookup[ (int)MaterialType.ConsciousnessShardRed ].GetMaterialName() );
            // The label wraps lines, so newlines are turned into spaces before matching the
            // formatted message.
            Assert.Contains( GameDriver.Controls( Popup.Instance ).OfType<ZenmevelLabel>(), l => l.GetText().Replace( "\n", " " ).Contains( lacking ) );
            DismissPopup();
            GameDriver.Click( GuardianPowerInterface.Instance, "GuardianPowerInterface_btnClose" );
            Assert.Equal( structures, city.Structures.Count );

            // 150 plus 60 gives 210; building takes 200 and leaves 10, the amount checked below.
            city.AddToStockpile( MaterialType.ConsciousnessShardRed, 60 );
            ClickFirstScroll();
            GameDriver.Click( ConfirmPopup.Instance, "GuardianPowerInterface_UseThisPower" );
            Assert.True( GameDriver.RunUntil( () => city.Structures.Count == structures + 1, 120 ) );
            Assert.True( city.GetHasStructureOfOneOfTheseTypes( CityStructureType.ForgicalArtsWorkshop ) );
            // Using the scroll removes it from the stored scrolls.
            Assert.Empty( city.StoredGuardianPowerScrolls );
            GameDriver.Click( GuardianPowerInterface.Instance, "GuardianPowerInterface_btnClose" );
            Assert.Equal( "10", StockpileRow()[ 2 ] );
            OpenFromContinentStatus( "Ref_StructuresInSettlement_Name" );
            Assert.Contains( GameDriver.Controls( ViewCityStructuresWindow.Instance ).OfType<ZenmevelCraftingButton>(),
                b => b.IsVisible && b.MainText == CityStructureTypeData.Lookup[ (int)CityStructureType.ForgicalArtsWorkshop ].Name );
            GameDriver.Click( ViewCityStructuresWindow.Instance, "ViewCityStructuresWindow_btnClose" );
        }
        finally
        {
            // The finally closes any popup and the power interface before leaving, since they may
            // still be open after a failed assert.
            DismissPopup();
            if ( GuardianPowerInterface.Instance.ShouldBeDrawnNextGUIFrame )
                GameDriver.Click( GuardianPowerInterface.Instance, "GuardianPowerInterface_btnClose" );
            if ( !MainMenu.Instance.ShouldBeDrawnNextGUIFrame )
                GameDriver.ReturnToMainMenu();
            GameDriver.ShowOuterMainMenu();
        }
    }
}
