using System.Reflection;
using UnityEngine;
using Xunit;
using static JobUi;

// Job 12: the Learning House as its level joins it: PfLearningHouse (LhLessonMenu, idle manager), the toolbar
// PfLearningHouseUi (UiLearningHouse), the bunny, the hat prefab and markers, three cards, a present, the decor
// manager and the decor's spline; activities, lessons and rewards from data/ (TbLearningActivities.xml and
// TbLGLessons.xml in RS_CONTENT, RS_DATA/TbRewards.xml). Stand-in physics and animation send nothing, so the clicks
// on hats and cards (OnMouseUp) and the bunny's hat tap (its Play animation at 1.33 s) are sent here.
public class LearningHouseJobTests : EngineTest
{
    private LhLessonMenu mMenu;
    private UiLearningHouse mToolbar;
    private GameObject[] mCards;

    public LearningHouseJobTests()
    {
        WsWebService.InitGameSaveData();
    }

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
    private void BuildLevel()
    {
        GameObject ui = new GameObject("PfLearningHouseUi");
        ui.active = false;
        mToolbar = ui.AddComponent<UiLearningHouse>();
        mToolbar._ItemInfo = new[]
        {
            Button("BackBtn", 10, 430), Button("HelpBtn", 590, 430), Button("HatScrollLt", 10, 200),
            Button("HatScrollRt", 590, 200), Button("CardScrollLt", 10, 330), Button("CardScrollRt", 590, 330),
        };

        GameObject go = new GameObject("PfLearningHouse");
        go.active = false;
        mMenu = go.AddComponent<LhLessonMenu>();
        go.AddComponent<CoIdleManager>();
        mMenu._MainCamera = new GameObject("Main Camera").AddComponent<Camera>();
        mMenu._Bunny = new GameObject("PfMagicBunny");
        mMenu._Bunny.AddComponent<Animation>();
        mMenu._Bunny.AddComponent<LhMagicBunny>();
        mMenu._ActIconList = new Texture[] { Tex("IcoActCritter"), Tex("IcoActDucky"), Tex("IcoActCrates") };
        mMenu._ActVoList = new[] { Clip("VoActCritter"), Clip("VoActDucky"), Clip("VoActCrates") };
        mMenu._LessonIconList = new Texture[] { Tex("IcoLesNumbers"), Tex("IcoLesLetters"), Tex("IcoLesShapes") };
        mMenu._HatMarkers = new GameObject[5];
        for (int i = 0; i < 5; i++) mMenu._HatMarkers[i] = Marker("PfMarker_Hat" + i, -4f + 2f * i, 2f);
        mMenu._HatNormalTexture = Tex("TxHat");
        mMenu._HatHighlightTexture = Tex("TxHatHighlight");
        mCards = new GameObject[3];
        mMenu._CardMarkers = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            mCards[i] = new GameObject("PfLhCard" + i);
            mCards[i].active = false;
            mCards[i].AddComponent<LhMagicCard>();
            mMenu._CardMarkers[i] = Marker("PfMarker_Card" + i, -3f + 3f * i, -1f);
        }
        mMenu._CardList = mCards;
        mMenu._CardMasteredTex = Tex("TxCardMastered");
        mMenu._CardNormalTex = Tex("TxCard");
        // the hat prefab (kept off the markers)
        GameObject hat = new GameObject("PfLhHat");
        hat.transform.position = new Vector3(0f, 100f, 0f);
        hat.AddComponent<Animation>();
        hat.AddComponent<LhMagicHat>();
        mMenu._HatPrefab = hat;
        mMenu._CardParticles = new GameObject("PfCardBurst");
        mMenu._CardParticles.AddComponent<ParticleEmitter>();
        mMenu._PresentParticles = new GameObject("PfPresentBurst");
        mMenu._PresentParticles.AddComponent<ParticleEmitter>();
        GameObject present = new GameObject("PfLhPresent");
        present.active = false;
        present.AddComponent<LhMagicPresent>();
        mMenu._Presents = new[] { present };
        mMenu._DiscDecor = new GameObject("PfDecorDisc");
        mMenu._CenterMarker = Marker("PfMarker_Center", 0f, 0f);
        mMenu._PresentStartMarker = Marker("PfMarker_PresentStart", 0f, 3f);
        mMenu._PresentEndMarker = Marker("PfMarker_PresentEnd", 0f, 0f);
        mMenu._LongIntroVO = new[] { Clip("VoIntro0"), Clip("VoIntro1"), Clip("VoIntro2"), Clip("VoIntro3") };
        mMenu._ShortIntroVO = Clip("VoIntroShort");
        mMenu._HelpVOs = new[] { Clip("VoHelp") };
        mMenu._MasteredVO = Clip("VoMastered");
        mMenu._NotMasteredVO = Clip("VoNotMastered");
        mMenu._AllGamesVO = Clip("VoAllGames");
        mMenu._SndHatSelect = Clip("SfxHat");
        mMenu._SndCardSelect = Clip("SfxCard");
        mMenu._SndPresent = Clip("SfxPresent");
        mMenu._BackgroundMusic = Clip("MusLearningHouse");

        // the rewards' objects and the path the reward flies off along
        DecorManager decor = new GameObject("PfDecorManager").AddComponent<DecorManager>();
        DecorManager.DecorItem sunflower = new DecorManager.DecorItem();
        sunflower._Name = "DecorSunflower";
        sunflower._Object = new GameObject("PfDecorSunflower");
        sunflower._Sound = Clip("VoSunflower");
        decor._ItemList = new[] { sunflower };
        GameObject spline = new GameObject("PfLhDecorSpline");
        Marker("PfLhDecorSpline0", 0f, 0f).transform.parent = spline.transform;
        Marker("PfLhDecorSpline1", 3f, -3f).transform.parent = spline.transform;

        go.active = true;
        ui.active = true;
        foreach (GameObject card in mCards) card.active = true;
    }

    private LhMagicHat MiddleHat()
    {
        foreach (LhMagicHat hat in Object.FindObjectsOfType(typeof(LhMagicHat)))
        {
            if (hat.name.StartsWith("Hat0") && hat.pPos == 2) return hat;
        }
        return null;
    }

    [Fact]
    public void LessonPickedFromItsHatAndCardLaunchesItsActivityAndItsMasteryOnReturnGivesAReward()
    {
        // a new player: the long intro shows the middle hat's cards at the bunny's tap, then hats and cards take clicks
        ProductData.Init();
        LevelLoadingJobTests.StartGame("LearningHouse");
        BuildLevel();
        Assert.True(PlayerLoop.RunUntil(() => LhStatics.pActivityIndex == 1, 100));
        mMenu.SendMessage("PlayHatTap");
        Assert.True(PlayerLoop.RunUntil(() => !mMenu.pIntroPlaying, 100));

        // the right arrow brings the first activity's hat to the middle, where it is picked; its lesson card comes
        // in at the bunny's tap
        Play("click 610 220\nwait 60");
        LhMagicHat hat = MiddleHat();
        Assert.Equal(0, hat.pIdx);
        hat.SendMessage("OnMouseUp");
        Assert.Equal(1, LhStatics.pActivityID);
        mMenu.SendMessage("PlayHatTap");

        // on round past the last hat to connect the dots, the twelfth activity: its one lesson card comes in the middle
        for (int i = 0; i < 4; i++) Play("wait 60\nclick 610 220");
        PlayerLoop.RunFrames(60);
        hat = MiddleHat();
        Assert.Equal(11, hat.pIdx);
        hat.SendMessage("OnMouseUp");
        Assert.Equal(12, LhStatics.pActivityID);
        mMenu.SendMessage("PlayHatTap");
        PlayerLoop.RunFrames(60);
        Assert.True(Vector3.Distance(mMenu._CardMarkers[1].transform.position, mCards[1].transform.position) <= 0.1f);
        Assert.Equal(Vector3.one, mCards[1].transform.localScale);
        Assert.False(mCards[0].active || mCards[2].active);

        // the card: its lesson's content goes to the activity, whose level loads
        mCards[1].SendMessage("OnMouseUp");
        Assert.Equal(12, CmLessonData.pActivityID);
        Assert.Equal(1, CmLessonData.pLessonID);
        Assert.Equal("ConnectStarsContent.xml", CmLessonData.pContentFile);
        Assert.Equal("ConnectStarsContent1to10", CmLessonData.pContentTableName);
        Assert.Equal("ContentNumbers.unity3d", CmLessonData.pAssetBundleName);
        Assert.False(CmLessonData.pIsExposure);
        Assert.True(CmLessonData.pPlayTutorial);
        Assert.True(CmLessonData.pSetByLessonMenu);
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "DtDots" && !WiiLoadingScreen.pActive, 300));

        // the activity's level: the stars taken in order master the lesson, and the done box's button goes back; the
        // Learning House's load restarts the console (the game's statics start afresh, the persistent values stay, the
        // save slot is read back): mastery and the lesson's tutorial are kept, the lesson's card comes back at once,
        // and the first reward flies out of a present and off along its path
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
        Assert.True(PlayerLoop.RunUntil(() => Application.Executed.Count > 0, 100));
        byte[] slot = WsWebService.SaveGameSaveData();
        PlayerLoop.Reset();
        typeof(EngineTest).GetMethod("FreshStatics", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        Assert.True(WsWebService.LoadGameSaveData(slot));
        LevelLoadingJobTests.StartGame("Startup");
        Assert.True(RsResourceManager.ProcessReset());
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "LearningHouse", 100));
        BuildLevel();
        Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("DecorReward") != null, 100));
        Assert.True(MasteryData.IsMastered(12, 1));
        Assert.True(ProductData.TutorialComplete("A12L1"));
        Assert.False(LhStatics.pLaunchedLesson);
        Assert.Equal(1, InventoryData.GetQuantity("DecorSunflower"));
        Assert.Equal(1, PresentData.pInstance.Index);
        // the mastered voice over, the bunny taps the hat again for the present
        PlayerLoop.RunFrames(30);
        Assert.True(Vector3.Distance(mMenu._CardMarkers[1].transform.position, mCards[1].transform.position) <= 0.1f);
        mMenu.SendMessage("PlayHatTap");
        Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("DecorReward") == null, 300));
        Assert.False(mMenu.pIntroPlaying);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
