using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

[Collection( "Game" )]
public class UpdateDownloadTests
{
    [Fact]
    public void WithThreeUpdatePackagesOfferedAllThreeAreDownloaded()
    {
        GameDriver.Start();
        string defaultAddress = Game.WebServerAddress;
        using ( UpdateServer server = new UpdateServer() )
        try
        {
            Game.WebServerAddress = server.Address;
            Game.Instance.CheckForUpdates( MainCameraLogic.Instance );
            ZenmevelButton updates = null;
            Assert.True( WaitFor( () => ( updates = FindButtonStartingWith( MainMenu.Instance, Language.FoundUpdates ) ) != null && updates.GetText().Contains( "3 " + Language.Official ) ) );
            GameDriver.RunFrames( 5 );
            GameDriver.Click( updates );
            GameDriver.Click( UpdaterLaunchWindow.Instance, "UpdateLaunchDownload" );

            string updatesFolder = Path.Combine( GameDriver.AppDataFolder, "updates" );
            Assert.True( WaitFor( () => File.Exists( Path.Combine( updatesFolder, "updatelist.txt" ) ) ), "requests: " + string.Join( ", ", server.Requests ) );
            Assert.Equal( 3, server.Requests.FindAll( r => r.StartsWith( "GET /updates/" ) ).Count );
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

    private static bool WaitFor( Func<bool> Condition )
    {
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

    /// <summary>
    /// Answers on a free port of 127.0.0.1 as the game's update server would: a list of three
    /// official versions, and each version's package under /updates/.
    /// </summary>
    private sealed class UpdateServer : IDisposable
    {
        public readonly string Address;
        private readonly List<string> requests = new List<string>();
        private readonly HttpListener listener = new HttpListener();

        public UpdateServer()
        {
            TcpListener probe = new TcpListener( IPAddress.Loopback, 0 );
            probe.Start();
            Address = "http://127.0.0.1:" + ( (IPEndPoint)probe.LocalEndpoint ).Port + "/";
            probe.Stop();
            listener.Prefixes.Add( Address );
            listener.Start();
            Task.Run( Serve );
        }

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
                        requests.Add( context.Request.HttpMethod + " " + path );
                    string body = path == "/AVWWUpdatesList.xml" ? "<updates><update>1001|v1001</update><update>1002|v1002</update><update>1003|v1003</update></updates>"
                        : path.StartsWith( "/updates/" ) ? "package " + path.Substring( path.LastIndexOf( '/' ) + 1 ) : null;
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
            listener.Close();
        }
    }
}
