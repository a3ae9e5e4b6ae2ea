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
}
