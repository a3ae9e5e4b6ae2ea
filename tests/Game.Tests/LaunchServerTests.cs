/*
 * Starts a game and a saved world, then uses the main menu's multiplayer "launch server" path for
 * that world, and waits until a process started with -server -world and the world's name shows up.
 * It then waits until the game's UDP port appears in the Linux /proc network tables, connects a
 * client to this machine, and expects the change-username popup and client mode. LaunchedServer
 * finds that process by scanning /proc command lines. The finally block resets the customer ID,
 * kills the server with its child processes and returns both drivers to the main menu.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[Collection( "Game" )]
public class LaunchServerTests
{
    [Fact]
    public void LaunchServerStartsTheProgramOnTheWorldAndAClientJoinsIt()
    {
        GameDriver.Start();
        GameDriver.CreateWorld( "LaunchedFromTheMenu" );
        // Returning to the main menu leaves the world saved under its name, so it can be chosen in
        // the launch-server world list.
        GameDriver.ReturnToMainMenu();
        try
        {
            GameDriver.Click( MainMenu.Instance, "MainMen_btnMultiPlayer" );
            GameDriver.Click( MainMenu.Instance, "MainMen_btnMultiPlayerLaunchServer" );
            GameDriver.Click( GameDriver.FindWorldButton( "LaunchedFromTheMenu" ) );
            Assert.True( MultiplayerDriver.WaitFor( () => LaunchedServer( "LaunchedFromTheMenu" ) != null, 10 ) );
            // The server listens on the game's port only once it has loaded the world; the client
            // connects then.
            string port = ":" + Game.Instance.GameSettings.NetworkPort.ToString( "X4" ) + " ";
            Assert.True( MultiplayerDriver.WaitFor( () => File.ReadAllText( "/proc/net/udp6" ).Contains( port ) || File.ReadAllText( "/proc/net/udp" ).Contains( port ), 120 ) );

            // As a licensed player would be, in this test process only:
            Game.Instance.LocalCustomerID = 1;
            MultiplayerDriver.ConnectDirectlyToThisMachine();
            Assert.True( MultiplayerDriver.WaitFor( () => ChangeUsernamePopup.Instance.ShouldBeDrawnNextGUIFrame, 30 ) );
            Assert.Equal( ProcessMode.MultiplayerClient, Game.Instance.ProcessMode );
        }
        finally
        {
            Game.Instance.LocalCustomerID = -1;
            Process server = LaunchedServer( "LaunchedFromTheMenu" );
            if ( server != null )
            {
                // Kill(true) also ends the process's descendants, and WaitForExit holds the test
                // until the server is gone.
                server.Kill( true );
                server.WaitForExit();
            }
            MultiplayerDriver.BackToMainMenu();
            PlayDriver.BackToMainMenu();
        }
    }

    /// <summary>
    /// The process whose command line holds -server -world World, or null.
    /// </summary>
    private static Process LaunchedServer( string World )
    {
        foreach ( string folder in Directory.GetDirectories( "/proc" ) )
        {
            int id;
            string[] arguments;
            try
            {
                // /proc/<pid>/cmdline separates arguments with NUL characters. A process that
                // ended or cannot be read throws, and the catch below skips it.
                arguments = File.ReadAllText( Path.Combine( folder, "cmdline" ) ).Split( '\0' );
            }
            catch ( Exception e ) when ( e is IOException || e is UnauthorizedAccessException )
            {
                continue;
            }
            int index = Array.IndexOf( arguments, "-server" );
            // Only directories named by a number are processes. "-server" must be followed by
            // "-world" and then exactly World, and the index + 2 check keeps those reads inside
            // the array.
            if ( int.TryParse( Path.GetFileName( folder ), out id ) && index >= 0 && index + 2 < arguments.Length && arguments[ index + 1 ] == "-world" && arguments[ index + 2 ] == World )
                return Process.GetProcessById( id );
        }
        return null;
    }
}
