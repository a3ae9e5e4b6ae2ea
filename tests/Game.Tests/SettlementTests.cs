/*
 * Drives the running game through its menus to check the local continent's settlement. The first
 * test opens each settlement entry of the reference menu's continent status and encyclopedia
 * sections in a new world. Each time it checks that the expected window is drawn, or that a popup
 * appears in its place, then closes it. It ends by renaming the settlement through its textbox.
 * The second test walks onto the world map and tries each available mission's region until one is
 * reached, then reads the region detail window. Tests in the "Game" collection run one at a time,
 * and each returns to the main menu in finally so the next one starts there.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class SettlementTests
{
    [Fact]
    public void TheFirstSettlementShowsItsStructuresNPCsEventsAndUnlocksAndIsRenamed()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Settle1" );
            // The settlement object is kept and read again after the rename, so the new name must
            // show on this same instance.
            MacrogameLocation settlement = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk().GetSettlement();
            Assert.NotNull( settlement );

            OpenReferenceSection( ReferenceMenu.ReferenceSection.ContinentStatus );
            GameDriver.Click( ButtonStartingWith( ReferenceMenu.Instance, "Ref_StructuresInSettlement_Name" ) );
            Assert.True( ViewCityStructuresWindow.Instance.ShouldBeDrawnNextGUIFrame );
            // The window's count must match the settlement's own list. The next check that the
            // list is not empty keeps zero equal to zero from passing.
            Assert.Equal( settlement.CitySubData.Structures.Count, ViewCityStructuresWindow.Instance.GetCountOfStructures() );
            Assert.True( settlement.CitySubData.Structures.Count > 0 );
            GameDriver.Click( ViewCityStructuresWindow.Instance, "ViewCityStructuresWindow_btnClose" );
            Assert.False( ViewCityStructuresWindow.Instance.ShouldBeDrawnNextGUIFrame );

            OpenReferenceSection( ReferenceMenu.ReferenceSection.ContinentStatus );
            GameDriver.Click( ButtonStartingWith( ReferenceMenu.Instance, "Ref_NPCsInSettlement_Name" ) );
            Assert.True( ViewCityNPCsWindow.Instance.ShouldBeDrawnNextGUIFrame );
            GameDriver.Click( ViewCityNPCsWindow.Instance, "ViewCityNPCsWindow_btnClose" );

            OpenReferenceSection( ReferenceMenu.ReferenceSection.ContinentStatus );
            GameDriver.Click( ButtonStartingWith( ReferenceMenu.Instance, "Ref_ContinentEvents_Name" ) );
            Assert.True( ViewContinentEventsWindow.Instance.ShouldBeDrawnNextGUIFrame );
            GameDriver.Click( ViewContinentEventsWindow.Instance, "ReferenceMen_btnClose" );

            OpenReferenceSection( ReferenceMenu.ReferenceSection.ContinentStatus );
            GameDriver.Click( ButtonStartingWith( ReferenceMenu.Instance, "Ref_GuardianPowerScrolls_Name" ) );
            // This entry opens no power interface here but a popup, which must be dismissed before
            // the menu takes another click.
            Assert.False( GuardianPowerInterface.Instance.ShouldBeDrawnNextGUIFrame );
            Assert.True( Popup.Instance.ShouldBeDrawnNextGUIFrame );
            GameDriver.Click( Popup.Instance, "OK" );

            OpenReferenceSection( ReferenceMenu.ReferenceSection.GiantEncyclopedia );
            GameDriver.Click( ButtonStartingWith( ReferenceMenu.Instance, "Ref_GuardianPowerGrimoire_Name" ) );
            Assert.True( GuardianPowerInterface.Instance.ShouldBeDrawnNextGUIFrame );
            // The grimoire must show at least one visible crafting button, not just open.
            Assert.NotEmpty( GameDriver.Controls( GuardianPowerInterface.Instance ).OfType<ZenmevelCraftingButton>().Where( b => b.IsVisible ) );
            GameDriver.Click( GuardianPowerInterface.Instance, "GuardianPowerInterface_btnClose" );

            OpenReferenceSection( ReferenceMenu.ReferenceSection.GiantEncyclopedia );
            GameDriver.Click( ButtonStartingWith( ReferenceMenu.Instance, "Ref_UnlocksDigest_Name" ) );
            Assert.True( ViewUnlocksMenu.Instance.ShouldBeDrawnNextGUIFrame );
            Assert.NotEmpty( ViewUnlocksMenu.currentUnlocks );
            // Escape, not a close button, is what shuts the unlocks menu, as the next check shows.
            GameDriver.PressKey( KeyCode.Escape );
            Assert.False( ViewUnlocksMenu.Instance.ShouldBeDrawnNextGUIFrame );

            OpenReferenceSection( ReferenceMenu.ReferenceSection.ContinentStatus );
            GameDriver.Click( ButtonStartingWith( ReferenceMenu.Instance, "Ref_RenameSettlement_Name" ) );
            Assert.True( RenameSettlementWindow.Instance.ShouldBeDrawnNextGUIFrame );
            GameDriver.Click( GameDriver.Controls( RenameSettlementWindow.Instance ).OfType<ZenmevelTextbox>().First() );
            // One Backspace per character of the current name empties the box when the caret
            // starts at its end, so only "Haven" remains.
            for ( int i = settlement.Name.Length; i > 0; i-- )
                GameDriver.PressKey( KeyCode.Backspace );
            GameDriver.TypeText( "Haven" );
            GameDriver.Click( RenameSettlementWindow.Instance, "RenameSettlementWindow_Confirm" );
            // The rename takes effect over frames, so the test waits for the new name rather than
            // checking once.
            Assert.True( GameDriver.RunUntil( () => settlement.Name == "Haven", 60 ) );
            Assert.False( RenameSettlementWindow.Instance.ShouldBeDrawnNextGUIFrame );
            GameDriver.PressKey( KeyCode.V );

            // C is the key that opens the stockpile window in the structure tests. Here that
            // window stays closed and a popup shows instead.
            GameDriver.PressKey( KeyCode.C );
            Assert.False( SettlementStockpileWindow.Instance.ShouldBeDrawnNextGUIFrame );
            Assert.True( Popup.Instance.ShouldBeDrawnNextGUIFrame );
            GameDriver.Click( Popup.Instance, "OK" );
        }
        finally
        {
            // Runs even after a failed assert, so the shared game is left at the main menu.
            BackToMainMenu();
        }
    }

    [Fact]
    public void AWorldMapMissionIsShownWithItsRewardsWhenThePlayerStandsOnItsRegion()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Settle2" );
            GameEntityInstancePlayerCharacterSubData player = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData;
            // Input.PressKey holds D down until ReleaseKey, so the character keeps walking until
            // it is on the world map or the wait gives up.
            Input.PressKey( KeyCode.D );
            bool isOnWorldMap = GameDriver.RunUntil( () => player.IsOnWorldMap_DoNotSetDirectly, 1200 );
            // The key is released before the assert, so a failure does not leave it held for later
            // tests.
            Input.ReleaseKey( KeyCode.D );
            Assert.True( isOnWorldMap );
            // Waits until queued cross-chunk effects and loading have finished before the arrival
            // popup is clicked.
            Assert.True( GameDriver.RunUntil( () => Game.Instance.QueuedCrossChunkEffects.Count == 0 && Game.Instance.LoadingItems <= 0, 600 ) );
            GameDriver.Click( Popup.Instance, "OK" );
            GameDriver.RunFrames( 30 );

            Mission mission = null;
            // The mission == null test short-circuits, so once one region is reached no further
            // walk is tried and the first reachable mission is kept.
            foreach ( Mission candidate in Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk().AvailableMissions )
                if ( mission == null && WalkOnWorldMapTo( player, candidate.GetRegion() ) )
                    mission = candidate;
            Assert.NotNull( mission );
            // The mission must carry at least one extra reward material or power, so that the
            // rewards label is shown.
            Assert.True( mission.AdditionalRewardMaterials.Count + mission.AdditionalRewardPowers.Count > 0 );
            // Reads each label's buffer without resetting it. The label must begin with the
            // mission's name and may have more after it.
            Assert.True( GameDriver.RunUntil( () => GameDriver.Controls( RegionDetailWindow.Instance ).OfType<ZenmevelDoubleBufferedLabel>()
                .Any( l => l.IsVisible && l.Buffer.GetStringWithoutResettingForNextUpdate().StartsWith( mission.GetMissionName( true, "" ) ) ), 60 ) );
            Assert.Contains( GameDriver.Controls( RegionDetailWindow.Instance ).OfType<ZenmevelDoubleBufferedLabel>(),
                l => l.IsVisible && l.Buffer.GetStringWithoutResettingForNextUpdate() == Language.Current.GetValue( "Rewards" ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }
}
