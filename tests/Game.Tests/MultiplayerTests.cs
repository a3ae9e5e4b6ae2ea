/*
 * Drives the client through multiplayer scenarios against a real server process on the same
 * machine. The first test checks that trial mode blocks both multiplayer menu entries and that a
 * server found by LAN discovery refuses a trial client. The second test connects to a port with no
 * listener and expects the failure popup. The third test joins as a licensed client, moves, chats
 * and then kills the server to see the disconnect popup. SavedX reads the server's saved world
 * file, so the movement checks compare the client's view with what the server has stored.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using Xunit;
using static MultiplayerDriver;

[Collection( "Game" )]
public class MultiplayerTests
{
    [Fact]
    public void TheTrialMenuRefusesAndATrialClientFindsTheLanServerWhichRefusesIt()
    {
        GameDriver.Start();
        StringBuilder serverOutput = new StringBuilder();
        Process server = HostNewWorld( "Hosted", serverOutput );
        try
        {
            // The main menu may be showing a submenu, so Back is clicked until the multiplayer
            // button is found.
            while ( GameDriver.FindButton( MainMenu.Instance, Language.Current.GetValue( "MainMen_btnMultiPlayer" ) ) == null )
                GameDriver.Click( MainMenu.Instance, "MainMen_btnBackToMainMenu" );
            GameDriver.Click( MainMenu.Instance, "MainMen_btnMultiPlayer" );
            // Both entries must show the trial refusal popup, and each popup is closed before the
            // next button is tried.
            foreach ( string button in new[] { "MainMen_btnMultiPlayerServerDirectConnect", "MainMen_btnMultiPlayerServerOnLAN" } )
            {
                GameDriver.Click( MainMenu.Instance, button );
                Assert.Equal( Language.Current.GetValue( "NoMultiplayerInTrialMode_Header" ), Popup.Instance.ToolbarText );
                GameDriver.Click( Popup.Instance, "OK" );
            }
            // What the LAN button opens past its trial check:
            MainMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
            FindLANGameWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
            // Two frames let the window lay out its controls before they are searched for the list
            // of found servers.
            GameDriver.RunFrames( 2 );
            ZenmevelButtonToggleSet<IPAddress> found = (ZenmevelButtonToggleSet<IPAddress>)GameDriver.Controls( FindLANGameWindow.Instance ).Find( c => c is ZenmevelButtonToggleSet<IPAddress> );
            Assert.True( WaitFor( () =>
            {
                // Discovery runs in rounds, so TryAgain starts a new round whenever the last one
                // has ended, until an address appears or the wait runs out.
                if ( !NetworkClientWrapper.Instance.IsDiscovering )
                    GameDriver.Click( FindLANGameWindow.Instance, "TryAgain" );
                return found.GetItems().Count > 0;
            }, 90 ), "no server found; server output:\n" + serverOutput );
            // The server runs on this machine, so the first address found must be loopback.
            Assert.Equal( IPAddress.Loopback, found.GetItems()[0] );

            GameDriver.Click( FindLANGameWindow.Instance, "Connect" );
            Assert.True( ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame );
            string refused = Language.Current.GetValue( "MessageToShowFor_C_NotifyOfRefusedLoginDueToTrialPlayer" );
            // Once refused, the client must be back in single-player mode with its network client
            // stopped. The server must still be running, and no UnhandledErrors.txt may appear in
            // the server's app data folder.
            Assert.True( WaitFor( () => StatusText() == refused, 20 ), "status: " + StatusText() );
            Assert.Equal( ProcessMode.SinglePlayer, Game.Instance.ProcessMode );
            Assert.False( NetworkClientWrapper.Instance.IsClientRunning );
            Assert.False( server.HasExited );
            Assert.False( File.Exists( Path.Combine( GameDriver.WorkFolder, "Hosted", "appdata", "Zenmevel", "UnhandledErrors.txt" ) ) );

            // Cancel leaves the status window for a multiplayer submenu, and Back then returns to
            // the top of the main menu.
            GameDriver.Click( ConnectionStatusWindow.Instance, "Cancel" );
            GameDriver.Click( MainMenu.Instance, "MainMen_btnBackToMainMenu" );
            Assert.True( MainMenu.Instance.ShouldBeDrawnNextGUIFrame );
        }
        finally
        {
            server.Kill( true );
            server.WaitForExit();
            BackToMainMenu();
        }
    }

    [Fact]
    public void DirectConnectToAPortWhereNothingListensEndsInTheFailureMessage()
    {
        GameDriver.Start();
        try
        {
            // No server is hosted in this test, so nothing listens on the configured port.
            ConnectDirectlyToThisMachine();
            Assert.Equal( Language.Current.GetValue( "Connecting" ), StatusText() );

            Assert.True( WaitFor( () => Popup.Instance.ShouldBeDrawnNextGUIFrame, 60 ) );
            Assert.Equal( Language.Current.GetValue( "ConnectionFailedT" ), Popup.Instance.ToolbarText );
            // The failure popup replaces the connection status window rather than drawing over it.
            Assert.False( ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame );
            GameDriver.RunFrames( 5 ); // the OK button is clicked where this popup drew it, not an earlier one
            GameDriver.Click( Popup.Instance, "OK" );
            Assert.True( MainMenu.Instance.ShouldBeDrawnNextGUIFrame );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void ALicensedClientJoinsTheServerMovesChatsAndIsToldWhenTheServerIsGone()
    {
        GameDriver.Start();
        StringBuilder serverOutput = new StringBuilder();
        Process server = HostNewWorld( "Together", serverOutput );
        // This is the server's own save of the world, in the work folder under the name
        // HostNewWorld was given. SavedX reads it.
        string savedWorld = Path.Combine( GameDriver.WorkFolder, "Together", "RuntimeData", "Worlds", "Together", "world.dat" );
        try
        {
            string started = string.Format( Language.Current.GetValue( "ServerStarted" ), Game.Instance.GameSettings.NetworkPort );
            Assert.True( WaitFor( () => Said( serverOutput, started ), 60 ), "server output:\n" + serverOutput );
            // As a licensed player would be, in this test process only:
            Game.Instance.LocalCustomerID = 1;
            ConnectDirectlyToThisMachine();

            JoinAsNewPlayer( "Guest", serverOutput );
            Assert.Equal( ProcessMode.MultiplayerClient, Game.Instance.ProcessMode );
            string name = Game.Instance.LocalPlayerAccount.GetNameForShowingToOtherPlayers();
            // The server's console announces the player under the same name the client shows to
            // other players.
            Assert.True( Said( serverOutput, string.Format( Language.Current.GetValue( "PlayerConnected" ), name ) ), "server output:\n" + serverOutput );

            GameEntity character = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
            // Sixty frames let the arrival settle. A hint popup that has come up by then is closed
            // so it does not swallow the movement keys.
            GameDriver.RunFrames( 60 );
            if ( Popup.Instance.ShouldBeDrawnNextGUIFrame )
                GameDriver.Click( Popup.Instance, "OK" );
            int arrivedX = character.CurrentLocation.X;
            // The server's save must place the character within 20 pixels of where the client sees
            // it, which shows the server holds this character.
            Assert.True( WaitFor( () => Math.Abs( SavedX( savedWorld, character.PrimaryKeyID ) - arrivedX ) < 20, 20 ), "the server's world does not hold the character at " + arrivedX );
            // Inward is +1 when the world map lies to the left, so walking right with D leads away
            // from the map edge. Multiplying a change in X by inward makes progress in that
            // direction positive. For example, with arrivedX 500 and inward -1, X 380 gives (380 -
            // 500) * -1 = 120, which is over 100.
            int inward = character.CurrentChunk.Metadata.IsWorldMapOnLeft ? 1 : -1;
            UnityEngine.KeyCode key = inward > 0 ? UnityEngine.KeyCode.D : UnityEngine.KeyCode.A;
            UnityEngine.Input.PressKey( key );
            // The client-side wait only bounds how long the key is held. Its result is not
            // asserted, because the check that counts is the server's saved X on the next line.
            WaitFor( () => ( character.CurrentLocation.X - arrivedX ) * inward > 100, 5 );
            UnityEngine.Input.ReleaseKey( key );
            Assert.True( WaitFor( () => ( SavedX( savedWorld, character.PrimaryKeyID ) - arrivedX ) * inward > 100, 20 ), "the character did not move in the server's world: " + arrivedX + " " + character.CurrentLocation.X + " " + SavedX( savedWorld, character.PrimaryKeyID ) );

            // T opens the chat popup, and 25 frames pass before typing so the text box takes the
            // keystrokes.
            GameDriver.PressKey( UnityEngine.KeyCode.T );
            Assert.True( ChatPopup.Instance.ShouldBeDrawnNextGUIFrame );
            GameDriver.RunFrames( 25 );
            GameDriver.TypeText( "hello everyone" );
            GameDriver.Click( ChatPopup.Instance, "Send" );
            // The server logs the chat line as the sender's name, a colour tag and the text. The
            // client must also get the line back as a local message.
            Assert.True( WaitFor( () => Said( serverOutput, name + ": [#ffffff]hello everyone" ), 20 ), "server output:\n" + serverOutput );
            Assert.True( WaitFor( () => ZenmevelGUIManager.Instance.LocalMessages.Exists( line => line.DrawnText.EndsWith( "hello everyone" ) ), 20 ) );

            // Killing the server mid-session must bring up the Disconnected popup and drop the
            // client back to single-player mode.
            server.Kill( true );
            string disconnected = Language.Current.GetValue( "DisconnectedT" );
            Assert.True( WaitFor( () => Popup.Instance.ShouldBeDrawnNextGUIFrame && Popup.Instance.ToolbarText == disconnected, 60 ) );
            Assert.Equal( ProcessMode.SinglePlayer, Game.Instance.ProcessMode );
            GameDriver.RunFrames( 5 );
            GameDriver.Click( Popup.Instance, "OK" );
            Assert.True( GameDriver.RunUntil( () => MainMenu.Instance.ShouldBeDrawnNextGUIFrame, 120 ) );
        }
        finally
        {
            Game.Instance.LocalCustomerID = -1;
            server.Kill( true );
            server.WaitForExit();
            BackToMainMenu();
        }
    }

    /// <summary>
    /// Where the server's last world save puts the entity of the account named Guest: the saved
    /// account line holds the name, then the entity's id followed by its X; -1 while none is saved.
    /// </summary>
    private static int SavedX( string WorldFile, long EntityID )
    {
        // An IOException, for example while the file is missing or being written, yields -1. The
        // callers' waits then simply retry.
        try
        {
            foreach ( string line in File.ReadAllLines( WorldFile ) )
            {
                // Each line is split on commas. For example, "Guest,12,340" gives name 0 and id 1,
                // so fields[2] returns 340.
                string[] fields = line.Split( ',' );
                int name = Array.IndexOf( fields, "Guest" );
                // The id is searched for only from the name's position onward, so an equal number
                // earlier on the line is not taken.
                int id = name < 0 ? -1 : Array.IndexOf( fields, EntityID.ToString(), name );
                int x;
                if ( id > 0 && id + 1 < fields.Length && int.TryParse( fields[ id + 1 ], out x ) )
                    return x;
            }
        }
        catch ( IOException )
        {
        }
        return -1;
    }
}
