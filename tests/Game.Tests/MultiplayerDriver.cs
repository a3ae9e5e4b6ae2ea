using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using Xunit;

/// <summary>
/// What the multiplayer tests share: a server process hosting a world made here, the direct
/// connection to it, joining under a name, waits in real time, and the way back to the main menu.
/// </summary>
public static class MultiplayerDriver
{
    public static bool Said( StringBuilder Output, string Text )
    {
        lock ( Output )
            return Output.ToString().Contains( Text );
    }

    /// <summary>
    /// Creates the world here, then starts a server process on a copy of it in a folder of its own.
    /// </summary>
    public static Process HostNewWorld( string World, StringBuilder Output )
    {
        GameDriver.CreateWorld( World );
        GameDriver.ReturnToMainMenu();
        string serverFolder = Path.Combine( GameDriver.WorkFolder, World );
        GameDriver.CopyFolder( Path.Combine( GameDriver.RepositoryRoot, "RuntimeData" ), Path.Combine( serverFolder, "RuntimeData" ) );
        GameDriver.CopyFolder( Path.Combine( "RuntimeData", "Worlds", World ), Path.Combine( serverFolder, "RuntimeData", "Worlds", World ) );
        return StartServer( serverFolder, World, Output );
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

    /// <summary>
    /// What the Direct Connect button opens past its trial check, the address typed over the one
    /// shown, then Connect.
    /// </summary>
    public static void ConnectDirectlyToThisMachine()
    {
        MainMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
        DirectConnectWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        GameDriver.RunFrames( 2 );
        GameDriver.Click( GameDriver.Controls( DirectConnectWindow.Instance ).Find( c => c is ZenmevelTextbox ) );
        for ( int i = 0; i < 30; i++ )
            GameDriver.PressKey( UnityEngine.KeyCode.Backspace );
        GameDriver.TypeText( "127.0.0.1" );
        GameDriver.Click( DirectConnectWindow.Instance, "Connect" );
    }

    /// <summary>
    /// Once connected for the first time: the name typed over the one offered, Create New, then the
    /// centre character of the picker, until it stands in its chunk.
    /// </summary>
    public static void JoinAsNewPlayer( string Name, StringBuilder ServerOutput )
    {
        Assert.True( WaitFor( () => ChangeUsernamePopup.Instance.ShouldBeDrawnNextGUIFrame, 30 ), "server output:\n" + ServerOutput );
        GameDriver.RunFrames( 10 );
        for ( int i = ( (ZenmevelTextbox)ZenmevelGUIManager.Instance.ActiveTextbox ).GetText().Length; i > 0; i-- )
            GameDriver.PressKey( UnityEngine.KeyCode.Backspace );
        GameDriver.TypeText( Name );
        GameDriver.Click( ChangeUsernamePopup.Instance, "ChangeUsernamePopup_CreateNew" );
        Assert.True( WaitFor( () => PickNewCharacterMenu.Instance.ShouldBeDrawnNextGUIFrame, 30 ) );
        GameDriver.RunFrames( 30 );
        GameDriver.Click( ( (ZenmevelButton[])typeof( PickNewCharacterMenu ).GetField( "buttons", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( PickNewCharacterMenu.Instance ) )[ 2 ] );
        Assert.True( WaitFor( GameDriver.IsInChunk, 60 ), "server output:\n" + ServerOutput );
    }

    public static string StatusText()
    {
        return ( (ZenmevelLabel)GameDriver.Controls( ConnectionStatusWindow.Instance ).Find( c => c is ZenmevelLabel ) ).GetText();
    }

    public static bool WaitFor( Func<bool> Condition, double Seconds )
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

    public static void BackToMainMenu()
    {
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient && Game.Instance.RunStatus != RunStatus.GameStart )
            Game.QuitGameAndTransitionToMainMenu();
        else if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
            Game.Instance.ClearAllTraceOfExistingGame();
        if ( NetworkClientWrapper.Instance.IsClientRunning || NetworkClientWrapper.Instance.IsDiscovering )
            NetworkClientWrapper.Instance.ShutDown( false );
        if ( !MainMenu.Instance.ShouldBeDrawnNextGUIFrame )
        {
            ZenmevelGUIManager.Instance.HideAllWindows();
            MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        }
    }
}
