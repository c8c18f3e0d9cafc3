using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static JobUi;

// Jobs 30 to 34: the town's mini-games, each from its entry component as its level holds it (public fields set as the
// level sets them, placeholder art), with its table from data/Resources/RS_DATA and its bundle from the disc. Stand-in
// physics hits nothing, so the clicks the engine would send to the game's objects (OnMouseUp) are sent here.
public class MiniGameJobTests : EngineTest
{
    public MiniGameJobTests()
    {
        // the player's save data, where the games keep their stars
        WsWebService.InitGameSaveData();
        ProductData.Init();
    }

    internal static void Click(UiItem item)
    {
        Click(item.GetRenderRectOnScreen());
    }

    // a click at the middle of the screen rect
    internal static void Click(Rect r)
    {
        Play("click " + (int)(r.x + r.width / 2) + " " + (int)(r.y + r.height / 2));
    }

    // the clip last given to the pool's own channel
    internal static string LastClip(string inPool)
    {
        SnIChannel channel = SnChannel.FindChannel(inPool, inPool.Replace("_Pool", "") + "Channel");
        return (channel != null && channel.pClip != null) ? channel.pClip.name : null;
    }

    // a group of the level holding splines (each with its points) that the game's creatures follow
    private static GameObject SplineGroup(string inName, int inCount)
    {
        GameObject group = new GameObject(inName);
        for (int s = 0; s < inCount; s++)
        {
            GameObject spline = new GameObject(inName + "Spline" + s);
            spline.transform.parent = group.transform;
            for (int p = 0; p < 4; p++)
            {
                GameObject point = new GameObject("Point" + p);
                point.transform.parent = spline.transform;
                point.transform.position = new Vector3(s * 5f + (p % 2) * 3f, 0f, (p / 2) * 3f);
            }
            spline.AddComponent<SplineControl>();
        }
        return group;
    }

    // the catching or fishing game's object, its fields set as its level sets them
    private static CatchGame CatchLevel(string inName, CatchGameType inType, string inTable, string inModule, string inPrefix)
    {
        GameObject go = new GameObject(inName);
        go.active = false;
        CatchGame game = go.AddComponent<CatchGame>();
        game._Type = inType;
        game._TableName = inTable;
        game._Camera = new GameObject(inName + "Camera");
        game._Camera.active = false;
        game._Interface = inType == CatchGameType.CATCHING ? "PfUiEleanorCatch" : "PfUiCJFish";
        game._StarSignModuleName = inModule;
        game._MaxLevel = 3;
        game._AudioIntro = inPrefix + "Intro";
        game._AudioRight = inPrefix + "Right";
        game._AudioWrong = inPrefix + "Wrong";
        game._AudioNo = inPrefix + "No";
        game._AudioYes = inPrefix + "Yes";
        game._AudioHelp = inPrefix + "Help";
        game._AudioPlayAgain = inPrefix + "PlayAgain";
        string sfx = inType == CatchGameType.CATCHING ? "SfxHoverfly" : "SfxFish";
        game._SoundAppear = sfx + "Appear";
        game._SoundRight = sfx + "Right";
        game._SoundWrong = sfx + "Wrong";
        game._BackgroundMusic = inType == CatchGameType.CATCHING ? "MusEleanorCatch" : "MusCJFishing";
        game._InterfaceGenericDB = "PfUiGenericDB";
        game._ClassGenericDB = "UiGenericDB";
        game._Sparks = new GameObject("PfSparks");
        return game;
    }

    // ---- job 30: fishing ----

    // a fish of the game that is in the air, of the right colour or not
    private static FishScript Jumping(CatchGame inGame, bool inRight)
    {
        return inGame.GetComponentsInChildren<FishScript>().FirstOrDefault(f => (f._FishColor == f._RightColor) == inRight
            && f.transform.position.y > 0.5f);
    }

    [Fact]
    public void FishingRoundIsWonByCatchingTheRightFishAsTheyJump()
    {
        SplineGroup("GrpCJFishLevel01", 3);
        // the hut CJ's game is played from, clickable outside the game
        new GameObject("FishingHut").AddComponent<ObClickable>();
        RenderSettings.ambientLight = new Color(0.4f, 0.2f, 0.1f, 1f);
        CatchGame game = CatchLevel("FishingGame", CatchGameType.FISHING, "RS_DATA/TbCJFishing.xml", "FishingHut", "DlgCJFish");
        game.gameObject.active = true;

        // three fish swim on the group's splines, two of the colour CJ names; the hut takes no clicks meanwhile
        Assert.True(PlayerLoop.RunUntil(() => game.GetComponentsInChildren<FishScript>().Length == 3, 30));
        PlayerLoop.RunFrame();
        Assert.False(GameObject.Find("FishingHut").GetComponent<ObClickable>()._Active);
        Assert.Equal(new Color(0.4f, 0.4f, 0.4f, 1f), RenderSettings.ambientLight);
        UiCJFish ui = game.GetComponentInChildren<UiCJFish>();
        Assert.Same(ui, game._ObjUiInterface);

        // every two seconds one more fish starts jumping; one swimming can't be caught, a wrong one in the air is told so
        FishScript swimming = game.GetComponentsInChildren<FishScript>().First(f => f._FishColor == f._RightColor);
        swimming.SendMessage("OnMouseUp");
        Assert.Equal(2, game._FlyCnt);
        FishScript fish = null;
        Assert.True(PlayerLoop.RunUntil(() => (fish = Jumping(game, false)) != null, 600));
        PlayerLoop.RunFrames(2);
        fish.SendMessage("OnMouseUp");
        Assert.Equal("DlgCJFishWrong", LastClip("VO_Pool"));
        Assert.Equal(2, game._FlyCnt);

        // each right fish is caught in the air; the last wins the round, its star and the replay dialog
        for (int i = 0; i < 2; i++)
        {
            Assert.True(PlayerLoop.RunUntil(() => (fish = Jumping(game, true)) != null, 600));
            fish.SendMessage("OnMouseUp");
            PlayerLoop.RunFrame();
            Assert.False(fish);
        }
        Assert.Equal(0, game._FlyCnt);
        Assert.Equal(1, SceneData.GetGoldStars("FishingHut"));
        UiGenericDB db = null;
        Assert.True(PlayerLoop.RunUntil(() => (db = UnityEngine.Object.FindObjectOfType(typeof(UiGenericDB)) as UiGenericDB) != null, 30));

        // no more: leaving gives the scene its light back
        Click(db.FindItem("NoBtn"));
        Assert.Equal(new Color(0.4f, 0.2f, 0.1f, 1f), RenderSettings.ambientLight);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // ---- job 31: catch game ----

    [Fact]
    public void CatchGameRoundIsWonByCatchingTheRightHoverfliesAndReplayedFromTheDialog()
    {
        SplineGroup("GrpECatLevel01", 4);
        SplineGroup("GrpECatLevel02", 5);
        CatchGame game = CatchLevel("CatchingGame", CatchGameType.CATCHING, "RS_DATA/TbEleanorCatch.xml", "EleanorCatch", "DlgElenCatch");
        game.gameObject.active = true;

        // the level's table, then its bundle: the interface, and four hoverflies on the group's splines, two of the
        // colour that Eleanor names after her intro
        HoverflyScript[] flies = null;
        Assert.True(PlayerLoop.RunUntil(() => (flies = game.GetComponentsInChildren<HoverflyScript>()).Length == 4, 30));
        PlayerLoop.RunFrame();
        UiEleanorCatch ui = game.GetComponentInChildren<UiEleanorCatch>();
        Assert.Same(ui, game._ObjUiInterface);
        Assert.True(game._Camera.active);
        HoverflyScript[] right = flies.Where(f => f._HoverflyColor == f._RightColor).ToArray();
        Assert.Equal(2, right.Length);
        Assert.Equal("DlgElenCatch" + right[0]._RightColor.Substring("Hoverfly".Length), game._AudioCorrect);
        Assert.All(flies, f => Assert.Equal(f._HoverflyColor, f.renderer.material.mainTexture.name));
        Assert.True(PlayerLoop.RunUntil(() => LastClip("VO_Pool") == game._AudioCorrect, 10));
        Vector3 at = right[0].transform.position;
        PlayerLoop.RunFrames(5);
        Assert.NotEqual(at, right[0].transform.position);

        // help from the interface; a wrong hoverfly is told so and stays
        Click(ui.FindItem("BtnECatHelp"));
        Assert.Equal("DlgElenCatchHelp", LastClip("VO_Pool"));
        PlayerLoop.RunFrames(2);
        HoverflyScript wrong = flies.First(f => f._HoverflyColor != f._RightColor);
        wrong.SendMessage("OnMouseUp");
        Assert.Equal("DlgElenCatchWrong", LastClip("VO_Pool"));
        Assert.Equal("SfxHoverflyWrong", LastClip("SFX_Pool"));
        Assert.Equal(2, game._FlyCnt);

        // the right ones are caught; the last ends the round with a star, then the replay dialog
        right[0].SendMessage("OnMouseUp");
        PlayerLoop.RunFrame();
        Assert.False(right[0]);
        Assert.False(game._Disabled);
        right[1].SendMessage("OnMouseUp");
        Assert.True(game._Disabled);
        Assert.False(ui.IsTakingInput());
        Assert.Equal("DlgElenCatchRight", LastClip("VO_Pool"));
        Assert.Equal(1, SceneData.GetGoldStars("EleanorCatch"));
        UiGenericDB db = null;
        Assert.True(PlayerLoop.RunUntil(() => (db = UnityEngine.Object.FindObjectOfType(typeof(UiGenericDB)) as UiGenericDB) != null, 30));
        Assert.True(PlayerLoop.RunUntil(() => LastClip("VO_Pool") == "DlgElenCatchPlayAgain", 10));

        // with five stars won (four more rounds leave them), yes plays level 2: five hoverflies, the colour named
        // without the intro
        for (int round = 0; round < 4; round++) SceneData.AddGoldStar("EleanorCatch");
        Click(db.FindItem("YesBtn"));
        PlayerLoop.RunFrame();
        Assert.False(db);
        Assert.False(game._Disabled);
        Assert.True(ui.IsTakingInput());
        Assert.Equal(5, game.GetComponentsInChildren<HoverflyScript>().Length);
        Assert.Equal(game._AudioCorrect, LastClip("VO_Pool"));
        Assert.Empty(PlayerLoop.Exceptions);
    }
    // ---- job 32: hide and seek ----

    // Hops's hide and seek as the town holds it: the avatar, Hops, the star sign, the game's toolbar and dialog, and
    // the game's object (not active yet), its fields set as the level sets them
    private static HopsHideGame HideLevel()
    {
        SceneData.Init("Town");
        // the town's quests and the global listing with Hops's speech, which the engagement looks through
        TaskManager.Init();
        CoGlobalListing.Init();
        GameObject avatar = Avatar();
        avatar.transform.position = new Vector3(0f, 0f, -5f);
        AvAvatar.pToolbar.AddComponent<UiToolbar>();
        AvAvatar.pAvatarCam.AddComponent<CaAvatarCam>();
        new GameObject("PfEngagementMgr").AddComponent<EngagementMgr>();
        // the NPC manager holds the NPCs' speech that the global listing names
        JobUi.NpcSpeech(new GameObject("PfNPCManager"), "DlgHops");
        return HideGame();
    }

    /// <summary>The town's hide and seek: Hops, the game's star sign and its object with its interfaces, off until
    /// the player comes to the game.</summary>
    internal static HopsHideGame HideGame()
    {
        new GameObject("PfMarker_HopsHideAvatar").transform.position = new Vector3(2f, 0f, -8f);
        GameObject hops = new GameObject("PfHopsK");
        hops.transform.position = new Vector3(3f, 0f, 0f);
        hops.AddComponent<ObClickable>();
        hops.AddComponent<NPCAvatar>()._Name = "NPCs.unity3d/PfHopsK";
        GameObject sign = new GameObject("PfStarSign_HopsHide");
        sign.AddComponent<Renderer>();
        new GameObject("TextCamera").AddComponent<Camera>().transform.parent = sign.transform;
        new GameObject("StarTextGUIText").AddComponent<GUIText>();
        StarSign stars = sign.AddComponent<StarSign>();
        stars._ModuleName = "HopsHide";

        GameObject gameObject = new GameObject("PfHopsHideGame");
        gameObject.active = false;
        HopsHideGame game = gameObject.AddComponent<HopsHideGame>();
        GameObject bar = new GameObject("PfUiHopsHide");
        bar.active = false;
        UiHopsHide toolbar = bar.AddComponent<UiHopsHide>();
        toolbar._ItemInfo = new[]
        {
            Item("TurnLtBtn", UiItemType.BUTTON, 10, 420, 50, 50),
            Item("TurnRtBtn", UiItemType.BUTTON, 70, 420, 50, 50),
            Item("HelpBtn", UiItemType.BUTTON, 520, 420, 50, 50),
            Item("BackBtn", UiItemType.BUTTON, 580, 420, 50, 50),
        };
        toolbar._MessageForwardObject = gameObject;
        bar.active = true;
        GameObject dbObject = new GameObject("PfUiHopsHideDB");
        dbObject.active = false;
        UiGenericDB db = dbObject.AddComponent<UiGenericDB>();
        db._ItemInfo = new[] { Item("YesBtn", UiItemType.BUTTON, 220, 300, 80, 50), Item("NoBtn", UiItemType.BUTTON, 340, 300, 80, 50) };
        db._MessageObject = gameObject;
        db._YesMessage = "SetUpNewGame";
        db._NoMessage = "ExitHopsHide";
        dbObject.active = true;
        game._Toolbar = bar;
        game._ConfirmDialogBox = dbObject;
        game._StarSign = sign;
        game._HideNSeekData = (TextAsset)Resources.Load("TbHopsHide");
        game._TutorialTextAsset = (TextAsset)Resources.Load("TbHopsHideTutorial");
        return game;
    }

    [Fact]
    public void HideAndSeekIsWonByWalkingToWhereHopsHidesAfterHisHints()
    {
        HopsHideGame game = HideLevel();
        GameObject gameObject = game.gameObject;
        GameObject avatar = AvAvatar.pObject;
        GameObject hops = GameObject.Find("PfHopsK");
        UiGenericDB db = game._ConfirmDialogBox.GetComponent<UiGenericDB>();
        UiHopsHide toolbar = game._Toolbar.GetComponent<UiHopsHide>();
        gameObject.active = true;

        // the avatar waits, the game's bundle loads and Hops tells how to play, then asks to begin
        Assert.False(AvAvatar.pToolbar.active || ObClickable.pGlobalActive);
        Assert.True(PlayerLoop.RunUntil(() => db._Visible, 60));
        Assert.True(ProductData.TutorialComplete("tnHopsHideIntro"));
        Assert.Equal("DlgHopsKHideBegin", LastClip("VO_Pool"));
        Assert.False(toolbar.IsTakingInput());

        // yes: Hops hides at one of the places, its level loaded with its marker, and gives his first hint
        Click(db.FindItem("YesBtn"));
        string place = Application.LoadedLevels.Last();
        Assert.StartsWith("GrpHopsHide", place);
        GameObject group = new GameObject(place);
        GameObject marker = new GameObject("PfMarker_HopsHide" + place.Substring("GrpHopsHide".Length));
        marker.transform.parent = group.transform;
        marker.transform.position = new Vector3(30f, 0f, 30f);
        Assert.True(PlayerLoop.RunUntil(() => hops.transform.position == marker.transform.position, 10));
        Assert.False(db._Visible);
        Assert.True(toolbar.IsTakingInput());
        Assert.Equal("DlgHopsKHideHint" + place.Substring("GrpHopsHide".Length), LastClip("VO_Pool"));
        PlayerLoop.RunFrames(2);
        Click(toolbar.FindItem("HelpBtn"));
        Assert.Equal("DlgHopsKHideHintLook", LastClip("VO_Pool"));

        // far off he isn't found; near his marker he is: a star, and he says so
        PlayerLoop.RunFrames(10);
        Assert.Equal(0, SceneData.GetGoldStars("HopsHide"));
        avatar.transform.position = new Vector3(28f, 0f, 28f);
        PlayerLoop.RunFrame();
        Assert.Equal(1, SceneData.GetGoldStars("HopsHide"));
        Assert.Equal("DlgHopsKHideWin", LastClip("VO_Pool"));

        // then he asks to play again; yes: he hides again, at a new place or the same one, and is found again
        Assert.True(PlayerLoop.RunUntil(() => db._Visible && LastClip("VO_Pool") == "DlgHopsKHidePlayAgain", 120));
        Click(db.FindItem("YesBtn"));
        string again = Application.LoadedLevels.Last();
        if (GameObject.Find(again) == null)
        {
            GameObject next = new GameObject("PfMarker_HopsHide" + again.Substring("GrpHopsHide".Length));
            next.transform.parent = new GameObject(again).transform;
            next.transform.position = new Vector3(-30f, 0f, 30f);
        }
        Transform hidden = GameObject.Find("PfMarker_HopsHide" + again.Substring("GrpHopsHide".Length)).transform;
        Assert.True(PlayerLoop.RunUntil(() => hops.transform.position == hidden.position, 10));
        avatar.transform.position = hidden.position - new Vector3(2f, 0f, 2f);
        PlayerLoop.RunFrame();
        Assert.Equal(2, SceneData.GetGoldStars("HopsHide"));

        // no ends the game, Hops back where he stood and the avatar at the game's marker
        Assert.True(PlayerLoop.RunUntil(() => db._Visible && LastClip("VO_Pool") == "DlgHopsKHidePlayAgain", 120));
        Click(db.FindItem("NoBtn"));
        PlayerLoop.RunFrame();
        Assert.False(gameObject.active);
        Assert.True(AvAvatar.pToolbar.active && ObClickable.pGlobalActive);
        Assert.Equal(new Vector3(3f, 0f, 0f), hops.transform.position);
        Assert.Equal(new Vector3(2f, 0f, -8f), avatar.transform.position);
        Assert.Equal(AvAvatarState.IDLE, AvAvatar.pState);
        Assert.Contains(again, Application.UnloadedLevels);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void HideAndSeekComesToItsDialogOnEveryVisitOnceItsTutorialsHavePlayed()
    {
        HopsHideGame game = HideLevel();
        ProductData.AddTutorial("tnHopsHideIntro");
        ProductData.AddTutorial("tnHopsHideReturn");
        game.gameObject.active = true;
        Assert.True(PlayerLoop.RunUntil(() => game._ConfirmDialogBox.GetComponent<UiGenericDB>()._Visible, 60));
        Assert.Equal("DlgHopsKHideBegin", LastClip("VO_Pool"));
    }

    // ---- job 33: flute game ----

    // the avatar as a level has it: controller and animation, its camera and toolbar, free to move
    private static GameObject Avatar()
    {
        GameObject avatar = new GameObject("PfAvatar");
        avatar.AddComponent<AvAvatarController>();
        avatar.AddComponent<Animation>();
        avatar.AddComponent<AvAvatarAnim>();
        AvAvatar.Init();
        AvAvatar.pToolbar = new GameObject("PfUiToolbar");
        AvAvatar.pAvatarCam = new GameObject("PfAvatarCamera");
        AvAvatar.pAvatarCam.AddComponent<Camera>();
        AvAvatar.pState = AvAvatarState.IDLE;
        return avatar;
    }

    [Fact]
    public void FluteGameLeadsTheAvatarToTheBucketHidingThePrizeAndLiftsIt()
    {
        SceneData.Init("Beach");
        GameObject avatar = Avatar();
        avatar.transform.position = new Vector3(0f, 0f, -20f);
        GameObject kiosk = new GameObject("PfPierreKiosk");
        kiosk.transform.position = new Vector3(0f, 0f, -10f);
        GameObject sign = new GameObject("PfStarSign_PierreFlute");
        sign.AddComponent<Renderer>();
        new GameObject("TextCamera").AddComponent<Camera>().transform.parent = sign.transform;
        new GameObject("StarTextGUIText").AddComponent<GUIText>();
        sign.AddComponent<StarSign>()._ModuleName = "PierreFlute";

        GameObject uiObject = new GameObject("PfUiPierreFlute");
        uiObject.active = false;
        UiPierreFlute ui = uiObject.AddComponent<UiPierreFlute>();
        ui._ItemInfo = new[]
        {
            Item("Flute", UiItemType.ANIM2D, 20, 20, 60, 200),
            Item("HelpBtn", UiItemType.BUTTON, 520, 420, 50, 50),
            Item("BackBtn", UiItemType.BUTTON, 580, 420, 50, 50),
        };
        uiObject.active = true;
        GameObject dbObject = new GameObject("PfPierreFluteUiGenericDB");
        dbObject.active = false;
        UiGenericDB db = dbObject.AddComponent<UiGenericDB>();
        db._ItemInfo = new[] { Item("YesBtn", UiItemType.BUTTON, 220, 300, 80, 50), Item("NoBtn", UiItemType.BUTTON, 340, 300, 80, 50) };
        db.enabled = false;
        dbObject.active = true;

        GameObject managerObject = new GameObject("PfPierreFluteManager");
        managerObject.active = false;
        PierreFluteManager flute = managerObject.AddComponent<PierreFluteManager>();
        managerObject.AddComponent<CoIdleManager>();
        db._MessageObject = managerObject;
        db._YesMessage = "DialogYes";
        db._NoMessage = "DialogNo";
        flute._Kiosk = kiosk;
        flute._Camera = new GameObject("PfPierreFluteCamera");
        flute._Camera.active = false;
        flute._FluteLevelSnds = Enumerable.Range(1, 5).Select(i => Clip("SfxFluteLevel" + i)).ToArray();
        flute._FluteFoundItemSnd = Clip("SfxFluteFound");
        flute._FluteColderSnd = Clip("SfxFluteColder");
        flute._WrongBucketSnd = Clip("SfxWrongBucket");
        flute._ShortIntroVO = Clip("DlgPierreShortIntro");
        flute._LongIntroVO = Clip("DlgPierreLongIntro");
        flute._ReadyToPlayVO = Clip("DlgPierreReady");
        flute._FrankieInstructionsVO = Clip("DlgFrankieInstructions");
        flute._HelpVO = Clip("DlgPierreHelp");
        flute._WinVO = Clip("DlgPierreWin");
        flute._PlayAgainVO = Clip("DlgPierrePlayAgain");
        flute._RewardItemObj = new GameObject("PfPierreReward");
        managerObject.active = true;

        // one of the five bucket groups is loaded, as its level holds it: five buckets, the prize under one
        Assert.False(AvAvatar.pToolbar.active);
        string group = Application.LoadedLevels.Last();
        Assert.StartsWith("GrpBePierre0", group);
        GameObject buckets = new GameObject(group);
        PierreFluteClickable[] bucket = new PierreFluteClickable[5];
        for (int i = 0; i < 5; i++)
        {
            GameObject b = new GameObject("PfBeachBucket0" + (i + 1));
            b.transform.parent = buckets.transform;
            b.transform.position = new Vector3(i * 8f - 16f, 0f, 10f);
            bucket[i] = b.AddComponent<PierreFluteClickable>();
            bucket[i]._TriggerRadius = 1.5f;
        }

        // the intro, then the dialog: yes starts the game
        Assert.True(PlayerLoop.RunUntil(() => db.enabled, 30));
        Assert.Equal("DlgPierreReady", LastClip("VO_Pool"));
        Assert.True(ProductData.TutorialComplete("PierreFlute"));
        Click(db.FindItem("YesBtn"));
        Assert.False(db.enabled);
        Assert.Equal("DlgFrankieInstructions", LastClip("VO_Pool"));

        // the flute plays higher the nearer the avatar comes to the prize: highest at one bucket only
        UiAnim2D meter = (UiAnim2D)ui.FindItem("Flute");
        int[] levels = new int[5];
        for (int i = 0; i < 5; i++)
        {
            avatar.transform.position = bucket[i].transform.position - new Vector3(0f, 0f, 1f);
            PlayerLoop.RunFrame();
            levels[i] = meter.GetCurrAnimID();
        }
        Assert.Single(levels, 5);
        int prize = Array.IndexOf(levels, 5);
        avatar.transform.position = new Vector3(0f, 0f, -20f);
        PlayerLoop.RunFrame();
        Assert.Equal(0, meter.GetCurrAnimID());
        Assert.Equal("SfxFluteColder", LastClip("SFX_Pool"));

        // a wrong bucket, reached and clicked, lifts to show nothing and goes down again
        int wrong = (prize + 1) % 5;
        Vector3 wrongAt = bucket[wrong].transform.position;
        avatar.transform.position = wrongAt - new Vector3(0f, 0f, 1f);
        bucket[wrong].OnMouseEnter();
        bucket[wrong].OnMouseUp();
        Assert.True(flute._Camera.active);
        Assert.True(PlayerLoop.RunUntil(() => LastClip("SFX_Pool") == "SfxWrongBucket", 60));
        Assert.True(PlayerLoop.RunUntil(() => AvAvatar.pState == AvAvatarState.IDLE, 120));
        Assert.Equal(wrongAt, bucket[wrong].transform.position);
        Assert.False(flute._Camera.active);

        // the prize's bucket lifts to show it: a star, the win, and the dialog asking to play again; no ends the game
        avatar.transform.position = bucket[prize].transform.position - new Vector3(0f, 0f, 1f);
        bucket[prize].OnMouseEnter();
        bucket[prize].OnMouseUp();
        Assert.True(PlayerLoop.RunUntil(() => meter.GetCurrAnimID() == 6, 60));
        Assert.Equal(1, SceneData.GetGoldStars("PierreFlute"));
        Assert.True(PlayerLoop.RunUntil(() => db.enabled && LastClip("VO_Pool") == "DlgPierrePlayAgain", 60));
        Click(db.FindItem("NoBtn"));
        Assert.False(managerObject.active);
        Assert.True(AvAvatar.pToolbar.active);
        Assert.Equal(kiosk.transform.position - Vector3.forward * 5, avatar.transform.position);
        Assert.Contains(group, Application.UnloadedLevels);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // ---- job 34: music ----

    // an instrument of the music room: clickable, telling the room, with its playing animation
    private static GameObject Instrument(string inName, GameObject inRoom)
    {
        GameObject go = new GameObject(inName);
        go.AddComponent<Animation>().clip = new AnimationClip("Play", 2f);
        go.AddComponent<ObClickable>()._MessageObject = inRoom;
        return go;
    }

    private static void Tap(GameObject inInstrument)
    {
        ObClickable clickable = inInstrument.GetComponent<ObClickable>();
        clickable.OnMouseEnter();
        clickable.OnMouseUp();
        clickable.OnMouseExit();
    }

    private static SnIChannel Part(int inInstrument, int inClip)
    {
        return SnChannel.FindChannel("Instrument_Pool", "PsMusicInstrument" + inInstrument + "Channel" + inClip);
    }

    [Fact]
    public void MusicRoomPlaysEachTappedInstrumentInTimeAfterTheIntroAndLeavesForTownAndACutSceneEndCountsAsAVisit()
    {
        GameObject room = new GameObject("PfPsMusic");
        room.active = false;
        PsMusic music = room.AddComponent<PsMusic>();
        room.AddComponent<CoIdleManager>();
        music._PsMusicTable = (TextAsset)Resources.Load("TbPsMusic");
        music._Guitar = Instrument("PsGuitarRoot", room);
        music._Drums = Instrument("PfPsDrums", room);
        music._Sax = Instrument("PfPsSaxophone", room);
        music._Trumpet = Instrument("PfPsTrumpet", room);
        music._Piano = Instrument("PfPsPiano", room);
        music._ShortIntroVO = Clip("DlgPsMusicShortIntro");
        music._LongIntroVO = Clip("DlgPsMusicLongIntro");
        music._HelpVOs = new[] { Clip("DlgPsMusicHelp01"), Clip("DlgPsMusicHelp02") };
        GameObject bar = new GameObject("PfUiXsAppButtons");
        bar.active = false;
        UiXsAppButtons buttons = bar.AddComponent<UiXsAppButtons>();
        buttons._ItemInfo = new[] { Item("XsBtnBack", UiItemType.BUTTON, 10, 420, 50, 50), Item("XsBtnHelp", UiItemType.BUTTON, 70, 420, 50, 50) };
        buttons._MessageForwardObject = room;
        bar.active = true;
        room.active = true;

        // the music set's bundle: every part starts at once, looping and silent; the first visit hears the long intro,
        // then both help lines, and only then are the instruments taken
        Assert.True(PlayerLoop.RunUntil(() => Part(4, 2) != null, 30));
        Assert.True(Part(1, 0).pIsPlaying && Part(1, 0).pLoop);
        Assert.Equal(0f, Part(1, 0).pVolume);
        Assert.Equal("MusDrums01", Part(1, 0).pClip.name);
        Assert.Equal("DlgPsMusicLongIntro", LastClip("VO_Pool"));
        Tap(music._Drums);
        Assert.Equal(0f, Part(1, 0).pVolume);
        Assert.True(PlayerLoop.RunUntil(() => music._Drums.GetComponent<ObClickable>()._Active, 30));
        Assert.Equal("DlgPsMusicHelp02", LastClip("VO_Pool"));
        Assert.True(ProductData.TutorialComplete("PsMusic"));
        Assert.True(buttons.IsTakingInput());

        // a tap unmutes an instrument's part and plays it; the next mutes it and moves it on to its next clip
        Tap(music._Drums);
        Assert.Equal(1f, Part(1, 0).pVolume);
        Assert.NotNull(music._Drums.animation["Play"]);
        Tap(music._Drums);
        Assert.Equal(0f, Part(1, 0).pVolume);
        Tap(music._Drums);
        Assert.Equal(1f, Part(1, 1).pVolume);

        // the whole band plays its song together
        foreach (GameObject instrument in new[] { music._Guitar, music._Sax, music._Trumpet, music._Piano }) Tap(instrument);
        PlayerLoop.RunFrames(10);
        Assert.Equal(new[] { 1f, 1f, 1f, 1f, 1f }, new[] { Part(0, 0), Part(1, 1), Part(2, 0), Part(3, 0), Part(4, 0) }.Select(c => c.pVolume));
        Assert.True(Enumerable.Range(0, 5).All(i => Part(i, 0).pIsPlaying));

        // back to town behind the loading screen, by the music house's door
        WiiLoadingScreen screen = new GameObject("PfWiiLoadingScreen").AddComponent<WiiLoadingScreen>();
        screen._ImageTextures = new Texture[] { new Texture2D(4, 4) };
        screen._FadeTexture = new Texture2D(4, 4);
        Click(buttons.FindItem("XsBtnBack"));
        Assert.Equal("PfMarker_MusicHouseExit", AvAvatar.pStartLocation);
        Assert.False(Part(1, 1).pIsPlaying);
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "LoadTransition", 200));
        Assert.Equal("Town", WiiLoadTransition.mNextLevel);

        // a cut scene's end keeper: no clicks in the world while it plays, and its end counts as a visit
        PsCutSceneMain cutScene = new GameObject("PfPsCutSceneMain").AddComponent<PsCutSceneMain>();
        PlayerLoop.RunFrame();
        Assert.False(ObClickable.pGlobalActive);
        cutScene.SendMessage("OnCutSceneMessage", new CsCutSceneEvent(CsCutSceneEventType.END, ""));
        Assert.Equal("Visit", PlayerPrefs.GetString(TaskManager.PrefsKey_TaskCompletionType, ""));
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
