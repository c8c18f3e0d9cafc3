using UnityEngine;
using Xunit;

// Job 13: the library (UiLibrary, LiLibrary) with the book status popup (UiBookPopUp) that AvAvatarStatus keeps,
// from the level's components: books the player hasn't reached are greyed and shut; a book chosen opens the story book.
public class LibraryJobTests : EngineTest
{
    [Fact]
    public void LibraryTurnsItsShelfAndOpensAReachedBookButNotAGreyOne()
    {
        // the game's data as the start leaves it: the level data read, a player who has finished the first level
        CoLevelData.Init();
        Assert.True(PlayerLoop.RunUntil(() => CoLevelData.pIsReady, 30));
        ProductData.pInstance.Level = 1;
        Application.LoadLevel("Library");
        // the loading screen and what the levels' scenes hold, as the level loading job has them
        LevelLoadingJobTests.AddLoadingScreen();
        new GameObject("LevelScenes").AddComponent(typeof(LevelLoadingJobTests.LevelScenes));

        UiBookPopUp popup = JobUi.Wake(JobUi.Add<UiBookPopUp>("PfUiBookPopUp", JobUi.Item("BkgBookPopUp", UiItemType.ITEM, 200, 100, 240, 280)), true);
        LiLibrary library = (LiLibrary)new GameObject("PfLibrary").AddComponent(typeof(LiLibrary));
        AudioClip music = new AudioClip();
        library._BackgroundMusic = new SnSound();
        library._BackgroundMusic._AudioClip = music;
        UiItemInfo[] items = new UiItemInfo[10];
        for (int i = 0; i < 6; i++)
        {
            items[i] = JobUi.Button("Book0" + (i + 1), 50 + 200 * (i % 3), 100);
            items[i]._Visible = i < 3;
        }
        items[6] = JobUi.Button("BtnLiScrollLt", 10, 300);
        items[6]._Disabled = true;
        items[7] = JobUi.Button("BtnLiScrollRt", 530, 300);
        items[8] = JobUi.Button("BtnLiABCBook", 270, 400);
        items[9] = JobUi.Button("BtnLiBack", 10, 430);
        UiLibrary ui = JobUi.Add<UiLibrary>("PfUiLibrary", items);
        ui._CutSceneMap = new UiLibrary.CutSceneInfo[0];
        JobUi.Wake(ui, true);

        // the books' status pictures come from their bundle; the popup waits hidden
        Assert.True(PlayerLoop.RunUntil(() => AvAvatarStatus.pIsImageReady, 60));
        PlayerLoop.RunFrames(2);
        Assert.False(popup._Visible);
        Assert.True(ui.FindItem("Book01").IsInteractive());
        Assert.False(ui.FindItem("Book03").IsInteractive());

        // the shelf turns to the last three books and back
        Play("click 580 320\nwait");
        Assert.True(ui.FindItem("Book04").IsVisible());
        Assert.False(ui.FindItem("Book01").IsVisible());
        Play("click 60 320\nwait");
        Assert.True(ui.FindItem("Book01").IsVisible());

        // a grey book stays shut; the first opens the story book at its story
        Play("click 500 120\nwait");
        Assert.True(ui.enabled);
        PlayerPrefs.SetInt("Storybook", -1);
        Play("click 100 120\nwait");
        Assert.False(ui.enabled);
        Assert.Equal(0, PlayerPrefs.GetInt("Storybook"));
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "StStoryBook", 300));
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
