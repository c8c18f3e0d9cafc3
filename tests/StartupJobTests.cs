using System.IO;
using UnityEngine;
using Xunit;

// Job 1: the start, as the Player runs it: save slots made on a first run, the intro movie, the level data and
// global listing read, and GameMenu loaded (through the loading screen and the transition level) after the splash.
public class StartupJobTests : StartupTest
{
    [Fact]
    public void FirstStartMakesTheSlotsPlaysTheIntroReadsTheDataAndLoadsGameMenu()
    {
        Program.CreateStartupObject();

        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "GameMenu", 300));
        for (int i = 1; i <= 3; i++)
        {
            Assert.True(File.Exists(Slot(i)));
        }
        Assert.True(CoLevelData.pIsReady && CoGlobalListing.pIsReady && ProductStartup.pIsReady);
        Assert.Equal(new[] { "LoadTransition", "GameMenu" }, Application.LoadedLevels.ToArray());
        // the intro movie isn't on the disc here, so it ended at once and the splash time ran
        Assert.False(WiiMoviePlayer.IsPlaying());
        Assert.True(Time.time >= 2f);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
