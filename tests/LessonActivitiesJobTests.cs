using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Jobs 35-39: the learning activities (connect the dots, the ducky reveal, crates, chest sequence, bug catcher),
// each started from its entry component as its level holds it, with the lesson's default content, and played
// through a round: a wrong answer, a right one, and the round's end with its done box.
public class LessonActivitiesJobTests : EngineTest
{
    public LessonActivitiesJobTests()
    {
        // the frame count starts again with each test; the game's own count never goes back
        UiInterface.mClickProcessedFrame = -1;
        CmLessonData.pSetByLessonMenu = false;
        CmLessonData.pPlayTutorial = false;
        CmLessonData.pTargetMasteryPercentage = 50f;
        CmLessonData.pIsExposure = false;
        CmLessonData.pCurMastered = false;
        SnChannel.pGlobalVolume = 1f;
    }

    private static AudioClip Clip(string name)
    {
        return new AudioClip(name, 1f);
    }

    private static AudioClip[] Clips(string name, int count)
    {
        AudioClip[] clips = new AudioClip[count];
        for (int i = 0; i < count; i++) clips[i] = Clip(name + i);
        return clips;
    }

    private static Texture Tex(string name)
    {
        Texture2D t = new Texture2D(4, 4);
        t.name = name;
        return t;
    }

    private static UiItemInfo Item(string name, UiItemType type, float x, float y, float w, float h)
    {
        UiItemInfo info = new UiItemInfo();
        info._Name = name;
        info._Type = type;
        info._Pos = new Vector2(x, y);
        info._Rect = new Rect(0f, 0f, w, h);
        return info;
    }

    // the shared toolbar (help, back, speaker) with its done and incomplete boxes, forwarding to the activity
    private static GameObject AppButtons(GameObject activity, string activityUi)
    {
        GameObject go = new GameObject("PfUiXsAppButtons");
        go.active = false;
        UiXsAppButtons bar = (UiXsAppButtons)go.AddComponent(typeof(UiXsAppButtons));
        bar._ItemInfo = new[]
        {
            Item("XsBtnBack", UiItemType.BUTTON, 10, 10, 60, 60),
            Item("XsBtnHelp", UiItemType.BUTTON, 80, 10, 60, 60),
            Item("XsBtnSpeaker", UiItemType.ANIM2D, 150, 10, 60, 60),
        };
        bar._MessageForwardObject = activity;
        bar._MessageForwardUI = activityUi;
        UiXsDoneDB done = (UiXsDoneDB)go.AddComponent(typeof(UiXsDoneDB));
        done._ItemInfo = new[] { Item("AniPresent", UiItemType.ITEM, 300, 40, 100, 100), Item("BtnDoneDB", UiItemType.BUTTON, 350, 400, 100, 50) };
        done._VOs = new[] { Clip("VoDone") };
        done._Visible = false;
        UiXsIncompleteDB incomplete = (UiXsIncompleteDB)go.AddComponent(typeof(UiXsIncompleteDB));
        incomplete._ItemInfo = new[] { Item("BtnIncompleteDB", UiItemType.BUTTON, 350, 400, 100, 50) };
        incomplete._VOs = new[] { Clip("VoIncomplete") };
        incomplete._Visible = false;
        return go;
    }

    private static GameObject Plane(string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent(typeof(Renderer));
        return go;
    }

    private static void Activate(params GameObject[] objects)
    {
        foreach (GameObject go in objects) go.active = true;
    }

    private static string VoPlaying()
    {
        return SnChannel.FindChannel("VO_Pool", "VOChannel").pClip.name;
    }

    private static bool Shown(GameObject appButtons, Type box)
    {
        return ((UiInterface)appButtons.GetComponent(box))._Visible;
    }

    [Fact]
    public void ConnectTheDotsTakesTheStarsInOrderAndRevealsThePicture()
    {
        GameObject cam = new GameObject("Main Camera");
        cam.AddComponent(typeof(Camera));
        cam.transform.position = new Vector3(0f, 0f, -10f);

        GameObject main = new GameObject("PfDtMain");
        main.active = false;
        DtDotsMain dots = (DtDotsMain)main.AddComponent(typeof(DtDotsMain));
        main.AddComponent(typeof(CoIdleManager));
        dots._MainCamera = (Camera)cam.GetComponent(typeof(Camera));
        dots._PuzImagePlane = Plane("PuzImage");
        dots._FullImagePlane = Plane("FullImage");
        dots._FullImagePlane.AddComponent(typeof(DtFadeObj));
        dots._FullImagePlane.renderer.material.color = new Color(1f, 1f, 1f, 0f);
        dots._CheaterImageList = new[] { Tex("dot0101") };
        dots._FullImageList = new[] { Tex("dot0102") };
        GameObject star = Plane("PfDtStar");
        star.transform.position = new Vector3(100f, 100f, 100f);
        star.AddComponent(typeof(DtStar));
        star.AddComponent(typeof(ObClickable));
        star.AddComponent(typeof(DtFadeObj));
        dots._DotPrefab = star;
        GameObject line = new GameObject("PfDtLine");
        line.AddComponent(typeof(LineRenderer));
        line.AddComponent(typeof(DtFadeObj));
        dots._LRPrefab = line;
        dots._LongIntroVO = Clip("VoDtLongIntro");
        dots._ShortIntroVO = Clip("VoDtShortIntro");
        dots._DirectionsVO = Clip("VoDtDirections");
        dots._CorrectVOs = Clips("VoDtCorrect", 2);
        dots._WrongVOs = Clips("VoDtWrong", 2);
        dots._HelpVOs = Clips("VoDtHelp", 1);
        dots._SetDoneVO = Clip("VoDtSetDone");
        dots._WinVO = Clip("VoDtWin");
        dots._SndCorrect = Clip("SfxDtCorrect");
        dots._SndWrong = Clip("SfxDtWrong");
        dots._BackgroundMusic = Clip("MusDt");
        dots._ContentDataTextAsset = (TextAsset)Resources.Load("DtConnectStarsCoords");

        GameObject ui = new GameObject("PfUiDots");
        ui.active = false;
        UiDtDots uiDots = (UiDtDots)ui.AddComponent(typeof(UiDtDots));
        List<UiItemInfo> labels = new List<UiItemInfo>();
        for (int i = 0; i < 10; i++) labels.Add(Item("TxtDot0" + i, UiItemType.TEXT, 0, 0, 30, 20));
        uiDots._ItemInfo = labels.ToArray();
        GameObject comet = Plane("PfDtComet");
        comet.AddComponent(typeof(DtComet));
        comet.AddComponent(typeof(DtFadeObj));
        new GameObject("PfPrtCometSparkle").AddComponent(typeof(EllipsoidParticleEmitter));
        GameObject bar = AppButtons(main, "");
        Activate(ui, bar, main);

        // the stars of set 1 are placed, labelled 1 to 3, and the intro and directions play
        PlayerLoop.RunUntil(() => GameObject.Find("Dot02") != null, 20);
        Assert.Equal("3", ((UiText)uiDots.FindItem("TxtDot02")).GetText());
        PlayerLoop.RunFrames(5);

        // star 2 before star 1 is wrong; then 1, 2 and 3 in order, the comet drawing the line behind it
        GameObject.Find("Dot01").SendMessage("OnMouseUp");
        Assert.StartsWith("VoDtWrong", VoPlaying());
        for (int i = 0; i < 3; i++)
        {
            GameObject.Find("Dot0" + i).SendMessage("OnMouseUp");
            Assert.StartsWith("VoDtCorrect", VoPlaying());
            Assert.False(((ObClickable)GameObject.Find("Dot0" + i).GetComponent(typeof(ObClickable)))._Active);
            PlayerLoop.RunFrames(90);
        }
        Assert.NotNull(GameObject.Find("LR1"));

        // the last star reached: the stars fade away, the picture fades in, the win line plays and the round is done
        Assert.True(PlayerLoop.RunUntil(() => Shown(bar, typeof(UiXsDoneDB)), 2000));
        Assert.Null(GameObject.Find("Dot00"));
        Assert.True(dots._FullImagePlane.renderer.material.color.a > 0.9f);
        Assert.False(Shown(bar, typeof(UiXsIncompleteDB)));
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
