/*
 * Each test builds an activity level by hand and plays it through a full round. First `Level`
 * creates the activity's object while it is still inactive, so that fields can be filled in. Then
 * `Toolbar` adds the toolbar, the dialogs and the round indicator. Only after that does the test
 * switch the objects on. Input goes through `Play` as script lines that name a point, and these
 * points are usually the centres of on-screen items. The test waits on `PlayerLoop.RunUntil`
 * conditions. `RoundMeter` and `AssertRoundDone` read the dialog and indicator fields that
 * `Toolbar` stores, so every test calls `Toolbar` before it activates its level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static JobUi;

// Jobs 16, 40, 41, 42 and 44: the story retell and the lunchbox, soundbox, critter and animal-tile activities, each
// from its Ui* component as its level joins it (the toolbar with its done and incomplete dialogs on
// PfUiXsAppButtons, the round indicator on PfRoundIndicator, placeholder art), its lesson's default content from
// data/RS_CONTENT and its bundle from the disc, played through one round with clicks.
public class ActivityRoundJobTests : EngineTest, IDisposable
{
    /// <summary>
    /// The done and incomplete dialogs and the round indicator, set by `Toolbar`; `AssertRoundDone`
    /// checks their state at the end of every round.
    /// </summary>
    private UiXsDoneDB mDoneDB;
    private UiXsIncompleteDB mIncompleteDB;
    private UiRoundIndicator mRounds;

    /// <summary>
    /// A sized texture that carries only a name: the assertions identify textures by `name`, for
    /// example "RoundFinished".
    /// </summary>
    private static Texture2D Tex(string name, int w, int h)
    {
        Texture2D tex = new Texture2D(w, h);
        tex.name = name;
        return tex;
    }

    // the activity's object, not awake yet, with its interface and the components beside it
    private static T Level<T>(string name, UiItemInfo[] items, params Type[] others) where T : UiInterface
    {
        // The object is made inactive before any component is added, so `_ItemInfo` and the test's
        // later field settings are in place before the interface wakes when the test sets `active`
        // to true.
        GameObject go = new GameObject(name);
        go.active = false;
        T ui = (T)go.AddComponent(typeof(T));
        ui._ItemInfo = items;
        // Extra components such as `CoIdleManager` or `MenuSbLetters` go onto the same object,
        // where the activity can look them up with `GetComponent`.
        foreach (Type t in others) go.AddComponent(t);
        return ui;
    }

    // the toolbar forwarding to the activity, its done and incomplete dialogs (hidden), and the round indicator
    private void Toolbar(MonoBehaviour activity, string forwardUI)
    {
        GameObject bar = new GameObject("PfUiXsAppButtons");
        // The bar stays inactive until all three components and their fields are set; setting
        // `active` to true at the end wakes them with that data.
        bar.active = false;
        UiXsAppButtons buttons = (UiXsAppButtons)bar.AddComponent(typeof(UiXsAppButtons));
        buttons._ItemInfo = new[]
        {
            Item("XsBtnBack", UiItemType.BUTTON, 10, 420, 50, 50),
            Item("XsBtnHelp", UiItemType.BUTTON, 70, 420, 50, 50),
            Item("XsBtnSpeaker", UiItemType.ANIM2D, 580, 420, 50, 50),
        };
        // Toolbar messages go to the activity's object and name the interface that receives them,
        // for example "UiLbMain".
        buttons._MessageForwardObject = activity.gameObject;
        buttons._MessageForwardUI = forwardUI;
        mDoneDB = (UiXsDoneDB)bar.AddComponent(typeof(UiXsDoneDB));
        mDoneDB._ItemInfo = new[] { Item("AniPresent", UiItemType.ITEM, 270, 40, 100, 100), Item("BtnDoneDB", UiItemType.BUTTON, 270, 300, 100, 50) };
        mDoneDB._VOs = new[] { Clip("VoDone") };
        // Both dialogs start hidden; `AssertRoundDone` later expects only the done dialog to have
        // become visible.
        mDoneDB._Visible = false;
        mIncompleteDB = (UiXsIncompleteDB)bar.AddComponent(typeof(UiXsIncompleteDB));
        mIncompleteDB._ItemInfo = new[] { Item("BtnIncompleteDB", UiItemType.BUTTON, 270, 300, 100, 50) };
        mIncompleteDB._VOs = new[] { Clip("VoIncomplete") };
        mIncompleteDB._Visible = false;
        bar.active = true;

        GameObject ind = new GameObject("PfRoundIndicator");
        // The indicator is built the same way: inactive while its three state textures and layout
        // are set, then activated.
        ind.active = false;
        mRounds = (UiRoundIndicator)ind.AddComponent(typeof(UiRoundIndicator));
        mRounds._RoundMeterEmpty = Tex("RoundEmpty", 20, 20);
        mRounds._RoundMeterProgress = Tex("RoundProgress", 20, 20);
        mRounds._RoundMeterFinished = Tex("RoundFinished", 20, 20);
        mRounds._FirstRoundPosition = new Vector2(500, 10);
        mRounds._Padding = 4;
        mRounds._MaxRoundsInRow = 10;
        ind.active = true;
    }

    private string RoundMeter(int round)
    {
        // Each round has an item named "RoundStatusIndicator" plus its index, such as
        // "RoundStatusIndicator2". The texture name of that item says the state: "RoundEmpty",
        // "RoundProgress" or "RoundFinished". If the item does not exist, the result is null.
        UiItem meter = mRounds.FindItem("RoundStatusIndicator" + round);
        return meter != null ? meter.GetTexture().name : null;
    }

    private static string Centre(Rect r)
    {
        // The cast to int truncates the result. For example, Rect(10, 420, 50, 50) gives "35 445",
        // which the click script uses as a point.
        return (int)(r.x + r.width / 2) + " " + (int)(r.y + r.height / 2);
    }

    private static void Click(UiItem item)
    {
        // The click lands on the centre of the item's on-screen rectangle, so the item's position
        // at that moment matters, not its layout position.
        Play("click " + Centre(item.GetRenderRectOnScreen()));
    }

    // the round is over: the done dialog is up, the incomplete one isn't, and nothing went wrong on the way
    private void AssertRoundDone(int rounds)
    {
        // With 0 rounds, as in the story retell, no meter is checked, and only the dialogs,
        // mastery and exceptions are asserted.
        for (int i = 0; i < rounds; i++) Assert.Equal("RoundFinished", RoundMeter(i));
        Assert.True(mDoneDB._Visible);
        Assert.False(mIncompleteDB._Visible);
        // The lesson must have been marked mastered by the end of the round.
        Assert.True(CmLessonData.pCurMastered);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    public new void Dispose()
    {
        // This hides the base class's `Dispose`. It unloads the two content bundles that these
        // tests load, and only then runs the base teardown.
        RsResourceManager.Unload("RS_CONTENT/Assets/ContentLetters.unity3d");
        RsResourceManager.Unload("RS_CONTENT/ContentStoryBooks/SrStoryRetell/SrEleanor.unity3d");
        base.Dispose();
    }

    // ---- job 16: story retell ----

    [Fact]
    public void StoryRetellIsReadPageByPageAndTheBackButtonThenEndsTheRound()
    {
        // the camera that renders the page text into the book's page textures
        GameObject main = new GameObject("Main Camera");
        // The main camera also carries `GrTextDelayRenderer`. The page-text camera and the
        // `GUIText` object are found by their prefab names, since the book is given their
        // transforms.
        main.AddComponent(typeof(Camera));
        main.AddComponent(typeof(GrTextDelayRenderer));
        GameObject textCam = new GameObject("PfSrPageTextCamera");
        textCam.AddComponent(typeof(Camera));
        GameObject text = new GameObject("PfSrPageText");
        text.AddComponent(typeof(GUIText));

        UiSrStoryRetell ui = Level<UiSrStoryRetell>("PfUiSrStoryRetell", new[]
        {
            Item("BtnSrScrollLeft", UiItemType.BUTTON, 10, 200, 60, 60),
            Item("BtnSrScrollRight", UiItemType.BUTTON, 570, 200, 60, 60),
            Item("BtnSrListenAgain", UiItemType.BUTTON, 290, 380, 60, 40),
            Item("PageNumberText", UiItemType.TEXT, 290, 440, 60, 20),
        });
        // the book: its page turn and the mesh whose materials show the pages
        GameObject book = new GameObject("PfSrStoryBookObject");
        // The book stays inactive until the interface and toolbar are active, and is switched on
        // last.
        book.active = false;
        ((Animation)book.AddComponent(typeof(Animation))).clip = new AnimationClip("Play", 1f);
        GameObject joint = new GameObject("joint1");
        joint.transform.parent = book.transform;
        Renderer mesh = (Renderer)joint.AddComponent(typeof(Renderer));
        Material page = mesh.material;
        // Six materials are used: the renderer's first material and five copies made from it. The
        // story writes its page textures into these slots, and the last one, index 5, ends up
        // holding the closing page.
        mesh.materials = new[] { page, new Material(page), new Material(page), new Material(page), new Material(page), new Material(page) };
        SrStoryBookAnimation story = (SrStoryBookAnimation)book.AddComponent(typeof(SrStoryBookAnimation));
        story._PageTextGUITextObj = text.transform;
        story._PageTextCamera = textCam.transform;
        story._HelpVOs = Clips("VoSrHelp", 2);
        story._IntroVOs = Clips("VoSrIntro", 2);
        story._ListenAgainVOs = Clips("VoSrListenAgain", 1);
        Toolbar(ui, "UiSrStoryRetell");
        ui.gameObject.active = true;
        book.active = true;

        // the story (one picked from the lesson's table) is loaded and its intro told; then each page is turned
        UiText pageNumber = (UiText)ui.FindItem("PageNumberText");
        // The test waits until a right-hand page turn is allowed, which happens after the story
        // has loaded and the intro has played. The second argument of `RunUntil` caps the wait.
        Assert.True(PlayerLoop.RunUntil(() => story.mRightPageclickEnable, 60));
        // nothing lies before the first page
        Assert.True(ui.FindItem("BtnSrScrollLeft").IsDisabled());
        // On the first page no turn to the left is allowed, on the button or on the book.
        Assert.False(story.mLeftPageclickEnable);
        // a turn takes half a second; the page number shows once it is over
        Action<string, int> turn = (button, shown) =>
        {
            // The test waits until the turn in that direction is enabled before it clicks, because
            // a turn is refused while the previous one is still running.
            Assert.True(PlayerLoop.RunUntil(() => button == "BtnSrScrollRight" ? story.mRightPageclickEnable : story.mLeftPageclickEnable, 60));
            Click(ui.FindItem(button));
            // The page number reads "N of 4". For example, after two turns to the right it reads
            // "3 of 4".
            Assert.True(PlayerLoop.RunUntil(() => pageNumber.GetText() == shown + " of 4", 30));
        };
        // The sequence goes pages 2, 3, back to 2, then 3 and 4, so the turn to the left is
        // exercised once in the middle of the book.
        turn("BtnSrScrollRight", 2);
        turn("BtnSrScrollRight", 3);
        // one page back, then on to the end
        turn("BtnSrScrollLeft", 2);
        turn("BtnSrScrollRight", 3);
        turn("BtnSrScrollRight", 4);
        // the closing page: no more turns, and the story counts as read
        Assert.False(story.mRightPageclickEnable);
        Assert.True(story.mbStoryReadCompleted);
        // The sixth material's texture is named after the story bundle's closing page.
        Assert.Equal("SrEleanorPageEnd", mesh.materials[5].mainTexture.name);

        // leaving the finished story ends the round
        Click(GameObject.Find("PfUiXsAppButtons").GetComponent<UiXsAppButtons>().FindItem("XsBtnBack"));
        // One frame lets the back click take effect before the test checks that the interface no
        // longer takes input.
        PlayerLoop.RunFrame();
        Assert.False(ui.IsTakingInput());
        AssertRoundDone(0);
    }

    // ---- job 40: lunchbox ----

    [Fact]
    public void LunchboxRoundIsPackedWrongOnceThenInOrderAndEndsWithTheDoneDialog()
    {
        // The items are laid out in the level's 800x600 space, so the on-screen rectangles that
        // `Click` uses are scaled from these numbers.
        UiLbMain lb = Level<UiLbMain>("PfUiLbMain", new[]
        {
            Item("LunchboxLeft", UiItemType.ANIM2D, 60, 110, 140, 140),
            Item("LunchboxMiddle", UiItemType.ANIM2D, 305, 110, 140, 140),
            Item("LunchboxRight", UiItemType.ANIM2D, 550, 110, 140, 140),
            Item("DoneButton", UiItemType.BUTTON, 700, 400, 80, 80),
            Item("Speaker", UiItemType.ANIM2D, 20, 520, 50, 50),
            Item("LeftLabel", UiItemType.TEXT, 140, 20, 120, 40),
            Item("RightLabel", UiItemType.TEXT, 540, 20, 120, 40),
        }, typeof(CoIdleManager));
        // the level's GUI space is 800x600
        lb._ScreenHorRes = 800;
        lb._ScreenVerRes = 600;
        // The puzzle table is loaded as a `TextAsset` through `Resources.Load`.
        lb._ContentDataTextAsset = (TextAsset)Resources.Load("TbLbPuzzles");
        string[] fruit = { "IcoLbGrape", "IcoLbApple", "IcoLbWatermelon" };
        lb._ItemTextures = new Texture[93];
        // There are 93 item textures. Indices 0 to 2 carry the fruit names and the rest are named
        // "IcoLb" plus their index. Indices below 87 are 85x85 and the others are 40x40, so index
        // 86 is 85x85 and index 87 is 40x40.
        for (int i = 0; i < lb._ItemTextures.Length; i++) lb._ItemTextures[i] = Tex(i < 3 ? fruit[i] : "IcoLb" + i, i < 87 ? 85 : 40, i < 87 ? 85 : 40);
        lb._ItemVOs = new[] { Clip("VoLbGrape"), Clip("VoLbApple"), Clip("VoLbWatermelon") };
        lb._ShortIntrosVO = Clips("VoLbShortIntro", 3);
        lb._LongIntrosVO = Clips("VoLbLongIntro", 5);
        lb._PromptPlaceVO = Clip("VoLbPlace");
        lb._PromptToVO = Clip("VoLbTo");
        lb._ShortestVO = Clip("VoLbShortest");
        lb._LongestVO = Clip("VoLbLongest");
        lb._SmallestVO = Clip("VoLbSmallest");
        lb._TallestVO = Clip("VoLbTallest");
        lb._BiggestVO = Clip("VoLbBiggest");
        lb._HelpVOs = Clips("VoLbHelp", 2);
        lb._CorrectVOs = Clips("VoLbCorrect", 2);
        lb._Wrong1VO = Clip("VoLbWrong1");
        lb._Wrong2VO = Clip("VoLbWrong2");
        lb._DefaultIdleVOs = Clips("VoLbIdle", 2);
        lb._ClickCheckMarkIdleVO = Clip("VoLbClickCheckMark");
        lb._BackgroundMusic = Clip("MusLunchbox");
        lb._PickupSFX = Clip("SfxPickup");
        lb._PutDownSFX = Clip("SfxPutDown");
        Toolbar(lb, "UiLbMain");
        lb.gameObject.active = true;

        string[] boxes = { "LunchboxLeft", "LunchboxMiddle", "LunchboxRight" };
        // Packing an item takes two clicks: one to pick it up, then one on the lunchbox given by
        // its index in `boxes`.
        Action<string, int> pack = (item, box) =>
        {
            Click(lb.FindItem(item));
            Click(lb.FindItem(boxes[box]));
        };
        UiItem last = null;
        for (int q = 0; q < 3; q++)
        {
            // the question's three items wait in the bottom row, the labels name the ends
            Assert.True(PlayerLoop.RunUntil(() => lb._Visible && lb.FindItem(fruit[0]) != null && lb.FindItem(fruit[0]) != last, 60));
            Assert.Equal("Smallest", ((UiText)lb.FindItem("LeftLabel")).GetText());
            // the pointer held on an item says its name, wherever the row has dealt it
            foreach (string item in fruit)
            {
                // The pointer rests on each item for 40 frames, wherever it was dealt. The voice
                // line heard is the item's name with "Ico" changed to "Vo", so "IcoLbGrape" gives
                // "VoLbGrape".
                Play("pointer " + Centre(lb.FindItem(item).GetRenderRectOnScreen()) + "\nwait 40");
                Assert.Equal(item.Replace("Ico", "Vo"), MiniGameJobTests.LastClip("VO_Pool"));
            }
            if (q == 0)
            {
                // backwards: the two wrong ones come out again
                pack(fruit[2], 0);
                pack(fruit[1], 1);
                pack(fruit[0], 2);
                Click(lb.FindItem("DoneButton"));
                // After Done, the two misplaced fruit go back to the bottom row at y 380. The
                // apple stays in the middle box at y 130, and the first round's meter shows
                // progress, not a finish.
                Assert.True(PlayerLoop.RunUntil(() => lb.FindItem(fruit[0]).GetPosition().y == 380 && lb.FindItem(fruit[2]).GetPosition().y == 380, 30));
                Assert.Equal(130, lb.FindItem(fruit[1]).GetPosition().y);
                Assert.Equal("RoundProgress", RoundMeter(0));
                // Only the two fruit that came back are packed again, this time in order.
                pack(fruit[0], 0);
                pack(fruit[2], 2);
            }
            else
            {
                for (int i = 0; i < 3; i++) pack(fruit[i], i);
            }
            last = lb.FindItem(fruit[0]);
            Click(lb.FindItem("DoneButton"));
            // The meter is checked right after the click, so the round must be marked finished on
            // that click.
            Assert.Equal("RoundFinished", RoundMeter(q));
        }
        Assert.True(PlayerLoop.RunUntil(() => mDoneDB._Visible, 30));
        AssertRoundDone(3);
    }

    // ---- job 41: soundbox ----

    [Fact]
    public void SoundboxRoundTakesAWrongLetterThenTheRightOnesAndEndsWithTheDoneDialog()
    {
        UiSbMain sb = Level<UiSbMain>("PfUiSbMain", new[]
        {
            Item("Speaker", UiItemType.ANIM2D, 20, 20, 50, 50),
            Item("SpeakerSoundAnimLeft", UiItemType.ANIM2D, 80, 20, 20, 20),
            Item("SpeakerSoundAnimRight", UiItemType.ANIM2D, 110, 20, 20, 20),
            Item("HighLightLetter", UiItemType.ANIM2D, 0, 0, 64, 64),
        }, typeof(MenuSbLetters), typeof(CoIdleManager));
        // the letter tiles: 26 in rows of 9
        MenuSbLetters menu = sb.GetComponent<MenuSbLetters>();
        // The letter menu reports to "UiSbMain". It has no scroll buttons and no bitmaps, so all
        // tiles come from `_ItemInfo`.
        menu._ParentInterfaceName = "UiSbMain";
        menu._ScrollPrevBtnName = "";
        menu._ScrollNextBtnName = "";
        menu._BitmapList = new Texture[0];
        // The menu is 576 by 192, which is 9 columns of 64 by 3 rows of 64: room for 26 tiles in
        // rows of 9.
        menu._MenuRect = new Rect(30, 120, 576, 192);
        menu._ItemRect = new Rect(0, 0, 64, 64);
        menu._NumRowOrCol = 9;
        List<UiItemInfo> letters = new List<UiItemInfo>();
        sb._LetterTileData = new LetterTileData[26];
        for (int i = 0; i < 26; i++)
        {
            // The letters come from 'A' plus the index, so index 2 gives "C", the tile "HelpC" and
            // the clips "VoLetterC" and "VoWordC".
            string letter = ((char)('A' + i)).ToString();
            letters.Add(Item("Help" + letter, UiItemType.BUTTON, 0, 0, 60, 60));
            sb._LetterTileData[i] = new LetterTileData();
            sb._LetterTileData[i].letterVO = Clip("VoLetter" + letter);
            sb._LetterTileData[i].rollOverVO = Clip("VoWord" + letter);
        }
        menu._ItemInfo = letters.ToArray();
        sb._IntroVO = Clip("VoSbIntro");
        sb._QuestionPromptVO = Clip("VoSbWhichLetter");
        sb._HelpVOs = Clips("VoSbHelp", 2);
        sb._CorrectVOs = Clips("VoSbCorrect", 2);
        sb._FirstWrongVOs = Clips("VoSbFirstWrong", 2);
        sb._SecondWrongVOs = Clips("VoSbSecondWrong", 2);
        sb._ThirdWrongVOs = Clips("VoSbThirdWrong", 2);
        sb._BackgroundMusic = Clip("MusSoundbox");
        sb._RandomHighlightSFX = Clip("SfxHighlight");
        sb._CorrectSFX = Clip("SfxCorrect");
        sb._WrongSFX = Clip("SfxWrong");
        Toolbar(sb, "UiSbMain");
        sb.gameObject.active = true;

        // each question: the prompt, then the letter it asks for is said, and the tiles take clicks
        SnIChannel vo = SnChannel.FindChannel("VO_Pool", "VOChannel");
        for (int q = 0; q < 3; q++)
        {
            int answer = -1;
            // The answer is read inside the condition: it is the index of the tile whose letter
            // clip is the one now playing on the voice channel. The condition holds only once both
            // the activity and the menu take input.
            Assert.True(PlayerLoop.RunUntil(() => sb.IsTakingInput() && menu.IsTakingInput()
                && (answer = Array.FindIndex(sb._LetterTileData, d => d.letterVO == vo.pClip)) >= 0, 600));
            if (q == 0)
            {
                // The next tile, wrapping past Z, is always a wrong letter: for an answer of 25,
                // the tile clicked is 0. The pointer is then moved off the tiles to the top-left
                // corner.
                Play("click " + Centre(menu.GetMenuItemRect((answer + 1) % 26)) + "\npointer 5 5");
                // Straight after a wrong click the activity stops taking input until its sound and
                // hint have played.
                Assert.False(sb.IsTakingInput());
                // the wrong letter's sound and the first hint; then it may be answered again
                Assert.True(PlayerLoop.RunUntil(() => sb.IsTakingInput(), 30));
                Assert.Equal("RoundProgress", RoundMeter(0));
            }
            Play("click " + Centre(menu.GetMenuItemRect(answer)) + "\npointer 5 5");
            int round = q;
            Assert.True(PlayerLoop.RunUntil(() => RoundMeter(round) == "RoundFinished", 30));
        }
        AssertRoundDone(3);
    }

    // ---- job 42: critter ----

    // an item in hand is let go over a point: pressed elsewhere, carried there and released (a release that is no click)
    private static void Drop(float x, float y)
    {
        // The button is pressed at a point away from the target, the pointer is carried over, and
        // the button is let go there, one frame per step. Because press and release happen at
        // different points, this is no click on the target.
        Play("pointer 5 460\npress A\nwait\npointer " + (int)x + " " + (int)y + "\nwait\nrelease A\nwait");
    }

    [Fact]
    public void CritterRoundIsAnsweredIncompleteOnceThenDressedAndEndsWithTheDoneDialog()
    {
        UiItemInfo left = Item("CpCurtainLeft", UiItemType.ITEM, 0, 0, 320, 480);
        UiItemInfo right = Item("CpCurtainRight", UiItemType.ITEM, 320, 0, 320, 480);
        // The curtains are drawn over the whole 640x480 screen but take no input, so clicks reach
        // the items beneath them.
        left._NotInteractive = right._NotInteractive = true;
        UiCpMain cp = Level<UiCpMain>("PfUiCpMain", new[]
        {
            Item("BtnCpLeftBox", UiItemType.BUTTON, 150, 440, 50, 35),
            Item("BtnCpCenterBox", UiItemType.BUTTON, 210, 440, 50, 35),
            Item("BtnCpRightBox", UiItemType.BUTTON, 270, 440, 50, 35),
            Item("BtnCpRecycleBin", UiItemType.BUTTON, 330, 440, 50, 35),
            Item("BtnCpDone", UiItemType.BUTTON, 420, 440, 50, 35),
            Item("BtnCpSpeaker", UiItemType.ANIM2D, 480, 440, 35, 35),
            Item("AniCpLights", UiItemType.ANIM2D, 0, 0, 10, 10),
            left, right,
        }, typeof(CoIdleManager));
        cp._CritterTextures = new Texture[10];
        for (int i = 0; i < 10; i++) cp._CritterTextures[i] = Tex("CpCritter" + i, 40, 40);
        // 0-9 bows, 10-20 hats, 21-30 shoes
        cp._ItemTextures = new Texture[31];
        for (int i = 0; i < 31; i++) cp._ItemTextures[i] = Tex("CpItem" + i, 20, 16);
        cp._CritterSpotlight = Tex("CpSpotlight", 60, 10);
        cp._LongIntrosVO = Clips("VoCpIntro", 5);
        cp._PromptVOs = Clips("VoCpPrompt", 7);
        cp._CorrectVOs = Clips("VoCpCorrect", 2);
        cp._IdleVOs = Clips("VoCpIdle", 2);
        cp._HelpVOs = Clips("VoCpHelp", 2);
        cp._WrongVOs = Clips("VoCpWrong", 3);
        cp._WrongFinishVOs = Clips("VoCpWrongFinish", 1);
        cp._PickupSFX = Clip("SfxPickup");
        cp._PutDownSFX = Clip("SfxPutDown");
        cp._RecycleSFX = Clip("SfxRecycle");
        cp._WrongBinSFX = Clip("SfxWrongBin");
        cp._WrongAnswerSFX = Clip("SfxWrongAnswer");
        cp._CorrectAnswerSFX = Clip("SfxCorrectAnswer");
        cp._CurtainCloseFX = Clip("SfxCurtainClose");
        cp._CurtainOpenFX = Clip("SfxCurtainOpen");
        cp._BackgroundMusic = Clip("MusCritter");
        Toolbar(cp, "UiCpMain");
        cp.gameObject.active = true;

        SnIChannel vo = SnChannel.FindChannel("VO_Pool", "VOChannel");
        UiItem done = cp.FindItem("BtnCpDone");
        for (int q = 0; q < 3; q++)
        {
            // the curtain opens on the critters, some already dressed, and the prompt asks for what they should wear
            Assert.True(PlayerLoop.RunUntil(() => cp.FindItem("CpCurtainLeft").GetPosition().x <= -410
                && Array.IndexOf(cp._PromptVOs, vo.pClip) >= 0 && !vo.pIsPlaying, 300));
            if (q == 0)
            {
                // Clicking Done before anything is dressed gives an incomplete answer. Done is
                // disabled until the answer has been handled, and the first meter shows progress.
                Click(done);
                Assert.True(done.IsDisabled());
                Assert.True(PlayerLoop.RunUntil(() => !done.IsDisabled(), 30));
                Assert.Equal("RoundProgress", RoundMeter(0));
            }
            // a hat, a bow and shoes from the boxes for every critter; what it wore before goes to the bin
            foreach (UiItem area in cp.mItems.FindAll(i => i.GetName().StartsWith("critter|")))
            {
                // The critter area's position is taken once, so the offset drop point, 20 right
                // and 35 down, targets that critter for all three boxes.
                Vector2 at = area.GetPosition();
                foreach (string box in new[] { "BtnCpLeftBox", "BtnCpCenterBox", "BtnCpRightBox" })
                {
                    Click(cp.FindItem(box));
                    // Clicking a box puts an item in hand, which shows as a hidden cursor.
                    Assert.False(Screen.showCursor);
                    Drop(at.x + 20, at.y + 35);
                    // If the cursor is still hidden after the drop, an item is still in hand. It
                    // is dropped at 355 457, the centre of the recycle bin button at 330 440 with
                    // size 50 by 35.
                    if (!Screen.showCursor) Drop(355, 457);
                    Assert.True(Screen.showCursor);
                }
            }
            Click(done);
            // One click on Done must finish the round when every critter is dressed.
            Assert.Equal("RoundFinished", RoundMeter(q));
        }
        Assert.True(PlayerLoop.RunUntil(() => mDoneDB._Visible, 60));
        AssertRoundDone(3);
    }

    // ---- job 44: animal letters and numbers ----

    // a tile that has come up and stands still, showing the right letter or a wrong one
    private static UiItem RevealedTile(UiPnAnimal ui, bool right)
    {
        // The right tile's letter texture is "LetterUpper" plus the letter shown in the display
        // area: a display of "B" means "LetterUpperB".
        string answer = "LetterUpper" + ((UiText)ui.FindItem("DisplayArea")).GetText();
        for (int i = 1; i <= 4; i++)
        {
            UiItem tile = ui.FindItem("AniPnBunnyTile" + i);
            // A tile counts as revealed when it takes input and has risen 191 above its home row,
            // to y 109. The letter is read from the tile's first child item.
            if (tile.IsInteractive() && tile.GetPosition().y == 300 - 191 && (tile.FindChildItemAt(0).GetTexture().name == answer) == right)
            {
                return tile;
            }
        }
        return null;
    }

    [Fact]
    public void AnimalTilesRoundTakesAWrongLetterThenTheRightOnesAndEndsWithTheDoneDialog()
    {
        List<UiItemInfo> items = new List<UiItemInfo> { Item("DisplayArea", UiItemType.TEXT, 270, 20, 100, 60) };
        for (int i = 1; i <= 4; i++)
        {
            // The tiles are 150 apart: tile 1 sits at x 40 and tile 4 at 490, and each indicator
            // sits under its tile at 150i - 70 and y 455.
            items.Add(Item("AniPnBunnyTile" + i, UiItemType.ANIM2D, 150 * i - 110, 300, 120, 150));
            items.Add(Item("AniPnBunnyIndicator" + i, UiItemType.ANIM2D, 150 * i - 70, 455, 20, 20));
        }
        UiPnBunny bunny = Level<UiPnBunny>("PfUiPnBunny", items.ToArray(), typeof(CoIdleManager));
        bunny._ShortIntroVO = Clip("VoBunnyShortIntro");
        bunny._LongIntroVO = Clip("VoBunnyLongIntro");
        bunny._DirectionsVO = Clip("VoBunnyDirections");
        bunny._HelpVOs = Clips("VoBunnyHelp", 2);
        bunny._CorrectVOs = Clips("VoBunnyCorrect", 2);
        bunny._WrongVOs = Clips("VoBunnyWrong", 2);
        bunny._BackgroundMusic = Clip("MusBunny");
        bunny._CorrectSFX = Clip("SfxCorrect");
        bunny._WrongSFX = Clip("SfxWrong");
        bunny._RevealSFX = Clip("SfxReveal");
        bunny._IndicatorSFX = Clip("SfxIndicator");
        bunny._TileRolloverSFX = Clip("SfxRollover");
        Toolbar(bunny, "UiPnBunny");
        bunny.gameObject.active = true;

        // the bundle, the content and the intro; then each letter is asked and the tiles pop up with letters
        for (int q = 0; q < 3; q++)
        {
            if (q == 0)
            {
                UiItem wrong = null;
                // The first question waits for a tile that shows a wrong letter, with a long cap
                // that covers loading and the intro. At that point the first meter must already
                // show progress.
                Assert.True(PlayerLoop.RunUntil(() => (wrong = RevealedTile(bunny, false)) != null, 600));
                Assert.Equal("RoundProgress", RoundMeter(0));
                Click(wrong);
                // the wrong tile goes back down, and comes up again later
                Assert.True(PlayerLoop.RunUntil(() => wrong.GetPosition().y == 300, 30));
            }
            UiItem right = null;
            // The right tile may come up only after other tiles have popped up, so the cap here is
            // longer than the one used for the wrong tile.
            Assert.True(PlayerLoop.RunUntil(() => (right = RevealedTile(bunny, true)) != null, 900));
            Click(right);
            int round = q;
            Assert.True(PlayerLoop.RunUntil(() => RoundMeter(round) == "RoundFinished", 60));
        }
        AssertRoundDone(3);
    }
}
