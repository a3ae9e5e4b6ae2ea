/*
 * Checks that reference texts match the game's data. The first test pages through the unlock
 * digest and compares each shown entry with the unlock condition at the same index. The second
 * test gathers the multiplayer command tips and checks that each names a real command. It then
 * types every admin command into chat and expects the English refusal for a player without admin
 * rights. Both tests create a world with a random eight-character suffix so each run starts fresh.
 * TipTitles does the paging for the command tips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class ReferenceTextTests
{
    [Fact]
    public void TheUnlockDigestNamesEachUnlocksPeriodEnemyOrDepth()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Digest" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            OpenReferenceSection( ReferenceMenu.ReferenceSection.GiantEncyclopedia );
            GameDriver.Click( ButtonStartingWith( ReferenceMenu.Instance, "Ref_UnlocksDigest_Name" ) );
            Assert.True( ViewUnlocksMenu.Instance.ShouldBeDrawnNextGUIFrame );
            List<string> shown = new List<string>();
            // At most 20 pages are read. Each page's visible, drawn crafting buttons are
            // collected, and the loop stops when no forward button is shown.
            for ( int page = 0; page < 20; page++ )
            {
                GameDriver.RunFrames( 2 );
                shown.AddRange( GameDriver.Controls( ViewUnlocksMenu.Instance ).OfType<ZenmevelCraftingButton>()
                    .Distinct()
                    .Where( Button => Button.IsVisible && GameDriver.DrawnBounds( Button ).width > 0 ).Select( Button => Button.MainText ) );
                ZenmevelButton forward = GameDriver.FindButton( ViewUnlocksMenu.Instance, Language.Current.GetValue( "ViewUnlocksMenu_btnPageForward" ) );
                if ( forward == null )
                    break;
                GameDriver.Click( forward );
            }
            // The menu's list of unlocks is compared by index with the shown texts, so the page
            // order must match the list order.
            List<UnlockConditionTypeData> listed = ViewUnlocksMenu.currentUnlocks.ToList();
            GameDriver.Click( ViewUnlocksMenu.Instance, "ViewUnlocksMenu_btnClose" );

            Assert.Equal( listed.Count, shown.Count );
            // No text may appear twice, which also catches a page being read twice.
            Assert.Equal( shown.Count, shown.Distinct().Count() );
            // Each style sets one bit: 1 for time period, 2 for enemy and 4 for depth. The final 7
            // requires all three to have been checked at least once.
            int checkedStyles = 0;
            for ( int i = 0; i < shown.Count; i++ )
            {
                UnlockConditionTypeData unlock = listed[ i ];
                switch ( unlock.Style )
                {
                    case UnlockConditionStyle.DiscoverSettlementFromTimePeriod:
                        Assert.Contains( unlock.RelatedTimePeriodData.ShortName, shown[ i ] );
                        checkedStyles |= 1;
                        break;
                    case UnlockConditionStyle.KillEnemy:
                    case UnlockConditionStyle.KillEnemyOfTier:
                        Assert.Contains( unlock.NumberToKill + " " + unlock.RelatedGameEntityTypeData.Name, shown[ i ] );
                        checkedStyles |= 2;
                        break;
                    case UnlockConditionStyle.ReachDepthInRegionType:
                        Assert.Contains( unlock.DepthThatMustBeReached.ToString(), shown[ i ] );
                        // A depth unlock names its region type, or its super-region type when the
                        // region type is None.
                        Assert.Contains( unlock.RelatedRegionTypeData.Type != RegionType.None ? unlock.RelatedRegionTypeData.Name : unlock.RelatedSuperRegionTypeData.Name, shown[ i ] );
                        checkedStyles |= 4;
                        break;
                }
            }
            Assert.Equal( 7, checkedStyles );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void TheCommandTipsNameTheGamesCommandsAndEachAdminCommandAnswersWithoutAdminRightsInEnglish()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Commands" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            List<string> general = TipTitles( ReferenceMenu.ReferenceSection.Tips_MultiplayerGeneralCommands );
            List<string> admin = TipTitles( ReferenceMenu.ReferenceSection.Tips_MultiplayerAdminCommands );
            // V is pressed, and the reference menu must be closed before chat is used.
            GameDriver.PressKey( KeyCode.V );
            Assert.False( ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame );
            Assert.NotEmpty( general );
            Assert.Contains( "cmd:kick_player", admin );
            foreach ( string command in general.Concat( admin ) )
            {
                Assert.StartsWith( "cmd:", command );
                // The four characters of "cmd:" are stripped, and the rest must parse as an
                // AdminCommandType other than None.
                Assert.True( Enum.TryParse( command.Substring( 4 ), out AdminCommandType type ) && type != AdminCommandType.None, command + " is no command of the game" );
            }

            foreach ( string command in admin )
            {
                // The messages are snapshotted so the one new line after sending can be found.
                // SingleOrDefault throws if more than one line is added.
                List<TextLine> before = ZenmevelGUIManager.Instance.LocalMessages.ToList();
                GameDriver.PressKey( KeyCode.T );
                Assert.True( GameDriver.RunUntil( () => ChatPopup.Instance.ShouldBeDrawnNextGUIFrame, 30 ) );
                GameDriver.RunFrames( 30 );
                GameDriver.TypeText( command );
                GameDriver.PressKey( KeyCode.Return );
                TextLine answer = ZenmevelGUIManager.Instance.LocalMessages.Except( before ).SingleOrDefault();
                Assert.True( answer != null, command + " was not answered" );
                // The expected refusal is looked up under a key built from the command name.
                string expected = Language.Current.GetValue( "CmdResponse_" + command.Substring( 4 ) + "_Failure_NoAdminRights" );
                Assert.EndsWith( expected, answer.DrawnText );
                Assert.DoesNotContain( "MISSING LOCALIZATION", answer.DrawnText );
            }
        }
        finally
        {
            BackToMainMenu();
        }
    }

    /// <summary>
    /// The reference opened afresh, Tips and Advice, the tips section; the first word of each
    /// tip's title on every page.
    /// </summary>
    private static List<string> TipTitles( ReferenceMenu.ReferenceSection Section )
    {
        OpenReferenceSection( ReferenceMenu.ReferenceSection.GiantEncyclopedia );
        // The reference is entered through its section titles: first Tips and Advice, then the
        // requested tips section.
        GameDriver.Click( ButtonStartingWithText( ReferenceMenu.Instance, ReferenceMenu.ReferenceSectionData.Lookup[ (int)ReferenceMenu.ReferenceSection.TipsAndAdvice ].SectionTitle ) );
        GameDriver.Click( ButtonStartingWithText( ReferenceMenu.Instance, ReferenceMenu.ReferenceSectionData.Lookup[ (int)Section ].SectionTitle ) );
        List<string> titles = new List<string>();
        // At most 10 pages are read. Only visible, drawn buttons whose text starts with "cmd:"
        // count, and only the text up to the first space or line break is kept.
        for ( int page = 0; page < 10; page++ )
        {
            GameDriver.RunFrames( 2 );
            titles.AddRange( GameDriver.Controls( ReferenceMenu.Instance ).OfType<ZenmevelButton>()
                .Distinct()
                .Where( Button => Button.IsVisible && GameDriver.DrawnBounds( Button ).width > 0 && Button.GetText().StartsWith( "cmd:" ) )
                .Select( Button => Button.GetText().Split( ' ', '\n' )[ 0 ] ) );
            ZenmevelButton forward = GameDriver.FindButton( ReferenceMenu.Instance, Language.Current.GetValue( "ReferenceMen_btnPageForward" ) );
            if ( forward == null )
                break;
            GameDriver.Click( forward );
        }
        return titles;
    }
}
