using UnityEngine;
using Xunit;

// Job 13: the library (UiLibrary, LiLibrary) with the book status popup (UiBookPopUp) that AvAvatarStatus keeps,
// from the level's components: books the player hasn't reached, and the book of a level under way until its quests'
// experience is reached, are greyed and shut; a book chosen opens the story book, which reads its story's bundle.
public class LibraryJobTests : EngineTest
{
    [Fact]
    public void LibraryTurnsItsShelfAndOpensABookButNotOneOfALevelUnderWay()
    {
        // the game's data as the start leaves it: the level data read, a player who has done one of the first level's
        // two quests
        CoLevelData.Init();
        Assert.True(PlayerLoop.RunUntil(() => CoLevelData.pIsReady, 30));
        ProductData.pInstance.Level = 0;
        ProductData.pInstance.Mission = 1;
        Application.LoadLevel("Library");
        // the loading screen and what the levels' scenes hold, as the level loading job has them
        LevelLoadingJobTests.AddLoadingScreen();
        new GameObject("LevelScenes").AddComponent(typeof(LevelLoadingJobTests.LevelScenes));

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

        // the books' status pictures come from their bundle; the popup waits hidden; the first level's book shows how
        // far its quests have come
        Assert.True(PlayerLoop.RunUntil(() => AvAvatarStatus.pIsImageReady, 60));
        PlayerLoop.RunFrames(2);
        Assert.False(GameObject.Find("PfUiBookPopUp").GetComponent<UiBookPopUp>()._Visible);
        Assert.False(ui.FindItem("Book01").IsInteractive());
        Assert.Equal("StageLevel01_01", ui.FindItem("Book01").GetTexture().name);
        // each level's book reads its own record: the third grey with the third level's picture
        Assert.False(ui.FindItem("Book03").IsInteractive());
        Assert.Equal("BtnLevel03Grey", ui.FindItem("Book03").GetTexture().name);

        // the shelf turns to the last three books and back
        Play("click 580 320\nwait");
        Assert.True(ui.FindItem("Book04").IsVisible());
        Assert.False(ui.FindItem("Book01").IsVisible());
        Play("click 60 320\nwait");
        Assert.True(ui.FindItem("Book01").IsVisible());

        // a grey book stays shut; the sixth, past the levels, opens the story book at its story, read from its bundle
        Play("click 100 120\nwait");
        Assert.True(ui.enabled);
        PlayerPrefs.SetInt("Storybook", -1);
        Play("click 580 320\nwait\nclick 500 120\nwait");
        Assert.False(ui.enabled);
        Assert.Equal(1, PlayerPrefs.GetInt("Storybook"));
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "StStoryBook", 300));
        GUIText text;
        Renderer leaves;
        UiStStoryBook book = BookJobTests.StoryBookLevel(out text, out leaves);
        Assert.True(PlayerLoop.RunUntil(() => book._Visible, 60));
        PlayerLoop.RunFrames(3);
        Assert.Equal("Story 2", text.text);
        Play("click 570 220\nwait 20");
        Assert.Equal("StPage01", leaves.materials[5].mainTexture.name);
        Assert.Equal("Story 2, page 1.", text.text);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
