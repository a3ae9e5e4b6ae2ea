using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;

[Collection( "Game" )]
public class MultiplayerTests
{
    [Fact]
    public void TheTrialMenuRefusesAndATrialClientFindsTheLanServerWhichRefusesIt()
    {
        GameDriver.Start();
        GameDriver.CreateWorld( "Hosted" );
        GameDriver.ReturnToMainMenu();
        string serverFolder = Path.Combine( GameDriver.WorkFolder, "server" );
        GameDriver.CopyFolder( Path.Combine( GameDriver.RepositoryRoot, "RuntimeData" ), Path.Combine( serverFolder, "RuntimeData" ) );
        GameDriver.CopyFolder( Path.Combine( "RuntimeData", "Worlds", "Hosted" ), Path.Combine( serverFolder, "RuntimeData", "Worlds", "Hosted" ) );
        StringBuilder serverOutput = new StringBuilder();
        Process server = StartServer( serverFolder, "Hosted", serverOutput );
        try
        {
            while ( GameDriver.FindButton( MainMenu.Instance, Language.Current.GetValue( "MainMen_btnMultiPlayer" ) ) == null )
                GameDriver.Click( MainMenu.Instance, "MainMen_btnBackToMainMenu" );
            GameDriver.Click( MainMenu.Instance, "MainMen_btnMultiPlayer" );
            foreach ( string button in new[] { "MainMen_btnMultiPlayerServerDirectConnect", "MainMen_btnMultiPlayerServerOnLAN" } )
            {
                GameDriver.Click( MainMenu.Instance, button );
                Assert.Equal( Language.Current.GetValue( "NoMultiplayerInTrialMode_Header" ), Popup.Instance.ToolbarText );
                GameDriver.Click( Popup.Instance, "OK" );
            }
            // What the LAN button opens past its trial check:
            MainMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
            FindLANGameWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
            GameDriver.RunFrames( 2 );
            ZenmevelButtonToggleSet<IPAddress> found = (ZenmevelButtonToggleSet<IPAddress>)GameDriver.Controls( FindLANGameWindow.Instance ).Find( c => c is ZenmevelButtonToggleSet<IPAddress> );
            Assert.True( WaitFor( () =>
            {
                if ( !NetworkClientWrapper.Instance.IsDiscovering )
                    GameDriver.Click( FindLANGameWindow.Instance, "TryAgain" );
                return found.GetItems().Count > 0;
            }, 90 ), "no server found; server output:\n" + serverOutput );
            Assert.Equal( IPAddress.Loopback, found.GetItems()[0] );

            GameDriver.Click( FindLANGameWindow.Instance, "Connect" );
            Assert.True( ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame );
            string refused = Language.Current.GetValue( "MessageToShowFor_C_NotifyOfRefusedLoginDueToTrialPlayer" );
            Assert.True( WaitFor( () => StatusText() == refused, 20 ), "status: " + StatusText() );
            Assert.Equal( ProcessMode.SinglePlayer, Game.Instance.ProcessMode );
            Assert.False( NetworkClientWrapper.Instance.IsClientRunning );
            Assert.False( server.HasExited );
            Assert.False( File.Exists( Path.Combine( serverFolder, "appdata", "Zenmevel", "UnhandledErrors.txt" ) ) );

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
            // What the Direct Connect button opens past its trial check:
            MainMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
            DirectConnectWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
            GameDriver.RunFrames( 2 );
            GameDriver.Click( GameDriver.Controls( DirectConnectWindow.Instance ).Find( c => c is ZenmevelTextbox ) );
            for ( int i = 0; i < 30; i++ )
                GameDriver.PressKey( UnityEngine.KeyCode.Backspace );
            GameDriver.TypeText( "127.0.0.1" );
            GameDriver.Click( DirectConnectWindow.Instance, "Connect" );
            Assert.Equal( Language.Current.GetValue( "Connecting" ), StatusText() );

            Assert.True( WaitFor( () => Popup.Instance.ShouldBeDrawnNextGUIFrame, 30 ) );
            Assert.Equal( Language.Current.GetValue( "ConnectionFailedT" ), Popup.Instance.ToolbarText );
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

    private static Process StartServer( string Folder, string World, StringBuilder Output )
    {
        ProcessStartInfo start = new ProcessStartInfo( "dotnet" );
        start.ArgumentList.Add( typeof( Program ).Assembly.Location );
        foreach ( string argument in new[] { "-server", "-world", World } )
            start.ArgumentList.Add( argument );
        start.WorkingDirectory = Folder;
        start.Environment["XDG_DATA_HOME"] = Path.Combine( Folder, "appdata" );
        start.UseShellExecute = false;
        start.RedirectStandardOutput = true;
        start.RedirectStandardError = true;
        Process process = Process.Start( start );
        process.OutputDataReceived += ( sender, e ) => { lock ( Output ) Output.AppendLine( e.Data ); };
        process.ErrorDataReceived += ( sender, e ) => { lock ( Output ) Output.AppendLine( e.Data ); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        return process;
    }

    private static string StatusText()
    {
        return ( (ZenmevelLabel)GameDriver.Controls( ConnectionStatusWindow.Instance ).Find( c => c is ZenmevelLabel ) ).GetText();
    }

    private static bool WaitFor( Func<bool> Condition, double Seconds )
    {
        Stopwatch clock = Stopwatch.StartNew();
        while ( !Condition() )
        {
            if ( clock.Elapsed.TotalSeconds > Seconds )
                return false;
            GameDriver.RunFrames( 1 );
            Thread.Sleep( 10 );
        }
        return true;
    }

    private static void BackToMainMenu()
    {
        if ( NetworkClientWrapper.Instance.IsClientRunning || NetworkClientWrapper.Instance.IsDiscovering )
            NetworkClientWrapper.Instance.ShutDown( false );
        if ( !MainMenu.Instance.ShouldBeDrawnNextGUIFrame )
        {
            ZenmevelGUIManager.Instance.HideAllWindows();
            MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        }
    }
}
