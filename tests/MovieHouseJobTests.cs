using UnityEngine;
using Xunit;

// Job 17: the movie house (UiMovieMain on UiMoviePlayer, its UiMovie screen item, MovieHouseBundleLoader).
public class MovieHouseJobTests : EngineTest
{
    [Fact]
    public void MoviesAreListedAndOnePlaysUntilStopped()
    {
        JobUi.Wake(JobUi.Add<UiCursorManager>("PfUiCursorManager", JobUi.Item("Loading", UiItemType.ITEM, 0, 0, 32, 32)), true);
        // the fake stop button, over the play button, is shown only while the tutorial flashes it
        UiItemInfo fakeStop = JobUi.Button("StopBtn", 270, 400);
        fakeStop._Visible = false;
        UiMovieMain house = JobUi.Add<UiMovieMain>("PfUiMovieHouse",
            JobUi.Item("PlayBtn", UiItemType.TOGGLEBUTTON, 270, 400, 100, 40), fakeStop,
            JobUi.Button("PrevBtn", 100, 400), JobUi.Button("NextBtn", 440, 400),
            JobUi.Button("BackBtn", 10, 10), JobUi.Button("HelpBtn", 530, 10),
            JobUi.Item("MovieIcon", UiItemType.ITEM, 220, 100, 200, 150));
        house._MovieList = new UiMovieData[0];
        house._PlayBtnName = "PlayBtn";
        house._StopBtnName = "";
        house._PauseBtnName = "";
        house._NextBtnName = "NextBtn";
        house._PrevBtnName = "PrevBtn";
        house._IconItemName = "MovieIcon";
        house._MovieNameItemName = "";
        house._MovieItemName = "";
        house._DownLoadingAnimName = "";
        house._MoveiRect = new Rect(174, 47, 287, 274);
        house._MovieBKTexture = new Texture2D(4, 4);
        house.gameObject.AddComponent(typeof(CoIdleManager));
        JobUi.Wake(house, true);

        // the table's two open movies are listed, the locked one left out, and the first one's icon shown
        Assert.True(PlayerLoop.RunUntil(() => !house.FindItem("NextBtn").IsDisabled(), 60));
        Assert.Equal("IcoMovieOne", house.mIcon.GetTexture().name);
        Assert.Equal(2, house.mNumMovies);
        Assert.Equal("MovieTwo.thp", house.mInMovieList[1]._Name);

        // the next arrow picks the second; play runs it on the movie device until play is pressed again
        Play("click 490 420\nwait\nclick 320 420\nwait 5");
        Assert.Equal("IcoMovieTwo", house.mIcon.GetTexture().name);
        Assert.True(WiiMoviePlayer.IsPlaying());
        Assert.True(UiPauseMenu.pDisablePause);
        Play("click 320 420\nwait");
        Assert.False(WiiMoviePlayer.IsPlaying());
        Assert.False(UiPauseMenu.pDisablePause);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
