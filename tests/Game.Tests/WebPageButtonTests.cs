/*
 * Tests the main menu buttons that hand a web address to the system's page handler. The first test
 * requires that none of three known handlers is on PATH. It then clicks What's New and expects
 * exactly one new "Log String: " entry in UnhandledErrors.txt, and the menu must still open the
 * single player screen. The second test puts a shell script named xdg-open first on PATH that
 * writes its first argument to a file. It clicks Buy License and checks that the file holds
 * BuyLocation. Both undo their changes in finally: the error file's content and PATH.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

[Collection( "Game" )]
public class WebPageButtonTests
{
    [Fact]
    public void WhatsNewWithNoBrowserHereLogsOneErrorAndTheMenuStillTakesClicks()
    {
        GameDriver.Start();
        // The runtime hands a web address to the first of these found on PATH; none may open it here.
        foreach ( string folder in Environment.GetEnvironmentVariable( "PATH" ).Split( Path.PathSeparator ) )
            foreach ( string handler in new[] { "xdg-open", "gnome-open", "kfmclient" } )
                Assert.False( File.Exists( Path.Combine( folder, handler ) ), Path.Combine( folder, handler ) + " would open the page" );
        string file = Path.Combine( GameDriver.AppDataFolder, "UnhandledErrors.txt" );
        // Null when there was no file. Its length later skips the old content, so only this test's
        // entries are counted.
        string before = File.Exists( file ) ? File.ReadAllText( file ) : null;
        try
        {
            GameDriver.Click( MainMenu.Instance, "MainMen_btnWhatsNew" );
            GameDriver.RunFrames( 10 );
            // Exactly one match: the failed page opening is logged once, not on every frame.
            Assert.Single( Regex.Matches( File.ReadAllText( file ).Substring( before == null ? 0 : before.Length ), "Log String: " ) );
            GameDriver.Click( MainMenu.Instance, "MainMen_btnSinglePlayer" );
            Assert.NotNull( GameDriver.FindButton( MainMenu.Instance, Language.Current.GetValue( "MainMen_btnCreateNewWorld" ) ) );
        }
        finally
        {
            PlayDriver.BackToMainMenu();
            if ( before == null )
                File.Delete( file );
            else
                File.WriteAllText( file, before );
        }
    }

    [Fact]
    [System.Runtime.Versioning.SupportedOSPlatform( "linux" )]
    public void BuyLicenseHandsTheStoreAddressToTheSystemsHandlerForWebPages()
    {
        GameDriver.Start();
        // A handler of the test's own, first on PATH, only writes down the address it is handed.
        string folder = Path.Combine( GameDriver.WorkFolder, "handler" );
        string handed = Path.Combine( folder, "handed.txt" );
        Directory.CreateDirectory( folder );
        // echo writes the address followed by a newline.
        File.WriteAllText( Path.Combine( folder, "xdg-open" ), "#!/bin/sh\necho \"$1\" > '" + handed + "'\n" );
        // Read, write and execute for the owner, so the shell can run the script.
        File.SetUnixFileMode( Path.Combine( folder, "xdg-open" ), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute );
        string path = Environment.GetEnvironmentVariable( "PATH" );
        // Prepending makes this script the first xdg-open found on PATH.
        Environment.SetEnvironmentVariable( "PATH", folder + Path.PathSeparator + path );
        try
        {
            GameDriver.Click( MainMenu.Instance, "MainMen_btnSetting" );
            GameDriver.Click( SettingsMenu.Instance, "LicenseKeysAndExpansions" );
            GameDriver.Click( LicenseKeysWindow.Instance, "BuyLicense" );
            // The script runs outside the game's frames, and the trailing newline shows that echo
            // has finished writing.
            Assert.True( MultiplayerDriver.WaitFor( () => File.Exists( handed ) && File.ReadAllText( handed ).EndsWith( "\n" ), 10 ) );
            Assert.Equal( LicenseKeysWindow.Instance.BuyLocation + "\n", File.ReadAllText( handed ) );
            GameDriver.Click( LicenseKeysWindow.Instance, "ContinueTrial" );
            Assert.True( GameDriver.RunUntil( () => MainMenu.Instance.ShouldBeDrawnNextGUIFrame, 60 ) );
        }
        finally
        {
            Environment.SetEnvironmentVariable( "PATH", path );
            if ( !MainMenu.Instance.ShouldBeDrawnNextGUIFrame )
            {
                // When a window is left open, all are hidden and the main menu is shown again
                // before the outer menu.
                ZenmevelGUIManager.Instance.HideAllWindows();
                MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
            }
            GameDriver.ShowOuterMainMenu();
        }
    }
}
