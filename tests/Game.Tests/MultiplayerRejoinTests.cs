/*
 * Checks that a client who quits a hosted world to the main menu and connects again gets back the
 * same character in the same chunk. The server runs as a separate process started by HostNewWorld.
 * Its console output collects in a StringBuilder that the waits read and that the failure messages
 * print. The local customer id is set only for the test's duration so the client may join. The
 * finally block restores the id, kills the server and returns to the main menu, so later tests in
 * the "Game" collection start from there.
 */
using System.Diagnostics;
using System.Text;
using Xunit;
using static MultiplayerDriver;

[Collection( "Game" )]
public class MultiplayerRejoinTests
{
    [Fact]
    public void AClientThatQuitsToTheMainMenuJoinsTheSameServerAgainUnderTheSameName()
    {
        GameDriver.Start();
        StringBuilder serverOutput = new StringBuilder();
        Process server = HostNewWorld( "Rejoin", serverOutput );
        try
        {
            string started = string.Format( Language.Current.GetValue( "ServerStarted" ), Game.Instance.GameSettings.NetworkPort );
            Assert.True( WaitFor( () => Said( serverOutput, started ), 60 ), "server output:\n" + serverOutput );
            // As a licensed player would be, in this test process only:
            Game.Instance.LocalCustomerID = 1;
            ConnectDirectlyToThisMachine();
            JoinAsNewPlayer( "Guest", serverOutput );
            long character = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID;
            int chunk = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.ChunkPrimaryKeyID;

            PlayDriver.CloseHint();
            GameDriver.ReturnToMainMenu();
            ConnectDirectlyToThisMachine();
            // The refusal text is formatted with an empty name, so StartsWith on the status
            // matches this message whatever name the real one carries.
            string refused = string.Format( Language.Current.GetValue( "MessageToShowFor_C_NotifyOfRefusedLoginDueToPlayerAccountAlreadyInUse" ), "" );
            // The wait ends on either outcome, entering a chunk or being refused because the
            // account is still in use. The assert below then requires the first outcome, so a
            // refusal fails with the status text shown.
            Assert.True( WaitFor( () => GameDriver.IsInChunk() || ( ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame && StatusText().StartsWith( refused ) ), 60 ),
                "server output:\n" + serverOutput );
            Assert.True( GameDriver.IsInChunk(), "status: " + StatusText() );
            Assert.Equal( character, Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID );
            Assert.Equal( chunk, Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.ChunkPrimaryKeyID );
        }
        finally
        {
            Game.Instance.LocalCustomerID = -1;
            // Kill(true) also ends any child processes of the server, and WaitForExit keeps the
            // next test from starting before the process is gone.
            server.Kill( true );
            server.WaitForExit();
            BackToMainMenu();
        }
    }
}
