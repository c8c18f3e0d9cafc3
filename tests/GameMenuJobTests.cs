/*
 * Drives the game's menus with scripted pointer and button input against menu objects built by
 * hand. StartToGameMenu starts the game, waits for GameMenu to load, then builds the title,
 * confirm dialog, player slot menu and game mode menu. It keeps the last three in fields that the
 * menu tests use. Each click's coordinates fall inside a button placed at the given corner, and
 * assertions then check which menus are enabled and what state the click left. The round meter
 * test builds its own objects and does not use the fields.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Job 8: the game menus (title, player slot, game mode, options volume, credits, dialogs, round meter).
public class GameMenuJobTests : StartupTest
{
    /// <summary>
    /// Set only by StartToGameMenu, so a test must call it before using these.
    /// </summary>
    private UiPlayerChoiceMenu mPlayerMenu;
    private UiGameMenu mGameMenu;
    private UiGenericDB mConfirmDB;


    // the game started, then GameMenu's objects as the level holds them
    private UiStartGame StartToGameMenu()
    {
        // the start loads GameMenu after its splash time; the level's objects are built once it has
        StartGame();
        // Waits up to 300 frames for the start to load GameMenu.
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "GameMenu", 300));
        RsResourceManager.DestroyLoadScreen();

        Camera startCam = (Camera)new GameObject("StartCamera").AddComponent(typeof(Camera));
        Camera menuCam = (Camera)new GameObject("MenuCamera").AddComponent(typeof(Camera));
        // The menu camera starts off; clicking the title switches it on.
        menuCam.enabled = false;
        UiStartGame title = JobUi.Add<UiStartGame>("PfUiStartGame");
        title._StartCamera = startCam;
        title._GameMenuCamera = menuCam;
        // The second argument sets whether the component starts enabled: the title takes input at
        // once, while the slot and mode menus start off until reached.
        JobUi.Wake(title, true);

        mConfirmDB = JobUi.Add<UiGenericDB>("PfUiGenericDB",
            JobUi.Item("TxtDialog", UiItemType.TEXT, 200, 150, 240, 40),
            JobUi.Button("YesBtn", 200, 250), JobUi.Button("NoBtn", 340, 250),
            JobUi.Button("OKBtn", 270, 320), JobUi.Button("CloseBtn", 560, 20));
        mPlayerMenu = JobUi.Add<UiPlayerChoiceMenu>("pfUiPlayerChoiceMenu",
            JobUi.Button("TxtSlot1", 50, 100), JobUi.Button("TxtSlot2", 270, 100), JobUi.Button("TxtSlot3", 490, 100),
            JobUi.Button("TxtOptions", 150, 300), JobUi.Button("TxtCredits", 390, 300));
        // The confirm dialog sends its yes and no answers to the player menu object.
        mConfirmDB._MessageObject = mPlayerMenu.gameObject;
        mConfirmDB._YesMessage = "OnYesButton";
        mConfirmDB._NoMessage = "OnNoButton";
        JobUi.Wake(mConfirmDB, true);
        JobUi.Wake(mPlayerMenu, false);
        mGameMenu = JobUi.Wake(JobUi.Add<UiGameMenu>("PfUiGameMenu",
            JobUi.Button("TxtStoryMode", 270, 100), JobUi.Button("TxtExploreMode", 270, 200),
            JobUi.Button("TxtBack", 270, 300)), false);
        return title;
    }

    [Fact]
    public void TitleThenSlotThenModeLoadsTheSlotAndGoesOn()
    {
        UiStartGame title = StartToGameMenu();

        Play("click 320 240\nwait");
        Assert.False(title.enabled);
        Assert.True(title._GameMenuCamera.enabled);
        Assert.True(mPlayerMenu.enabled);

        // The point 320,120 lies over TxtSlot2, placed at 270,100, which selects slot 2.
        Play("click 320 120\nwait");
        Assert.Equal(2, UiPlayerChoiceMenu.pSlotIdx);
        Assert.False(mPlayerMenu.enabled);
        Assert.True(mGameMenu.enabled);

        // The point 320,220 lies over TxtExploreMode, which sets explore mode before the menu
        // closes.
        Play("click 320 220\nwait");
        Assert.Equal(GameMode.EXPLORE, WiiFrameUpdate.pGameMode);
        Assert.True(PlayerLoop.RunUntil(() => !mGameMenu.enabled, 120));
        Assert.Equal(2, WiiFrameUpdate.pSlotIndex);
        // a new slot has no avatar yet: the avatar creator comes first, which restarts the game into it
        Assert.True(PlayerLoop.RunUntil(() => PlayerPrefs.GetString("load_level") == "AvatarCreator", 120));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void OptionsChangeTheVolumeAndCreditsScrollToTheirEnd()
    {
        StartToGameMenu();
        UiSoundBar bar = JobUi.Add<UiSoundBar>("PfUiSoundBar");
        bar._SoundSkin = new GUISkin();
        JobUi.Wake(bar, true);
        UiCredits credits = JobUi.Wake(JobUi.Add<UiCredits>("PfUiCredits", JobUi.Button("CloseBtn", 560, 20)), false);
        UiCreditsScroll scroll = JobUi.Add<UiCreditsScroll>("PfUiCreditsScroll");
        scroll.transform.parent = credits.transform;
        scroll._CreditsDataTextAsset = (TextAsset)Resources.Load("RS_DATA/TbCredits");
        JobUi.Wake(scroll, false);
        SnChannel.pGlobalVolume = 1f;

        // title, then Options; the slider runs 170..470 across at 220..250, its thumb 30 wide
        Play("click 320 240\nwait\nclick 200 320\nwait");
        Assert.True(bar.enabled);
        Assert.False(mPlayerMenu.enabled);
        // The volume is the thumb's left edge over the free track: the click at 387.5 puts the
        // edge at 372.5, and (372.5 - 170) / (300 - 30) = 202.5 / 270 = 0.75.
        Play("click 387.5 235\nwait\nclick 320 325\nwait 2");
        Assert.Equal(0.75f, SnChannel.pGlobalVolume, 3);
        Assert.False(bar.enabled);
        Assert.True(mPlayerMenu.enabled);

        // The point 440,320 lies over TxtCredits at 390,300.
        Play("click 440 320\nwait");
        Assert.True(credits.enabled && scroll.enabled);
        Assert.Equal("Thank you for playing", ((UiText)scroll.FindItemAt(3)).GetText());
        float y = scroll._Pos.y;
        PlayerLoop.RunFrames(30);
        // Credits scroll upward, so their y falls as frames pass.
        Assert.True(scroll._Pos.y < y);
        // Left alone, the credits end and return to the slot menu within 1200 frames.
        Assert.True(PlayerLoop.RunUntil(() => mPlayerMenu.enabled, 1200));
        Assert.False(credits.enabled || scroll.enabled);

        // the close button ends them early
        Play("click 440 320\nwait\nclick 580 40\nwait");
        Assert.True(mPlayerMenu.enabled);
        Assert.False(scroll.enabled);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void MinusOverASlotAndYesStartsItsGameAgain()
    {
        StartToGameMenu();
        LoadSlot(2, false);
        ProductData.pInstance.LastScene = "Town";
        ForceSave();

        // Pressing Minus with the pointer on slot 2 opens the confirm dialog, which blocks the
        // slot menu's input.
        Play("click 320 240\nwait\npointer 320 120\nwait\npress Minus\nwait\nrelease Minus\nwait");
        Assert.True(mConfirmDB.enabled && mConfirmDB._Visible);
        Assert.False(mPlayerMenu.IsTakingInput());
        // The point 250,270 lies over YesBtn at 200,250; the save that follows restores input.
        Play("click 250 270\nwait");
        Assert.True(PlayerLoop.RunUntil(() => WiiFrameUpdate.pLastSaveComplete, 60));
        Assert.False(mConfirmDB._Visible);
        Assert.True(mPlayerMenu.IsTakingInput());

        WsWebService.InitGameSaveData();
        ProductData.pInstance.LastScene = "Beach";
        LoadSlot(2, true);
        // The slot reads back Neighborhood, not the Town saved earlier or the Beach set in memory,
        // so the yes answer rewrote slot 2 as a new game.
        Assert.Equal("Neighborhood", ProductData.pInstance.LastScene);
    }

    [Fact]
    public void RoundMeterAndDialogsOfAnActivity()
    {
        Texture2D empty = new Texture2D(40, 20), progress = new Texture2D(40, 20), done = new Texture2D(40, 20);
        UiRoundIndicator meter = JobUi.Add<UiRoundIndicator>("PfRoundIndicator");
        meter._RoundMeterEmpty = empty;
        meter._RoundMeterProgress = progress;
        meter._RoundMeterFinished = done;
        meter._FirstRoundPosition = new Vector2(100, 10);
        meter._Padding = 5;
        meter._MaxRoundsInRow = 3;
        meter._PaddingBetweenRows = 4;
        JobUi.Wake(meter, true);
        // as the activity does once its content is ready
        meter.SetNumRounds(4);
        meter.Initialize();
        meter.SetInProgress(0);
        meter.SetComplete(1);
        Assert.Equal(4, meter.GetNumItems());
        Assert.Equal(new Vector2(145, 10), meter.FindItem("RoundStatusIndicator1").GetPosition());
        Assert.Equal(new Vector2(100, 34), meter.FindItem("RoundStatusIndicator3").GetPosition());
        Assert.Same(progress, meter.FindItem("RoundStatusIndicator0").GetTexture());
        Assert.Same(done, meter.FindItem("RoundStatusIndicator1").GetTexture());

        GameObject buttons = new GameObject("PfUiXsAppButtons");
        // Kept inactive so that both components start up only at 586, after their fields are
        // filled.
        buttons.active = false;
        RecordingUi activity = (RecordingUi)buttons.AddComponent(typeof(RecordingUi));
        activity._ItemInfo = new UiItemInfo[0];
        UiXsDoneDB doneDB = (UiXsDoneDB)buttons.AddComponent(typeof(UiXsDoneDB));
        doneDB._ItemInfo = new UiItemInfo[] { JobUi.Item("AniPresent", UiItemType.ITEM, 300, 40, 50, 50), JobUi.Button("BtnDone", 270, 300) };
        doneDB._VOs = new AudioClip[] { new AudioClip() };
        doneDB._Visible = false;
        buttons.active = true;
        PlayerLoop.RunFrames(1);

        doneDB.Show(true);
        // After 20 frames the click at 320,320 lands on BtnDone at 270,300; AniPresent has moved
        // off its start y of 40.
        Play("wait 20\nclick 320 320\nwait");
        Assert.Contains("click BtnDone", activity.mEvents);
        Assert.NotEqual(40f, doneDB.FindItem("AniPresent").GetPosition().y);

        // a text dialog sends its OK and close messages
        DialogReceiver receiver = (DialogReceiver)new GameObject("Receiver").AddComponent(typeof(DialogReceiver));
        UiTextDB textDB = JobUi.Add<UiTextDB>("PfUiTextDB", JobUi.Item("TxtArea", UiItemType.TEXT, 200, 100, 240, 80),
            JobUi.Button("OKBtn", 270, 400), JobUi.Button("CloseBtn", 560, 20));
        textDB._MessageObject = receiver.gameObject;
        textDB._OKMessage = "OnYesButton";
        textDB._CloseMessage = "OnNoButton";
        JobUi.Wake(textDB, true);
        textDB.SetText("Well done!", false);
        // The clicks land on OKBtn at 270,400 and then CloseBtn at 560,20, sending the OK message
        // and then the close message.
        Play("click 320 420\nwait\nclick 600 40\nwait");
        Assert.Equal(new[] { "yes", "no" }, receiver.mMessages);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
