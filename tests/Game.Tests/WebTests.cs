/*
 * Tests the game's web calls against LocalServer, which listens on a free loopback port and
 * records every request. It serves a given update list, one host advertisement line and, when
 * asked, update packages. Each test points Game.WebServerAddress at it and calls CheckForUpdates.
 * It then follows the main menu's updates button, UpdaterLaunchWindow, UpdateProgress and
 * FindInternetGames. In finally it restores the default address and clears both update lists.
 * Another test makes a popup's callback throw and checks the error is logged once. WaitFor
 * advances one frame at a time with 5 ms pauses, up to 20 seconds, because server answers arrive
 * on other threads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

[Collection( "Game" )]
public class WebTests
{
    [Fact]
    public void UpdatesAndInternetGamesShowTheirServerFailureAndReadALocalServer()
    {
        GameDriver.Start();
        string defaultAddress = Game.WebServerAddress;
        // The default address is on loopback, where nothing answers at start-up.
        Assert.StartsWith( "http://127.0.0.1:", defaultAddress );
        Assert.True( Game.LoadedUpdateWWWErrors > 0 ); // start-up's check found nothing at the default address
        BackToTheOuterMenu();
        // Packages are not served, so the update download gets 404. Of the two listed versions,
        // the B-prefixed one is counted as beta and the other as official.
        using ( LocalServer server = new LocalServer( "<updates><update>1001|v1001</update><update>B1002|b1002</update></updates>", false ) )
        try
        {
            Game.WebServerAddress = server.Address;
            Game.Instance.CheckForUpdates( MainCameraLogic.Instance );
            ZenmevelButton updates = null;
            // The lambda stores the found button in updates, so it can be used once the wait
            // succeeds.
            Assert.True( WaitFor( () => ( updates = FindButtonStartingWith( MainMenu.Instance, Language.FoundUpdates ) ) != null ) );
            Assert.Contains( "1 " + Language.Official, updates.GetText() );
            Assert.Contains( "1 " + Language.Beta, updates.GetText() );
            GameDriver.RunFrames( 5 );
            GameDriver.Click( updates );
            Assert.True( UpdaterLaunchWindow.Instance.ShouldBeDrawnNextGUIFrame );
            GameDriver.Click( UpdaterLaunchWindow.Instance, "UpdateLaunchDownload" );
            Assert.True( WaitFor( () => Popup.Instance.ShouldBeDrawnNextGUIFrame ) );
            Assert.Equal( Language.Current.GetValue( "UpdateDownloadFailed" ), Popup.Instance.ToolbarText );
            // Only one package request was made before the download failed.
            Assert.Single( server.Requests.FindAll( r => r.StartsWith( "GET /updates/" ) ) );
            GameDriver.Click( Popup.Instance, "OK" );
            GameDriver.Click( UpdateProgress.Instance, "Cancel" );
            Assert.True( MainMenu.Instance.ShouldBeDrawnNextGUIFrame );

            GameDriver.Click( MainMenu.Instance, "MainMen_btnMultiPlayer" );
            GameDriver.Click( MainMenu.Instance, "MainMen_btnMultiPlayerServerOnInternet" );
            Assert.Equal( Language.Current.GetValue( "NoMultiplayerInTrialMode_Header" ), Popup.Instance.ToolbarText );
            GameDriver.Click( Popup.Instance, "OK" );
            // The trial refuses the button; what it opens past that check:
            MainMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
            FindInternetGames.Instance.ShouldBeDrawnNextGUIFrame = true;
            // The grid must show the advertised server's name and "1/8" from the served line.
            Assert.True( WaitFor( () => GridTexts( FindInternetGames.Instance ).Contains( "Local test server" ) ) );
            Assert.Contains( "1/8", GridTexts( FindInternetGames.Instance ) );
            // The request body starts with the service name sent to MainTarget.aspx.
            Assert.Contains( server.Requests, r => r.StartsWith( "POST /MainTarget.aspx ServiceName=AVWWGetRecentHostAdvertisements&" ) );
            GameDriver.Click( FindInternetGames.Instance, "Back" );

            // Back at the default address, the next check must fail: the error count rises, the
            // latest local message says "refused", and no official update is kept.
            Game.WebServerAddress = defaultAddress;
            int errors = Game.LoadedUpdateWWWErrors;
            Game.Instance.CheckForUpdates( MainCameraLogic.Instance );
            Assert.True( WaitFor( () => Game.LoadedUpdateWWWErrors > errors ) );
            Assert.Contains( "refused", ZenmevelGUIManager.Instance.LocalMessages[0].DrawnText );
            Assert.Empty( Game.Instance.OfficialUpdates );
            MainMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
            FindInternetGames.Instance.ShouldBeDrawnNextGUIFrame = true;
            // Reopening the games list with no server answering shows the generic web service
            // error popup.
            Assert.True( WaitFor( () => Popup.Instance.ShouldBeDrawnNextGUIFrame ) );
            Assert.Equal( Language.Current.GetValue( "GenericInternetWebServiceErrorHeader" ), Popup.Instance.ToolbarText );
            GameDriver.Click( Popup.Instance, "OK" );
            GameDriver.Click( FindInternetGames.Instance, "Back" );
            Assert.True( MainMenu.Instance.ShouldBeDrawnNextGUIFrame );
        }
        finally
        {
            Game.WebServerAddress = defaultAddress;
            Game.Instance.OfficialUpdates.Clear();
            Game.Instance.BetaUpdates.Clear();
            if ( !MainMenu.Instance.ShouldBeDrawnNextGUIFrame )
            {
                ZenmevelGUIManager.Instance.HideAllWindows();
                MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
            }
            BackToTheOuterMenu();
        }
    }

    [Fact]
    public void WithThreeUpdatePackagesOfferedAllThreeAreDownloaded()
    {
        GameDriver.Start();
        string defaultAddress = Game.WebServerAddress;
        // Here packages are served, and each GET under /updates/ answers "package " plus the last
        // path segment.
        using ( LocalServer server = new LocalServer( "<updates><update>1001|v1001</update><update>1002|v1002</update><update>1003|v1003</update></updates>", true ) )
        try
        {
            Game.WebServerAddress = server.Address;
            Game.Instance.CheckForUpdates( MainCameraLogic.Instance );
            ZenmevelButton updates = null;
            // Waits for all three versions to be counted, not just for the button to appear.
            Assert.True( WaitFor( () => ( updates = FindButtonStartingWith( MainMenu.Instance, Language.FoundUpdates ) ) != null && updates.GetText().Contains( "3 " + Language.Official ) ) );
            GameDriver.RunFrames( 5 );
            GameDriver.Click( updates );
            GameDriver.Click( UpdaterLaunchWindow.Instance, "UpdateLaunchDownload" );

            string updatesFolder = Path.Combine( GameDriver.AppDataFolder, "updates" );
            List<string> counts = new List<string>();
            Assert.True( WaitFor( () =>
            {
                // Takes the first "n / m" in the progress label, or "" when there is none.
                string count = Regex.Match( GameDriver.Controls( UpdateProgress.Instance ).OfType<ZenmevelLabel>().First().GetText(), @"\d+ / \d+" ).Value;
                // A count is recorded only while the window is drawn and only when it differs from
                // the last one recorded, so each step is listed once.
                if ( UpdateProgress.Instance.ShouldBeDrawnNextGUIFrame && count != "" && ( counts.Count == 0 || counts[ counts.Count - 1 ] != count ) )
                    counts.Add( count );
                return File.Exists( Path.Combine( updatesFolder, "updatelist.txt" ) );
            } ), "requests: " + string.Join( ", ", server.Requests ) );
            // "2 / 3" must be seen on the way, and every count must have a total of 3.
            Assert.Contains( "2 / 3", counts );
            Assert.All( counts, Count => Assert.EndsWith( " / 3", Count ) );
            Assert.Equal( 3, server.Requests.FindAll( r => r.StartsWith( "GET /updates/" ) ).Count );
            // The list file joins the version numbers with spaces.
            Assert.Equal( "1001 1002 1003", File.ReadAllText( Path.Combine( updatesFolder, "updatelist.txt" ) ) );
            foreach ( string version in new[] { "1001", "1002", "1003" } )
                Assert.Equal( "package v" + version, File.ReadAllText( Path.Combine( updatesFolder, version + ".txt" ) ) );
        }
        finally
        {
            Game.WebServerAddress = defaultAddress;
            Game.Instance.OfficialUpdates.Clear();
            Game.Instance.BetaUpdates.Clear();
            ZenmevelGUIManager.Instance.HideAllWindows();
            MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
            GameDriver.ShowOuterMainMenu();
        }
    }

    [Fact]
    public void AnExceptionInAFrameIsWrittenOnceToUnhandledErrorsAndTheGameGoesOn()
    {
        GameDriver.Start();
        string file = Path.Combine( GameDriver.AppDataFolder, "UnhandledErrors.txt" );
        string before = File.Exists( file ) ? File.ReadAllText( file ) : null;
        try
        {
            int calls = 0;
            // Only the first OK throws; calls counts each time the callback runs.
            Popup.Instance.Show( "Test", "The first OK fails.", false, OptOutType.None, () =>
            {
                if ( calls++ == 0 )
                    throw new InvalidOperationException( "fault raised by the web test" );
            } );
            // After a popup of another size (the update test's) this one is first drawn where that
            // one stood, and moves to its own place the frame after.
            GameDriver.RunFrames( 2 );
            GameDriver.Click( Popup.Instance, "OK" );
            GameDriver.RunFrames( 10 );
            string written = File.ReadAllText( file ).Substring( before == null ? 0 : before.Length );
            // The exception is written to the file once.
            Assert.Single( Regex.Matches( written, "fault raised by the web test" ) );
            GameDriver.Click( Popup.Instance, "OK" );
            // The second OK runs the callback again without throwing, and the popup closes back to
            // the main menu.
            Assert.Equal( 2, calls );
            Assert.False( Popup.Instance.ShouldBeDrawnNextGUIFrame );
            Assert.True( MainMenu.Instance.ShouldBeDrawnNextGUIFrame );
        }
        finally
        {
            // Closes the popup even when the second click did not, then restores or deletes the
            // error file.
            Popup.Instance.Close();
            if ( before == null )
                File.Delete( file );
            else
                File.WriteAllText( file, before );
        }
    }

    private static void BackToTheOuterMenu()
    {
        ZenmevelButton back;
        GameDriver.RunFrames( 2 );
        // Clicks the visible back button at most three times, stopping once it is gone.
        for ( int i = 0; i < 3 && ( back = GameDriver.FindButton( MainMenu.Instance, Language.Current.GetValue( "MainMen_btnBackToMainMenu" ) ) ) != null; i++ )
            GameDriver.Click( back );
    }

    private static bool WaitFor( Func<bool> Condition )
    {
        // The 20 second limit is wall-clock time, not a frame count.
        Stopwatch clock = Stopwatch.StartNew();
        while ( !Condition() )
        {
            if ( clock.Elapsed.TotalSeconds > 20 )
                return false;
            GameDriver.RunFrames( 1 );
            Thread.Sleep( 5 );
        }
        return true;
    }

    private static ZenmevelButton FindButtonStartingWith( AbstractZenmevelWindow Window, string Text )
    {
        foreach ( AbstractZenmevelControl control in GameDriver.Controls( Window ) )
            if ( control is ZenmevelButton button && button.IsVisible && button.GetText().StartsWith( Text ) )
                return button;
        return null;
    }

    private static List<string> GridTexts( AbstractZenmevelWindow Window )
    {
        List<string> texts = new List<string>();
        // Collects every cell text of every grid in the window, in row order.
        foreach ( AbstractZenmevelControl control in GameDriver.Controls( Window ) )
            if ( control is ZenmevelGrid grid )
                foreach ( ZenmevelGridRow row in grid.Rows )
                    foreach ( ZenmevelGridCell cell in row.Cells )
                        texts.Add( cell.Text );
        return texts;
    }

    /// <summary>
    /// Answers on a free port of 127.0.0.1 as the game's servers would: the given version list, one
    /// host advertisement, each version's package under /updates/ where packages are found, and "not
    /// found" for anything else (so an update download fails where they are not).
    /// </summary>
    private sealed class LocalServer : IDisposable
    {
        /// <summary>
        /// Ends with "/", as HttpListener requires of a prefix.
        /// </summary>
        public readonly string Address;
        /// <summary>
        /// Written by Serve's task and read by tests, so every access is under its lock.
        /// </summary>
        private readonly List<string> requests = new List<string>();
        private readonly HttpListener listener = new HttpListener();
        private readonly string updateList;
        private readonly bool packagesFound;

        public LocalServer( string UpdateList, bool PackagesFound )
        {
            updateList = UpdateList;
            packagesFound = PackagesFound;
            // Port 0 lets the system pick a free port. The probe is stopped and the HttpListener
            // then takes that port.
            TcpListener probe = new TcpListener( IPAddress.Loopback, 0 );
            probe.Start();
            Address = "http://127.0.0.1:" + ( (IPEndPoint)probe.LocalEndpoint ).Port + "/";
            probe.Stop();
            listener.Prefixes.Add( Address );
            listener.Start();
            // Serve runs on its own task until Dispose closes the listener.
            Task.Run( Serve );
        }

        /// <summary>
        /// Returns a copy, so callers can search it while new requests are still being added.
        /// </summary>
        public List<string> Requests { get { lock ( requests ) return new List<string>( requests ); } }

        private async Task Serve()
        {
            try
            {
                while ( true )
                {
                    HttpListenerContext context = await listener.GetContextAsync();
                    string path = context.Request.Url.AbsolutePath;
                    lock ( requests )
                        requests.Add( context.Request.HttpMethod + " " + path + " " + new StreamReader( context.Request.InputStream ).ReadToEnd() );
                    // Any other path, including /updates/ when packages are not served, gets an
                    // empty 404.
                    string body = path == "/AVWWUpdatesList.xml" ? updateList
                        : path == "/MainTarget.aspx" ? "2130706433|1000|1|8|3|2|5|10|Local test server|18000\n"
                        : packagesFound && path.StartsWith( "/updates/" ) ? "package " + path.Substring( path.LastIndexOf( '/' ) + 1 ) : null;
                    context.Response.StatusCode = body == null ? 404 : 200;
                    byte[] bytes = Encoding.UTF8.GetBytes( body ?? "" );
                    context.Response.OutputStream.Write( bytes, 0, bytes.Length );
                    context.Response.Close();
                }
            }
            catch ( Exception )
            {
                // the listener was closed
            }
        }

        public void Dispose()
        {
            // Closing the listener stops Serve's loop.
            listener.Close();
        }
    }
}
