using System;
using System.Diagnostics;
using System.Threading;

/// <summary>
/// Steps shared by the tests that join a server: waiting in real time, the direct connect to this
/// machine and the way back to the main menu.
/// </summary>
public static class MultiplayerDriver
{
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
        if ( NetworkClientWrapper.Instance.IsClientRunning || NetworkClientWrapper.Instance.IsDiscovering )
            NetworkClientWrapper.Instance.ShutDown( false );
        if ( !MainMenu.Instance.ShouldBeDrawnNextGUIFrame )
        {
            ZenmevelGUIManager.Instance.HideAllWindows();
            MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        }
    }
}
