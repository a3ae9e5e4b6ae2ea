/*
 * Drives the running game through its menus to test the world lifecycle: creating, saving,
 * reloading, backing up and deleting worlds, and how the new-world popup checks names. Each test
 * starts the game with GameDriver, clicks named buttons and runs frames, then checks both files
 * under the work folder and the game's state. Each finally block brings the game back to the outer
 * main menu, so the next test starts from the same screen. The unhandled-error log length is
 * compared before and after, to catch errors that were logged without failing an assertion.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

/// <summary>
/// The Collection attribute stops xunit from running these tests in parallel with other tests in
/// the "Game" collection, since they all drive one running game.
/// </summary>
[Collection( "Game" )]
public class WorldTests
{
    private static string WorldsFolder
    {
        get { return Path.Combine( GameDriver.WorkFolder, "RuntimeData", "Worlds" ); }
    }

    /// <summary>
    /// Returns 0 when the log file doesn't exist yet, so a log first created during a test still
    /// counts as growth.
    /// </summary>
    private static long ErrorLogLength()
    {
        FileInfo log = new FileInfo( Path.Combine( GameDriver.AppDataFolder, "UnhandledErrors.txt" ) );
        return log.Exists ? log.Length : 0;
    }

    [Fact]
    public void TwoWorldsAreCreatedOneLoadsBackAfterARestartTheOtherIsBackedUpAndDeleted()
    {
        GameDriver.Start();
        long errorsBefore = ErrorLogLength();
        try
        {
            GameDriver.CreateWorld( "Alpha" );
            long alphaCharacterID = Character.PrimaryKeyID;
            int alphaChunkID = Character.CurrentChunk.ChunkPrimaryKeyID;
            // The chunk file path is built while the world is open, because it reads
            // Character.CurrentChunk; the file is only checked after returning to the menu.
            string alphaChunkFile = Path.Combine( WorldsFolder, "Alpha", "Region_" + Character.CurrentChunk.RegionPrimaryKeyID, "Chunk_" + alphaChunkID + ".datc" );
            Assert.True( Character.CurrentChunk.CurrentWidthInTiles > 1 && Character.CurrentChunk.CurrentHeightInTiles > 1 );
            GameDriver.ReturnToMainMenu();
            Assert.True( File.Exists( alphaChunkFile ) );

            GameDriver.CreateWorld( "Beta" );
            GameDriver.ReturnToMainMenu();
            // Leaving the world must unload its regions, while Beta's world.dat stays on disk.
            Assert.Empty( World.Instance.AllRegions );
            Assert.True( File.Exists( Path.Combine( WorldsFolder, "Beta", "world.dat" ) ) );

            GameDriver.OpenSinglePlayerMenu();
            GameDriver.Click( MainMenu.Instance, "MainMen_btnLoadWorld" );
            GameDriver.Click( GameDriver.FindWorldButton( "Alpha" ) );
            // Declining the backup prompt loads Alpha straight away; RunUntil must then see
            // IsInChunk within its limit of 1200.
            GameDriver.Click( ConfirmPopup.Instance, "BackUpWorldNo" );
            Assert.True( GameDriver.RunUntil( GameDriver.IsInChunk, 1200 ) );
            // Matching character and chunk keys show that the saved world was loaded, not a fresh
            // one.
            Assert.Equal( alphaCharacterID, Character.PrimaryKeyID );
            Assert.Equal( alphaChunkID, Character.CurrentChunk.ChunkPrimaryKeyID );
            GameDriver.ReturnToMainMenu();
            Assert.NotNull( GameDriver.FindButton( MainMenu.Instance, "Alpha" ) ); // quick load offers the last world

            GameDriver.OpenSinglePlayerMenu();
            GameDriver.Click( MainMenu.Instance, "MainMen_btnBackupWorld" );
            GameDriver.Click( GameDriver.FindWorldButton( "Beta" ) );
            // Backup folders are matched only by their "_Beta" suffix, and each must contain a
            // copy of world.dat.
            Assert.Contains( Directory.GetDirectories( Path.Combine( GameDriver.WorkFolder, "RuntimeData", "WorldBackups" ) ),
                folder => folder.EndsWith( "_Beta" ) && File.Exists( Path.Combine( folder, "world.dat" ) ) );

            GameDriver.OpenSinglePlayerMenu();
            GameDriver.Click( MainMenu.Instance, "MainMen_btnDeleteWorld" );
            GameDriver.Click( GameDriver.FindWorldButton( "Beta" ) );
            GameDriver.Click( ConfirmPopup.Instance, "DeleteWorldYes" );
            Assert.False( Directory.Exists( Path.Combine( WorldsFolder, "Beta" ) ) );
            Assert.True( Directory.Exists( Path.Combine( WorldsFolder, "Alpha" ) ) );
            // An unchanged log length means no unhandled error was written during the test.
            Assert.Equal( errorsBefore, ErrorLogLength() );
        }
        finally
        {
            // Returns to the menu only if a world is still open, so a failed assertion in mid-game
            // still ends at the outer main menu.
            if ( !MainMenu.Instance.ShouldBeDrawnNextGUIFrame )
                GameDriver.ReturnToMainMenu();
            GameDriver.ShowOuterMainMenu();
        }
    }

    [Fact]
    public void NewWorldPopupRefusesANameThatIsNoFolderNameAndTheNameOfAWorldThatExists()
    {
        GameDriver.Start();
        // An empty folder is enough to make "Taken" count as an existing world, and the test later
        // checks that it stays empty.
        Directory.CreateDirectory( Path.Combine( WorldsFolder, "Taken" ) );
        try
        {
            GameDriver.OpenSinglePlayerMenu();
            GameDriver.Click( MainMenu.Instance, "MainMen_btnCreateNewWorld" );
            // "What?" is refused without an error popup: the new-world popup stays open with the
            // typed text, and the game doesn't start.
            SubmitWorldName( "What?" );
            Assert.True( StartNewWorldPopup.Instance.ShouldBeDrawnNextGUIFrame );
            Assert.Equal( "What?", ( (ZenmevelTextbox)ZenmevelGUIManager.Instance.ActiveTextbox ).GetText() );
            Assert.False( Popup.Instance.ShouldBeDrawnNextGUIFrame );
            Assert.Equal( RunStatus.GameStart, Game.Instance.RunStatus );

            SubmitWorldName( "Taken" );
            Assert.True( StartNewWorldPopup.Instance.ShouldBeDrawnNextGUIFrame );
            Assert.True( Popup.Instance.ShouldBeDrawnNextGUIFrame );
            // Line breaks in the label become spaces before the comparison with the formatted
            // language string.
            string message = GameDriver.Controls( Popup.Instance ).OfType<ZenmevelLabel>().First().GetText().Replace( '\n', ' ' );
            Assert.Equal( string.Format( Language.Current.GetValue( "NewWorldNameAlreadyExists" ), "Taken" ), message );
            Assert.Equal( RunStatus.GameStart, Game.Instance.RunStatus );
            // The refusal must not write anything into the existing world's folder.
            Assert.Empty( Directory.GetFileSystemEntries( Path.Combine( WorldsFolder, "Taken" ) ) );
        }
        finally
        {
            // The error popup is closed before the new-world popup, each only if it is shown, so
            // cleanup works whichever assertion failed.
            if ( Popup.Instance.ShouldBeDrawnNextGUIFrame )
                GameDriver.Click( Popup.Instance, "OK" );
            if ( StartNewWorldPopup.Instance.ShouldBeDrawnNextGUIFrame )
                GameDriver.Click( StartNewWorldPopup.Instance, "Cancel" );
            Directory.Delete( Path.Combine( WorldsFolder, "Taken" ), true );
            GameDriver.ShowOuterMainMenu();
        }
    }

    private static void SubmitWorldName( string Name )
    {
        // The frames let the popup's textbox become active; then one Backspace per existing
        // character clears it, so "What?" takes five presses before the next name is typed.
        GameDriver.RunFrames( 10 );
        for ( int i = ( (ZenmevelTextbox)ZenmevelGUIManager.Instance.ActiveTextbox ).GetText().Length; i > 0; i-- )
            GameDriver.PressKey( KeyCode.Backspace );
        GameDriver.TypeText( Name );
        GameDriver.Click( StartNewWorldPopup.Instance, "OK" );
        // These frames let the popup react to OK before the caller makes its assertions.
        GameDriver.RunFrames( 10 );
    }
}
