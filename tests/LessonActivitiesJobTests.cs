using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static JobUi;

// Jobs 35-39: the learning activities (connect the dots, the ducky reveal, crates, chest sequence, bug catcher),
// each started from its entry component as its level holds it, with the lesson's default content, and played
// through a round: a wrong answer, a right one, and the round's end with its done box.
public class LessonActivitiesJobTests : EngineTest
{
    public LessonActivitiesJobTests()
    {
        CmLessonData.pTargetMasteryPercentage = 50f;
    }

    // a level's clip: a spoken line lasts a second, a sound effect a fifth of one
    private static AudioClip Clip(string name)
    {
        return new AudioClip(name, name.StartsWith("Sfx") ? 0.2f : 1f);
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

    // runs until the voice channel has said all it was given
    private static void VoDone()
    {
        Assert.True(PlayerLoop.RunUntil(() => !SnChannel.FindChannel("VO_Pool", "VOChannel").pIsPlaying, 300));
    }

    internal static bool Shown(GameObject appButtons, Type box)
    {
        return ((UiInterface)appButtons.GetComponent(box))._Visible;
    }

    // the pointer to the middle of the item as it stands on the screen now
    private static string At(UiItem item)
    {
        Rect r = item.GetRenderRectOnScreen();
        return (int)(r.x + r.width / 2) + " " + (int)(r.y + r.height / 2);
    }

    private static void Click(UiItem item)
    {
        Play("click " + At(item));
    }

    // a drop: A goes down off the target, the pointer moves onto it, stays while it is named, and A comes up there
    private static void DropOn(UiItem target)
    {
        Play("pointer 630 5\npress A\nwait 1\npointer " + At(target) + "\nwait 8");
        VoDone();
        Play("release A\nwait 1");
    }

    private static GameObject RoundIndicator()
    {
        GameObject go = new GameObject("PfRoundIndicator");
        go.active = false;
        UiRoundIndicator rounds = (UiRoundIndicator)go.AddComponent(typeof(UiRoundIndicator));
        rounds._RoundMeterEmpty = new Texture2D(20, 20);
        rounds._RoundMeterProgress = new Texture2D(20, 20);
        rounds._RoundMeterFinished = new Texture2D(20, 20);
        rounds._MaxRoundsInRow = 5;
        return go;
    }

    // the connect-the-dots level's objects: the camera, PfDtMain with its star, line and clips, the stars' labels, the
    // comet and the shared toolbar
    internal static DtDotsMain DotsLevel(out UiDtDots uiDots, out GameObject bar)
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
        uiDots = (UiDtDots)ui.AddComponent(typeof(UiDtDots));
        List<UiItemInfo> labels = new List<UiItemInfo>();
        for (int i = 0; i < 10; i++) labels.Add(Item("TxtDot0" + i, UiItemType.TEXT, 0, 0, 30, 20));
        uiDots._ItemInfo = labels.ToArray();
        GameObject comet = Plane("PfDtComet");
        comet.AddComponent(typeof(DtComet));
        comet.AddComponent(typeof(DtFadeObj));
        new GameObject("PfPrtCometSparkle").AddComponent(typeof(EllipsoidParticleEmitter));
        bar = AppButtons(main, "");
        Activate(ui, bar, main);
        return dots;
    }

    [Fact]
    public void ConnectTheDotsTakesTheStarsInOrderAndRevealsThePicture()
    {
        UiDtDots uiDots;
        GameObject bar;
        DtDotsMain dots = DotsLevel(out uiDots, out bar);

        // the stars of set 1 are placed, labelled 1 to 3, and the intro and directions play
        Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("Dot02") != null, 20));
        Assert.Equal("3", ((UiText)uiDots.FindItem("TxtDot02")).GetText());
        PlayerLoop.RunFrames(5);

        // star 2 before star 1 is wrong; then 1, 2 and 3 in order, the comet drawing the line behind it (a click
        // reaches the star under the pointer as the engine's OnMouseUp)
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

    [Fact]
    public void CratesTakeEachShapeToItsBasketOverTwoRounds()
    {
        GameObject go = new GameObject("PfUiCrMain");
        go.active = false;
        UiCrMain crates = (UiCrMain)go.AddComponent(typeof(UiCrMain));
        crates._ScreenHorRes = 800;
        crates._ScreenVerRes = 600;
        List<UiItemInfo> items = new List<UiItemInfo>();
        items.Add(Item("BtnCrSpeaker", UiItemType.ANIM2D, 700, 20, 60, 60));
        for (int i = 1; i <= 5; i++) items.Add(Item("CrBaloon" + i, UiItemType.ITEM, i * 120, 50, 60, 80));
        for (int i = 1; i <= 2; i++)
        {
            items.Add(Item("CrDisplayBaloon" + i, UiItemType.ITEM, 300 * i - 150, -430, 200, 200));
            items.Add(Item("BtnCrBasket" + i, UiItemType.BUTTON, 300 * i - 150, -200, 200, 150));
        }
        for (int i = 1; i <= 4; i++)
        {
            items.Add(Item("CrCloudBkg" + i, UiItemType.ITEM, 180 * i - 150 - 750, 380, 110, 110));
            UiItemInfo cloud = Item("BtnCrCloud" + i, UiItemType.BUTTON, 0, 0, 100, 100);
            cloud._Bitmap = new Texture2D(100, 100);
            items.Add(cloud);
        }
        crates._ItemInfo = items.ToArray();
        crates._BasketTextures = new[] { Tex("BasketRight"), Tex("BasketLit"), Tex("Basket"), Tex("BasketWrong") };
        crates._LongIntroVO = Clip("VoCrIntro");
        crates._ShortIntroVO = Clip("VoCrShortIntro");
        crates._WinVO = Clip("VoCrWin");
        crates._LoseVOs = Clips("VoCrLose", 2);
        crates._IdleVO = Clip("VoCrIdle");
        crates._HelpVOs = Clips("VoCrHelp", 1);
        crates._DirectionsVOs = Clips("VoCrDirections", 2);
        crates._BackgroundMusic = Clip("MusCr");
        crates._PickupSFX = Clip("SfxCrPickup");
        crates._SelectedSFX = Clip("SfxCrSelected");
        crates._CorrectSFX = Clip("SfxCrCorrect");
        crates._WrongSFX = Clip("SfxCrWrong");
        GameObject rounds = RoundIndicator();
        GameObject bar = AppButtons(go, "UiCrMain");
        Activate(rounds, bar, go);

        // each round: the balloons come down with a shape in each basket, and four coloured shapes in the clouds
        for (int round = 0; round < 2; round++)
        {
            // (the last round's balloons go up first)
            if (round > 0) PlayerLoop.RunUntil(() => crates.FindItem("CrDisplayBaloon1").GetPosition().y <= -430f, 200);
            PlayerLoop.RunUntil(() => crates.FindItem("CrDisplayBaloon1").GetPosition().y >= -130f, 200);
            VoDone();
            for (int i = 1; i <= 4; i++)
            {
                UiItem cloud = crates.FindItem("BtnCrCloud" + i);
                string answer = cloud.FindChildItemAt(0).GetName();
                bool first = answer.EndsWith(crates.FindItem("BtnCrBasket1").FindChildItemAt(0).GetTexture().name.Substring(5));
                bool wrong = round == 0 && i == 1;
                UiItem basket = crates.FindItem(first != wrong ? "BtnCrBasket1" : "BtnCrBasket2");
                Click(cloud);
                // the second round's shapes are dropped at once, before the basket under them is named: the basket
                // they are dropped in shows whether they were right all the same
                if (round == 0) DropOn(basket);
                else Play("pointer 630 5\npress A\nwait 1\npointer " + At(basket) + "\nwait 1\nrelease A\nwait 1");
                Assert.Equal(wrong ? "VoCrLose" : "VoCrWin", VoPlaying().TrimEnd('0', '1'));
                Assert.Equal(wrong ? "BasketWrong" : "BasketRight", basket.GetTexture().name);
                Assert.False(cloud.IsVisible());
                VoDone();
            }
        }

        // seven of eight right: the lesson is done
        Assert.True(PlayerLoop.RunUntil(() => Shown(bar, typeof(UiXsDoneDB)), 300));
        Assert.True(CmLessonData.pCurMastered);
        Click(((UiInterface)bar.GetComponent(typeof(UiXsDoneDB))).FindItem("BtnDoneDB"));
        Assert.False(crates._Visible);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void ChestSequenceIsFilledInOrderAndCheckedWithTheDoneButton()
    {
        new GameObject("SqBackground");
        new GameObject("SqBackgroundJewels");
        Animation crab = (Animation)new GameObject("SqChestCrab").AddComponent(typeof(Animation));
        foreach (string clip in new[] { "Lose", "Sleepy", "Win", "Idle" }) crab.clip = new AnimationClip(clip, 1f);
        GameObject go = new GameObject("PfUiSqMain");
        go.active = false;
        UiSqMain chest = (UiSqMain)go.AddComponent(typeof(UiSqMain));
        go.AddComponent(typeof(CoIdleManager));
        chest._ScreenHorRes = 800;
        chest._ScreenVerRes = 600;
        List<UiItemInfo> items = new List<UiItemInfo>();
        items.Add(Item("BtnSqDone", UiItemType.BUTTON, 620, 460, 120, 60));
        items.Add(Item("BtnSqSpeaker", UiItemType.ANIM2D, 700, 20, 60, 60));
        for (int i = 1; i <= 8; i++)
        {
            items.Add(Item("SqDestSlot" + i, UiItemType.BUTTON, i * 85, 100, 70, 70));
            items.Add(Item("SqDestText" + i, UiItemType.TEXT, i * 85, 180, 70, 30));
            UiItemInfo src = Item("SqSrcSlot" + i, UiItemType.BUTTON, i * 85, 300, 70, 70);
            UiItemInfo label = Item("SqSrcText" + i, UiItemType.TEXT, 0, 0, 70, 70);
            label._NotInteractive = true;
            src._ChildItemInfo = new UiItemInfoC[] { label };
            items.Add(src);
        }
        chest._ItemInfo = items.ToArray();
        chest._LongIntrosVO = Clips("VoSqIntro", 3);
        chest._HelpVOs = Clips("VoSqHelp", 1);
        chest._CorrectVOs = Clips("VoSqCorrect", 2);
        chest._WrongVOs = Clips("VoSqWrong", 2);
        chest._CorrectSeqVO = Clip("VoSqCorrectSeq");
        chest._BackgroundMusic = Clip("MusSq");
        chest._CrabWinSFX = Clips("SfxCrabWin", 1);
        chest._CrabLoseSFX = Clips("SfxCrabLose", 1);
        chest._CrabIdleSFX = Clip("SfxCrabIdle");
        chest._CrabSleepSFX = Clip("SfxCrabSleep");
        chest._SlotStill = Tex("SlotStill");
        chest._SlotHi = Tex("SlotHi");
        chest._SquareCorrect = Tex("SquareCorrect");
        chest._SquareHi = Tex("SquareHi");
        chest._SquareIncorrect = Tex("SquareIncorrect");
        chest._SquareStill = Tex("SquareStill");
        GameObject rounds = RoundIndicator();
        GameObject bar = AppButtons(go, "UiSqMain");
        Activate(rounds, bar, go);

        // three sequences of four letters, two of each to be carried from the pool into the chest's empty slots
        for (int round = 0; round < 3; round++)
        {
            PlayerLoop.RunUntil(() => chest._Visible && chest.FindItem("SqSrcSlot1").IsVisible(), 100);
            VoDone();
            List<UiItem> empty = new List<UiItem>();
            for (int i = 1; i <= 4; i++)
            {
                if (((UiText)chest.FindItem("SqDestText" + i)).GetText() == "") empty.Add(chest.FindItem("SqDestSlot" + i));
            }
            Assert.Equal(2, empty.Count);
            UiItem done = chest.FindItem("BtnSqDone");
            bool wrong = round == 0;
            Click(chest.FindItem("SqSrcSlot1"));
            Click(empty[wrong ? 1 : 0]);
            Assert.True(done.IsDisabled());
            Click(chest.FindItem("SqSrcSlot2"));
            Click(empty[wrong ? 0 : 1]);
            Assert.False(done.IsDisabled());
            Click(done);
            Assert.StartsWith(wrong ? "VoSqWrong" : "VoSqCorrect", VoPlaying());
            if (wrong)
            {
                // the misplaced letters go back to the pool; placed right they pass, though only the first check counts
                VoDone();
                Assert.True(chest.FindItem("SqSrcSlot1").IsVisible());
                Assert.True(done.IsDisabled());
                Click(chest.FindItem("SqSrcSlot1"));
                Click(empty[0]);
                Click(chest.FindItem("SqSrcSlot2"));
                Click(empty[1]);
                Click(done);
                Assert.StartsWith("VoSqCorrect", VoPlaying());
            }
            VoDone();
        }

        // one of three wrong at first: mastered against the lesson's 10% target
        Assert.True(PlayerLoop.RunUntil(() => Shown(bar, typeof(UiXsDoneDB)), 100));
        Assert.True(CmLessonData.pCurMastered);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // a bug or notepad icon of one shape: its body is the MainRoot child, which the game colours and hit-tests
    private static GameObject BugPrefab(string name, bool bug)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(100f, 0f, 100f);
        if (bug) go.AddComponent(typeof(BuBugBehavior));
        go.AddComponent(typeof(Animation));
        GameObject body = Plane("MainRoot");
        body.transform.parent = go.transform;
        body.transform.localPosition = Vector3.zero;
        body.renderer.material.color = Color.white;
        return go;
    }

    // the pointer over a point of the ground, as the level's camera looking down shows it
    private static string Over(Vector3 world)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(world);
        return (int)Math.Round(screen.x) + " " + (int)Math.Round(Screen.height - screen.y);
    }

    // a point on this bug's body (a unit box around it) that no other bug's body but those of the kind wanted covers,
    // with room for the bugs' walk over the two frames of a click; null if there is none
    private static Vector3? Spot(BuBugBehavior bug, Predicate<BuBugBehavior> wanted)
    {
        Vector3 p = bug.transform.Find("MainRoot").position;
        for (int i = 0; i < 25; i++)
        {
            Vector3 at = p + new Vector3(0.35f * (i % 5 - 2) / 2f, 0f, 0.35f * (i / 5 - 2) / 2f);
            bool free = true;
            foreach (BuBugBehavior other in UnityEngine.Object.FindObjectsOfType(typeof(BuBugBehavior)))
            {
                Vector3 q = other.transform.Find("MainRoot").position;
                if (!wanted(other) && Math.Abs(at.x - q.x) < 0.65f && Math.Abs(at.z - q.z) < 0.65f) free = false;
            }
            if (free) return at;
        }
        return null;
    }

    [Fact]
    public void BugCatcherBoxesTheBugsTheNotepadAsksFor()
    {
        GameObject cam = new GameObject("Main Camera");
        Camera camera = (Camera)cam.AddComponent(typeof(Camera));
        camera.orthographic = true;
        camera.orthographicSize = 16f;
        cam.transform.position = new Vector3(-10.5f, 30f, -0.33f);
        cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        new GameObject("BuBackground");
        Plane("BuNotepadBox");
        for (int i = 1; i <= 3; i++) new GameObject("polySurface" + i);
        GameObject rounds = RoundIndicator();
        GameObject go = new GameObject("PfUiBuMain");
        go.active = false;
        GameObject bar = AppButtons(go, "UiBuMain");
        rounds.active = true;
        bar.active = true;
        UiBuMain bugs = (UiBuMain)go.AddComponent(typeof(UiBuMain));
        go.AddComponent(typeof(CoIdleManager));
        List<UiItemInfo> items = new List<UiItemInfo>();
        items.Add(Item("BtnBuDone", UiItemType.BUTTON, 590, 400, 45, 60));
        items.Add(Item("BtnBuSpeaker", UiItemType.ANIM2D, 590, 20, 45, 45));
        for (int i = 1; i <= 3; i++)
        {
            items.Add(Item("BuNoteColor" + i, UiItemType.ITEM, 580, 60 + 50 * i, 20, 40));
            items.Add(Item("BuNoteText" + i, UiItemType.TEXT, 605, 60 + 50 * i, 20, 40));
            items[items.Count - 1]._NotInteractive = items[items.Count - 2]._NotInteractive = true;
        }
        bugs._ItemInfo = items.ToArray();
        bugs._BugList = new GameObject[5];
        bugs._NoteList = new GameObject[5];
        bugs._BugColors = new Texture[5];
        bugs._ColorBlotches = new Texture[5];
        for (int i = 0; i < 5; i++)
        {
            bugs._BugList[i] = BugPrefab("PfBuBug" + i, true);
            bugs._NoteList[i] = BugPrefab("PfBuNote" + i, false);
            bugs._BugColors[i] = Tex("BuBugColor" + i);
            bugs._ColorBlotches[i] = Tex("BuBlotch" + i);
        }
        bugs.BugMinHeight = 1f;
        bugs.BugMaxHeight = 3f;
        bugs._ShortIntrosVO = Clips("VoBuIntro", 4);
        bugs._LongIntrosVO = Clips("VoBuLongIntro", 4);
        bugs._HelpVOs = Clips("VoBuHelp", 1);
        bugs._WinVOs = Clips("VoBuWin", 2);
        bugs._WrongVOs = Clips("VoBuWrong", 2);
        bugs._Wrong3VO = Clip("VoBuWrong3");
        bugs._WrongColorVO = Clip("VoBuWrongColor");
        bugs._WrongShapeVO = Clip("VoBuWrongShape");
        bugs._WrongColorShapeVO = Clip("VoBuWrongColorShape");
        bugs._PromptVO = Clip("VoBuPrompt");
        bugs._BackgroundMusic = Clip("MusBu");
        go.active = true;

        for (int question = 0; question < 3; question++)
        {
            Assert.True(PlayerLoop.RunUntil(() => !bugs.IsClickShieldEnabled(), 50));
            PlayerLoop.RunFrames(3);

            // the notepad: how many bugs of each colour (a blotch) or each shape (an icon in its row)
            List<BuBugBehavior> inPlay = new List<BuBugBehavior>();
            foreach (BuBugBehavior b in UnityEngine.Object.FindObjectsOfType(typeof(BuBugBehavior)))
            {
                if (b.name.Contains("(Clone)")) inPlay.Add(b);
            }
            List<Predicate<BuBugBehavior>> kinds = new List<Predicate<BuBugBehavior>>();
            List<int> counts = new List<int>();
            float[] rows = { 10.68f, 8f, 6.43f };
            for (int row = 0; row < 2; row++)
            {
                counts.Add(int.Parse(((UiText)bugs.FindItem("BuNoteText" + (row + 1))).GetText()));
                UiItem blotch = bugs.FindItem("BuNoteColor" + (row + 1));
                int color = blotch.IsVisible() ? Array.IndexOf(bugs._ColorBlotches, blotch.GetTexture()) : -1;
                int shape = -1;
                for (int s = 0; s < 5 && color < 0; s++)
                {
                    GameObject icon = GameObject.Find("PfBuNote" + s + "(Clone)");
                    if (icon != null && Math.Abs(icon.transform.position.x - rows[row]) < 0.01f) shape = s;
                }
                Assert.True(color >= 0 || shape >= 0);
                kinds.Add(b => b.GetColor() == color || b.GetShape() == shape);
            }

            // the first time Done goes with an empty box: wrong
            if (question == 0)
            {
                Click(bugs.FindItem("BtnBuDone"));
                Assert.True(VoPlaying() == "VoBuWrongColor" || VoPlaying() == "VoBuWrongShape");
                Assert.True(PlayerLoop.RunUntil(() => !bugs.IsClickShieldEnabled(), 60));
                PlayerLoop.RunFrames(2);
            }

            // as many bugs of each kind as asked are caught, each put down in the box's next slot
            List<BuBugBehavior> boxed = new List<BuBugBehavior>();
            for (int row = 0; row < 2; row++)
            {
                Predicate<BuBugBehavior> kind = kinds[row];
                for (int n = 0; n < counts[row]; n++)
                {
                    Vector3? at = null;
                    Predicate<BuBugBehavior> free = b => kind(b) && !boxed.Contains(b);
                    Assert.True(PlayerLoop.RunUntil(() => inPlay.Exists(b => free(b) && (at = Spot(b, free)) != null), 300));
                    Play("click " + Over(at.Value) + "\nwait 1");
                    Vector3 slot = new Vector3(-11.75f + 1.5f * (boxed.Count % 4), 0f, 0.6f + 1.2f * (boxed.Count / 4));
                    Play("click " + Over(slot) + "\nwait 1");
                    BuBugBehavior bug = inPlay.Find(b => Math.Abs(b.transform.position.x - slot.x) < 0.001f && Math.Abs(b.transform.position.z - slot.z) < 0.001f);
                    Assert.True(bug != null && kind(bug));
                    boxed.Add(bug);
                }
            }
            Click(bugs.FindItem("BtnBuDone"));
            Assert.StartsWith("VoBuWin", VoPlaying());
            PlayerLoop.RunFrames(3);
        }

        // one question of three wrong at first: mastered against the lesson's 10% target
        Assert.True(PlayerLoop.RunUntil(() => Shown(bar, typeof(UiXsDoneDB)), 60));
        Assert.True(CmLessonData.pCurMastered);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void DuckyPairsAreMatchedToRevealThePicture()
    {
        GameObject main = new GameObject("PfCnMain");
        main.active = false;
        CnBase game = (CnBase)main.AddComponent(typeof(CnBase));
        main.AddComponent(typeof(CoIdleManager));
        game._ItemList = new GameObject[9];
        game._SlotList = new GameObject[9];
        for (int i = 0; i < 9; i++)
        {
            game._SlotList[i] = new GameObject("Square" + i);
            game._SlotList[i].AddComponent(typeof(Animation));
            if (i == 4) continue;   // the centre square has no duck
            GameObject duck = new GameObject("Ducky" + i);
            duck.transform.position = new Vector3(i % 3 - 1, 0f, 1 - i / 3);
            new GameObject("Main").transform.parent = duck.transform;
            Plane("DuckyIcon").transform.parent = duck.transform;
            Animation anim = (Animation)duck.AddComponent(typeof(Animation));
            anim.clip = new AnimationClip("Highlight", 1f);
            anim.clip = new AnimationClip("Reveal", 1f);
            CnBaseItemBehavior item = (CnBaseItemBehavior)duck.AddComponent(typeof(CnBaseItemBehavior));
            item._MainSceneObj = main;
            game._ItemList[i] = duck;
        }
        game._ShortIntroVO = Clip("VoCnShortIntro");
        game._LongIntroVO = Clip("VoCnLongIntro");
        game._CorrectVOs = Clips("VoCnCorrect", 2);
        game._WrongVOs = Clips("VoCnWrong", 2);
        game._HelpVOs = Clips("VoCnHelp", 1);
        game._BackgroundMusic = Clip("MusCn");
        game._SndTileRemove = Clip("SfxCnTile");
        game._SndFlip = Clip("SfxCnFlip");
        game._SndRollover = Clip("SfxCnRollover");
        game._SndExitScreen = Clip("SfxCnSwim");
        GameObject picture = Plane("PfRevealPictureBG");
        Material paper = picture.renderer.material;
        picture.renderer.materials = new[] { paper, new Material(paper) };
        CnRevealImage reveal = (CnRevealImage)picture.AddComponent(typeof(CnRevealImage));
        reveal._RevealImageList = new[] { Tex("RevealBoat"), Tex("RevealSun") };
        reveal._RevealRhymesList = new[] { Clip("VoRhymeBoat"), Clip("VoRhymeSun") };
        GameObject bar = AppButtons(main, "");
        Activate(bar, main);

        // the picture of the saved index is under the squares; the intro and the prompt uncover the centre
        Assert.True(PlayerLoop.RunUntil(() => CnBaseItemBehavior.pAllowClicks, 120));
        Assert.Equal("RevealBoat", picture.renderer.materials[1].mainTexture.name);
        List<CnBaseItemBehavior> ducks = new List<CnBaseItemBehavior>();
        foreach (GameObject duck in game._ItemList)
        {
            if (duck != null) ducks.Add((CnBaseItemBehavior)duck.GetComponent(typeof(CnBaseItemBehavior)));
        }
        Assert.Equal(8, ducks.Count);
        Assert.NotNull(ducks[0].transform.Find("DuckyIcon").renderer.material.mainTexture);

        // two ducks of different pairs: they turn back; then each pair in turn swims off, uncovering its squares
        CnBaseItemBehavior odd = ducks.Find(d => d.getPairID() != ducks[0].getPairID());
        Open(ducks[0], odd);
        Assert.StartsWith("VoCnWrong", VoPlaying());
        Closed();
        for (int pair = 0; pair < 4; pair++)
        {
            List<CnBaseItemBehavior> two = ducks.FindAll(d => d.getPairID() == pair);
            Open(two[0], two[1]);
            Assert.StartsWith("VoCnCorrect", VoPlaying());
            Closed();
        }

        // the last duck home: the rhyme, the next picture saved, and the round's end box: its four pairs handed out
        // meet the minimum of four, and the game's one result is right, so the lesson is mastered
        Assert.True(PlayerLoop.RunUntil(() => game.mGameOver, 600));
        Assert.Equal("VoRhymeBoat", VoPlaying());
        Assert.True(PlayerLoop.RunUntil(() => Shown(bar, typeof(UiXsDoneDB)), 60));
        Assert.True(CmLessonData.pCurMastered);
        RevealData saved = null;
        WsWebService.GetRevealData((type, e, progress, data, user) => saved = (RevealData)data, null);
        Assert.Equal(1, saved.Index);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // the pointer clicks one duck then the other (the engine tells the object under it); each turns over in a second
    // and says its name, then the pair is judged
    private static void Open(CnBaseItemBehavior first, CnBaseItemBehavior second)
    {
        first.SendMessage("OnMouseUp");
        PlayerLoop.RunFrames(35);
        second.SendMessage("OnMouseUp");
        Assert.True(PlayerLoop.RunUntil(() => VoPlaying().StartsWith("VoCnWrong") || VoPlaying().StartsWith("VoCnCorrect"), 120));
    }

    // the open ducks have turned back over
    private static void Closed()
    {
        Assert.True(PlayerLoop.RunUntil(() => CnBaseItemBehavior.pNumOpen == 0, 120));
    }
}
