using UnityEngine;
using Xunit;

// Job 8, the menus of a level: the pause menu (Plus pauses, resume, end the game) and the toolbar, whose buttons turn
// the avatar and whose map travels to another level, where the world takes clicks again.
public class PauseMapJobTests : StartupTest
{
    // from the level shown to another, which starts
    private static void GoToLevel(string inLevel)
    {
        LevelStarted();
        RsResourceManager.LoadLevel(inLevel);
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == inLevel, 300));
        LevelStarted();
    }

    [Fact]
    public void PlusPausesALevelResumesAndEndsTheGame()
    {
        StartGame();
        // the pause menu, kept across levels, pauses nothing in the menus
        UiPauseMenu pause = JobUi.Add<UiPauseMenu>("PfUiPauseMenu",
            JobUi.Button("TxtResume", 270, 100), JobUi.Button("TxtSaveGame", 270, 200), JobUi.Button("TxtEndGame", 270, 300));
        pause._BGMask = new Texture2D(4, 4);
        JobUi.Wake(pause, true);
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "GameMenu", 300));
        Play("click Plus\nwait");
        Assert.False(UiPauseMenu.pGamePaused);

        GoToLevel("Town");
        Time.timeScale = 0.5f;
        Play("click Plus\nwait");
        Assert.True(UiPauseMenu.pGamePaused);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(AudioListener.pause);
        Assert.False(ObClickable.pGlobalActive);

        Play("click 320 120\nwait");
        Assert.False(UiPauseMenu.pGamePaused);
        Assert.Equal(0.5f, Time.timeScale);
        Assert.False(AudioListener.pause);
        Assert.True(ObClickable.pGlobalActive);

        // paused again, End Game leaves the slot and restarts into the game menu
        Play("click Plus\nwait\nclick 320 320\nwait");
        Assert.False(UiPauseMenu.pGamePaused);
        Assert.Equal(0.5f, Time.timeScale);
        Assert.Equal(GameMode.NONE, WiiFrameUpdate.pGameMode);
        Assert.Equal(-1, WiiFrameUpdate.pSlotIndex);
        Assert.Equal("GameMenu", PlayerPrefs.GetString("load_level"));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void ToolbarTurnsTheAvatarAndOpensTheMapWhichTravelsOnlyToTheLevelsReached()
    {
        StartGame();
        LoadSlot(1, false);
        WiiFrameUpdate.pGameMode = GameMode.Story;
        ProductData.pInstance.Level = 0;
        ProductData.pInstance.Mission = 0;
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "GameMenu", 300));
        GoToLevel("Town");

        // the avatar the loading screen made, and the level's common object holding the toolbar and the map, the map off
        GameObject avatar = AvAvatar.pObject;
        AvAvatarStatus.Init();
        GameObject level = new GameObject("PfCommonLevel");
        GameObject bar = new GameObject("PfUiToolbar");
        bar.active = false;
        bar.transform.parent = level.transform;
        UiToolbar toolbar = bar.AddComponent<UiToolbar>();
        toolbar._ItemInfo = new UiItemInfo[] { JobUi.Button("MapBtn", 20, 420), JobUi.Button("HelpBtn", 140, 420),
            JobUi.Button("TurnLtBtn", 260, 420), JobUi.Button("TurnRtBtn", 380, 420) };
        UiMap map = bar.AddComponent<UiMap>();
        map.enabled = false;
        map._ItemInfo = new UiItemInfo[] {
            JobUi.Item("NeighborhoodBook", UiItemType.ITEM, 20, 100, 100, 80), JobUi.Item("PetlandBook", UiItemType.ITEM, 140, 100, 100, 80),
            JobUi.Item("TownBook", UiItemType.ITEM, 260, 100, 100, 80), JobUi.Item("BeachBook", UiItemType.ITEM, 380, 100, 100, 80),
            JobUi.Item("JungleBook", UiItemType.ITEM, 500, 100, 100, 80),
            JobUi.Button("MapNeighborBtn", 20, 200), JobUi.Button("MapPetlandBtn", 140, 200), JobUi.Button("MapTownBtn", 260, 200),
            JobUi.Button("MapBeachBtn", 380, 200), JobUi.Button("MapJungleBtn", 500, 200), JobUi.Button("MapBackBtn", 520, 20) };
        bar.active = true;
        Assert.False(toolbar.enabled);
        Assert.Same(bar, AvAvatar.pToolbar);
        // the level's start hands the toolbar over and shows the avatar
        toolbar.enabled = true;
        AvAvatar.SetActive(true);
        AvAvatar.pState = AvAvatarState.IDLE;

        // each press of a turn button turns the avatar a step: right twice, left once
        Play("click 430 440\nclick 430 440\nclick 310 440");
        float step = AvAvatar.pObject.GetComponent<AvAvatarController>()._TurnStep;
        Assert.Equal(step, AvAvatar.pObject.transform.eulerAngles.y, 3);

        Play("click 70 440\nwait");
        Assert.True(map.enabled);
        Assert.False(toolbar.enabled);
        Assert.Equal(AvAvatarState.PAUSED, AvAvatar.pState);
        Assert.False(ObClickable.pGlobalActive);
        // level 1 under way: Petland and the levels after it shut
        Assert.True(map.FindItem("MapPetlandBtn").IsDisabled());
        Assert.True(map.FindItem("MapBeachBtn").IsDisabled());
        Play("click 190 220\nwait");
        Assert.True(map.enabled);

        Play("click 570 40\nwait");
        Assert.False(map.enabled);
        Assert.True(toolbar.enabled);
        Assert.Equal(AvAvatarState.IDLE, AvAvatar.pState);
        Assert.True(ObClickable.pGlobalActive);

        Play("click 70 440\nwait\nclick 70 220\nwait");
        Assert.False(map.enabled);
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "Neighborhood", 300));
        Assert.Equal("Town", RsResourceManager.pLastLevel);

        // the neighborhood as its scene holds it: its common object with its toolbar, NPCs and messages, and the pet
        // house's door; the level's start hands control over, and the door takes a click (with no pet, it says so)
        level = new GameObject("PfCommonLevel");
        bar = new GameObject("PfUiToolbar");
        bar.active = false;
        bar.transform.parent = level.transform;
        bar.AddComponent<UiToolbar>()._ItemInfo = new UiItemInfo[0];
        bar.active = true;
        JobUi.NpcSpeech(level);
        level.AddComponent<CoMessageSystem>();
        PlClickable door = new GameObject("PfPetHouseDoor").AddComponent<PlClickable>();
        door._FailedDlg = JobUi.Clip("DlgNoPet");
        level.AddComponent<CoCommonLevel>();
        Assert.True(PlayerLoop.RunUntil(() => AvAvatar.pState == AvAvatarState.FREE, 300));
        door.OnMouseEnter();
        door.OnMouseUp();
        PlayerLoop.RunFrame();
        Assert.Equal("DlgNoPet", SnChannel.FindChannel("VO_Pool", "VOChannel").pClip.name);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
