using UnityEngine;
using Xunit;
using static JobUi;

// Job 12: the Learning House as its level joins it: PfLearningHouse (LhLessonMenu, idle manager), the toolbar
// PfLearningHouseUi (UiLearningHouse), the bunny, the hat prefab and markers, three cards, a present, the decor
// manager and the decor's spline; activities, lessons and rewards from data/ (TbLearningActivities.xml and
// TbLGLessons.xml in RS_CONTENT, RS_DATA/TbRewards.xml). Stand-in physics and animation send nothing, so the clicks
// on hats and cards (OnMouseUp) and the bunny's hat tap (its Play animation at 1.33 s) are sent here.
public class LearningHouseJobTests : StartupTest
{
    private static LhLessonMenu sMenu;
    private static GameObject[] sCards;
    private static UiBackpackMenu sBackpack;

    private static GameObject Marker(string inName, float inX, float inY)
    {
        GameObject marker = new GameObject(inName);
        marker.transform.position = new Vector3(inX, inY, 0f);
        return marker;
    }

    private static UiItemInfo Button(string inName, float inX, float inY)
    {
        return JobUi.Item(inName, UiItemType.BUTTON, inX, inY, 40f, 40f);
    }

    // the level's objects, as the LearningHouse level holds them each time it loads
    private static void BuildLevel()
    {
        GameObject ui = new GameObject("PfLearningHouseUi");
        ui.active = false;
        ui.AddComponent<UiLearningHouse>()._ItemInfo = new[]
        {
            Button("BackBtn", 10, 430), Button("HelpBtn", 590, 430), Button("HatScrollLt", 10, 200),
            Button("HatScrollRt", 590, 200), Button("CardScrollLt", 10, 330), Button("CardScrollRt", 590, 330),
            Button("InventoryBtn", 300, 430),
        };
        sBackpack = Backpack(ui);
        Wake(Add<UiCursorManager>("PfUiCursorManager", Item("Loading", UiItemType.ITEM, 0, 0, 64, 64)), true);

        GameObject go = new GameObject("PfLearningHouse");
        go.active = false;
        sMenu = go.AddComponent<LhLessonMenu>();
        go.AddComponent<CoIdleManager>();
        sMenu._MainCamera = new GameObject("Main Camera").AddComponent<Camera>();
        sMenu._Bunny = new GameObject("PfMagicBunny");
        sMenu._Bunny.AddComponent<Animation>();
        sMenu._Bunny.AddComponent<LhMagicBunny>();
        sMenu._ActIconList = new Texture[] { Tex("IcoActCritter"), Tex("IcoActDucky"), Tex("IcoActCrates") };
        sMenu._ActVoList = new[] { Clip("VoActCritter"), Clip("VoActDucky"), Clip("VoActCrates") };
        sMenu._LessonIconList = new Texture[] { Tex("IcoLesNumbers"), Tex("IcoLesLetters"), Tex("IcoLesShapes") };
        sMenu._HatMarkers = new GameObject[5];
        for (int i = 0; i < 5; i++) sMenu._HatMarkers[i] = Marker("PfMarker_Hat" + i, -4f + 2f * i, 2f);
        sMenu._HatNormalTexture = Tex("TxHat");
        sMenu._HatHighlightTexture = Tex("TxHatHighlight");
        sCards = new GameObject[3];
        sMenu._CardMarkers = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            sCards[i] = new GameObject("PfLhCard" + i);
            sCards[i].active = false;
            sCards[i].AddComponent<LhMagicCard>();
            sMenu._CardMarkers[i] = Marker("PfMarker_Card" + i, -3f + 3f * i, -1f);
        }
        sMenu._CardList = sCards;
        sMenu._CardMasteredTex = Tex("TxCardMastered");
        sMenu._CardNormalTex = Tex("TxCard");
        // the hat prefab (kept off the markers)
        GameObject hat = new GameObject("PfLhHat");
        hat.transform.position = new Vector3(0f, 100f, 0f);
        hat.AddComponent<Animation>();
        hat.AddComponent<LhMagicHat>();
        sMenu._HatPrefab = hat;
        sMenu._CardParticles = new GameObject("PfCardBurst");
        sMenu._CardParticles.AddComponent<ParticleEmitter>();
        sMenu._PresentParticles = new GameObject("PfPresentBurst");
        sMenu._PresentParticles.AddComponent<ParticleEmitter>();
        GameObject present = new GameObject("PfLhPresent");
        present.active = false;
        present.AddComponent<LhMagicPresent>();
        sMenu._Presents = new[] { present };
        sMenu._DiscDecor = new GameObject("PfDecorDisc");
        sMenu._CenterMarker = Marker("PfMarker_Center", 0f, 0f);
        sMenu._PresentStartMarker = Marker("PfMarker_PresentStart", 0f, 3f);
        sMenu._PresentEndMarker = Marker("PfMarker_PresentEnd", 0f, 0f);
        sMenu._LongIntroVO = new[] { Clip("VoIntro0"), Clip("VoIntro1"), Clip("VoIntro2"), Clip("VoIntro3") };
        sMenu._ShortIntroVO = Clip("VoIntroShort");
        sMenu._HelpVOs = new[] { Clip("VoHelp") };
        sMenu._MasteredVO = Clip("VoMastered");
        sMenu._NotMasteredVO = Clip("VoNotMastered");
        sMenu._AllGamesVO = Clip("VoAllGames");
        sMenu._SndHatSelect = Clip("SfxHat");
        sMenu._SndCardSelect = Clip("SfxCard");
        sMenu._SndPresent = Clip("SfxPresent");
        sMenu._BackgroundMusic = Clip("MusLearningHouse");

        // the rewards' objects and the path the reward flies off along
        DecorManager decor = new GameObject("PfDecorManager").AddComponent<DecorManager>();
        DecorManager.DecorItem sunflower = new DecorManager.DecorItem();
        sunflower._Name = "DecorSunflower";
        sunflower._Object = new GameObject("PfDecorSunflower");
        sunflower._Sound = Clip("VoSunflower");
        DecorManager.DecorItem disc = new DecorManager.DecorItem();
        disc._Name = "DecorDiscJazz";
        disc._Sound = Clip("VoDiscJazz");
        decor._ItemList = new[] { sunflower, disc };
        GameObject spline = new GameObject("PfLhDecorSpline");
        Marker("PfLhDecorSpline0", 0f, 0f).transform.parent = spline.transform;
        Marker("PfLhDecorSpline1", 3f, -3f).transform.parent = spline.transform;

        go.active = true;
        ui.active = true;
        foreach (GameObject card in sCards) card.active = true;
    }

    private static LhMagicHat MiddleHat()
    {
        foreach (LhMagicHat hat in Object.FindObjectsOfType(typeof(LhMagicHat)))
        {
            if (hat.name.StartsWith("Hat0") && hat.pPos == 2) return hat;
        }
        return null;
    }

    // a new player's first visit: the long intro shows the middle hat's cards at the bunny's tap, then hats and cards
    // take clicks; the right arrow brings the first activity's hat to the middle, where it is picked (its lesson card
    // comes in at the bunny's tap), and on round past the last hat to connect the dots, the twelfth activity, whose one
    // lesson card comes in the middle
    internal static void PickTheDotsHat()
    {
        // the player of the first slot goes to the Learning House, whose load restarts the console
        StartGame();
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "GameMenu", 300));
        LoadSlot(1, false);
        WiiFrameUpdate.pGameMode = GameMode.Story;
        LevelStarted();
        RsResourceManager.LoadLevel("LearningHouse");
        ComeBackAfterTheRestart();
        Assert.True(PlayerLoop.RunUntil(() => LhStatics.pActivityIndex == 1, 100));
        sMenu.SendMessage("PlayHatTap");
        Assert.True(PlayerLoop.RunUntil(() => !sMenu.pIntroPlaying, 100));

        Play("click 610 220\nwait 60");
        LhMagicHat hat = MiddleHat();
        Assert.Equal(0, hat.pIdx);
        hat.SendMessage("OnMouseUp");
        Assert.Equal(1, LhStatics.pActivityID);
        sMenu.SendMessage("PlayHatTap");

        for (int i = 0; i < 4; i++) Play("wait 60\nclick 610 220");
        PlayerLoop.RunFrames(60);
        hat = MiddleHat();
        Assert.Equal(11, hat.pIdx);
        hat.SendMessage("OnMouseUp");
        Assert.Equal(12, LhStatics.pActivityID);
        sMenu.SendMessage("PlayHatTap");
        PlayerLoop.RunFrames(60);
    }

    // the activity's level once it loads: the stars taken in order master the lesson, and the done box's button goes
    // back; the Learning House's load restarts the console (the game's statics start afresh, the persistent values
    // stay, the save slot is read back), and the level comes back with the lesson's card and a reward out of a present
    private static void PlayTheDotsAndComeBack()
    {
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "DtDots", 300));
        UiDtDots labels;
        GameObject bar;
        LessonActivitiesJobTests.DotsLevel(out labels, out bar);
        Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("Dot02") != null, 20));
        PlayerLoop.RunFrames(5);
        for (int i = 0; i < 3; i++)
        {
            GameObject.Find("Dot0" + i).SendMessage("OnMouseUp");
            PlayerLoop.RunFrames(90);
        }
        Assert.True(PlayerLoop.RunUntil(() => LessonActivitiesJobTests.Shown(bar, typeof(UiXsDoneDB)), 2000));
        Play("click 400 425");
        ComeBackAfterTheRestart();
        Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("DecorReward") != null, 100));
    }

    // the load of the Learning House restarts the console: the start reloads the player's slot and loads the level
    private static void ComeBackAfterTheRestart()
    {
        Assert.True(PlayerLoop.RunUntil(() => Application.Executed.Count > 0, 100));
        Restart();
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "LearningHouse", 300));
        BuildLevel();
    }

    // the mastered voice over, the bunny taps the hat again for the present, and the reward flies off along its path
    private static void TakeThePresent()
    {
        PlayerLoop.RunFrames(30);
        sMenu.SendMessage("PlayHatTap");
        Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("DecorReward") == null, 300));
    }

    /// <summary>The lesson on the middle card played and mastered, and its reward taken.</summary>
    internal static void MasterTheMiddleLesson()
    {
        sCards[1].SendMessage("OnMouseUp");
        PlayTheDotsAndComeBack();
        TakeThePresent();
    }

    [Fact]
    public void LessonPickedFromItsHatAndCardLaunchesItsActivityAndItsMasteryOnReturnGivesAReward()
    {
        PickTheDotsHat();
        Assert.True(Vector3.Distance(sMenu._CardMarkers[1].transform.position, sCards[1].transform.position) <= 0.1f);
        Assert.Equal(Vector3.one, sCards[1].transform.localScale);
        Assert.False(sCards[0].active || sCards[2].active);

        // the card: its lesson's content goes to the activity, whose level loads
        sCards[1].SendMessage("OnMouseUp");
        Assert.Equal(12, CmLessonData.pActivityID);
        Assert.Equal(1, CmLessonData.pLessonID);
        Assert.Equal("ConnectStarsContent.xml", CmLessonData.pContentFile);
        Assert.Equal("ConnectStarsContent1to10", CmLessonData.pContentTableName);
        Assert.Equal("ContentNumbers.unity3d", CmLessonData.pAssetBundleName);
        Assert.False(CmLessonData.pIsExposure);
        Assert.True(CmLessonData.pPlayTutorial);
        Assert.True(CmLessonData.pSetByLessonMenu);

        // played and mastered: on return the mastery and the lesson's tutorial are kept, the lesson's card comes back
        // at once, and the first reward is carried
        PlayTheDotsAndComeBack();
        Assert.True(MasteryData.IsMastered(12, 1));
        Assert.True(ProductData.TutorialComplete("A12L1"));
        Assert.False(LhStatics.pLaunchedLesson);
        Assert.Equal(1, InventoryData.GetQuantity("DecorSunflower"));
        Assert.Equal(1, PresentData.pInstance.Index);
        TakeThePresent();
        Assert.True(Vector3.Distance(sMenu._CardMarkers[1].transform.position, sCards[1].transform.position) <= 0.1f);
        Assert.False(sMenu.pIntroPlaying);

        // the inventory button opens the backpack on its decor page, which shows the reward; its close button gives the
        // clicks back to the Learning House, whose hat arrow turns the hats again
        int middle = MiddleHat().pIdx;
        Play("click 320 450\nwait 2");
        Assert.Equal(1, sBackpack.GetNumItems());
        Assert.Equal("DecorSunflower", ((InventoryItemData)sBackpack.FindItemAt(0).GetUserData())._PrefabFullName);
        Play("click 610 40\nwait 2\nclick 610 220\nwait 60");
        Assert.NotEqual(middle, MiddleHat().pIdx);

        // the game saved the mastery in the player's slot: read back from the console's storage, the slot holds it
        Assert.True(PlayerLoop.RunUntil(() => WiiFrameUpdate.pLastSaveComplete, 60));
        LoadSlot(1, true);
        MasteryData.Init();
        Assert.True(MasteryData.IsMastered(12, 1));
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
