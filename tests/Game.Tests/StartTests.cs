/*
 * Checks game start-up two ways. In process, it checks that GameDriver.Start reaches a main menu
 * with an English "Single Player" button and writes no UnhandledErrors.txt. Out of process, it
 * runs Player.dll for 300 frames in a temporary folder holding a copy of RuntimeData. That run
 * must exit with code 0 within two minutes and leave no error file in its own app data.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[Collection( "Game" )]
public class StartTests
{
    [Fact]
    public void StartReachesTheMainMenuWithItsEnglishLabels()
    {
        GameDriver.Start();
        Assert.True( MainMenu.Instance.ShouldBeDrawnNextGUIFrame );
        Assert.NotNull( GameDriver.FindButton( MainMenu.Instance, "Single Player" ) );
        Assert.False( File.Exists( Path.Combine( GameDriver.AppDataFolder, "UnhandledErrors.txt" ) ) );
    }

    [Fact]
    public void StartProgramRunsItsFramesAndExitsCleanly()
    {
        string folder = Path.Combine( Path.GetTempPath(), "game-start-" + Guid.NewGuid().ToString( "N" ) );
        GameDriver.CopyFolder( Path.Combine( GameDriver.FindRepositoryRoot(), "RuntimeData" ), Path.Combine( folder, "RuntimeData" ) );
        ProcessStartInfo info = new ProcessStartInfo( "dotnet" );
        info.ArgumentList.Add( Path.Combine( AppContext.BaseDirectory, "Player.dll" ) );
        info.ArgumentList.Add( "--frames" );
        info.ArgumentList.Add( "300" );
        info.WorkingDirectory = folder;
        // Points the child's app data into the temporary folder, so the error file checked after
        // exit is this run's own.
        info.Environment["XDG_DATA_HOME"] = Path.Combine( folder, "appdata" );
        info.RedirectStandardOutput = true;
        info.RedirectStandardError = true;
        using ( Process process = Process.Start( info ) )
        {
            // Both redirected streams are drained asynchronously, so a full output pipe cannot
            // stall the child before it exits.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            if ( !process.WaitForExit( 120000 ) )
            {
                // Kills the whole process tree before failing, so no child keeps running after the
                // test.
                process.Kill( true );
                Assert.Fail( "the start program did not end within two minutes" );
            }
            Assert.Equal( 0, process.ExitCode );
        }
        Assert.False( File.Exists( Path.Combine( folder, "appdata", "Zenmevel", "UnhandledErrors.txt" ) ) );
        // The folder is deleted only when every assert above passed.
        Directory.Delete( folder, true );
    }
}
