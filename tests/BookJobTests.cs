/*
 * Builds the ABC book and the story book interfaces in code, with JobUi placing their buttons at
 * fixed screen positions. It drives them with Play input scripts and checks the results: the names
 * of the textures shown, the page text, and which buttons are disabled or interactive. Art makes
 * named textures so each page, letter and sticker can be told apart. Toolbar adds the shared back,
 * help and speaker buttons and sends their messages on to the book under test. StoryBookLevel is
 * internal, so other tests in the assembly can build the same level.
 */
using UnityEngine;
using Xunit;

// Jobs 14 and 15: the ABC book (UiABCBook, MenuABCDecal) and the story book (UiStStoryBook, StStoryBookAnimation).
public class BookJobTests : EngineTest
{
    private static Texture2D Art(string name, int w, int h)
    {
        // The pixels don't matter here; only the name does, and the assertions read it back
        // through GetTexture().name or a material's mainTexture.
        Texture2D t = new Texture2D(w, h);
        t.name = name;
        return t;
    }

    // the activities' toolbar, forwarding its clicks to the activity's interface
    private static UiXsAppButtons Toolbar(GameObject forwardTo, string forwardUi)
    {
        UiXsAppButtons bar = JobUi.Add<UiXsAppButtons>("PfUiXsAppButtons",
            JobUi.Button("XsBtnBack", 10, 430), JobUi.Button("XsBtnHelp", 530, 430), JobUi.Button("XsBtnSpeaker", 420, 430));
        // Clicks on the toolbar are passed on to forwardTo, addressed to the interface named by
        // forwardUi.
        bar._MessageForwardObject = forwardTo;
        bar._MessageForwardUI = forwardUi;
        return JobUi.Wake(bar, true);
    }

    [Fact]
    public void AbcBookTurnsToALetterAndTakesItsStickers()
    {
        UiABCBook book = JobUi.Add<UiABCBook>("PfUiABCBook",
            JobUi.Button("BtnABCArrowLeft", 150, 400), JobUi.Button("BtnABCArrowRight", 540, 400),
            JobUi.Button("BtnABCPoem", 250, 440), JobUi.Button("BtnABCSong", 360, 440));
        book._Background = Art("AbcPage", 640, 480);
        book._IntroBackgroundTexture = Art("AbcIntro", 4, 4);
        book._DecalClickSounds = new AudioClip[] { new AudioClip() };
        book._DecalRollOverSounds = new AudioClip[] { new AudioClip() };
        // A limit of one sticker lets the test check that a second sticker is not dropped.
        book._MaxStickers = 1;
        book._LetterData = new LetterData[26];
        // There is one entry per letter from A to Z. Each has a page texture named LetterX and two
        // stickers named DecalX1 and DecalX2, with a sound for each sticker; index 1 is B.
        for (int i = 0; i < 26; i++)
        {
            LetterData letter = new LetterData();
            letter._Texture = Art("Letter" + (char)('A' + i), 100, 100);
            letter._DecalTextures = new Texture[] { Art("Decal" + (char)('A' + i) + "1", 60, 60), Art("Decal" + (char)('A' + i) + "2", 60, 60) };
            letter._DecalSounds = new AudioClip[] { new AudioClip(), new AudioClip() };
            book._LetterData[i] = letter;
        }
        book.gameObject.AddComponent(typeof(CoIdleManager));
        MenuABCDecal menu = (MenuABCDecal)book.gameObject.AddComponent(typeof(MenuABCDecal));
        menu._ParentInterfaceName = "UiABCBook";
        // The menu is one column of 97-by-97 items starting at (13, 10). Item 0 therefore spans x
        // 13 to 110 and y 10 to 107, and the clicks at (80, 80) land on it.
        menu._MenuRect = new Rect(13, 10, 97, 388);
        menu._ItemRect = new Rect(0, 0, 97, 97);
        menu._NumRowOrCol = 1;
        UiXsAppButtons toolbar = Toolbar(book.gameObject, "UiABCBook");
        // The right arrow sits at (540, 400), so the click at (590, 420) in the script below falls
        // on it.
        JobUi.Wake(book, true);
        PlayerLoop.RunFrames(2);

        // the intro art covers the page until it is clicked; then the right arrow turns to B
        Play("click 320 240\nwait\nclick 590 420\nwait");
        Assert.Equal("LetterB", book.FindItem("BigLetterItem").GetTexture().name);
        // The menu is refilled for the new letter; its first item is named DecalItem followed by
        // the sticker texture's name.
        Assert.Equal("DecalItemDecalB1", menu.FindItemAt(0).GetName());

        // a sticker taken from the menu and dropped on the page stays there; the limit is one
        Play("click 80 80\nwait\npointer 400 300\nwait\nclick\nwait\nclick 80 80\nwait 2\nclick 400 200\nwait");
        // A dropped sticker is named Dropped followed by the menu item's name. The second sticker,
        // taken and released at (400, 200), is refused because of the limit of one. No dropped
        // sticker is counted among the toolbar's items.
        UiItem sticker = book.FindItem("DroppedDecalItemDecalB1");
        Assert.NotNull(sticker);
        Assert.Single(book.mItems.FindAll(i => i.GetName().StartsWith("Dropped")));
        Assert.Empty(toolbar.mItems.FindAll(i => i.GetName().StartsWith("Dropped")));

        // another letter's page starts clean
        Play("click 200 420\nwait");
        // The click at (200, 420) hits the left arrow placed at (150, 400), which turns back to A;
        // the sticker from the B page is gone.
        Assert.Equal("LetterA", book.FindItem("BigLetterItem").GetTexture().name);
        Assert.Null(book.FindItem("DroppedDecalItemDecalB1"));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    /// <summary>The story book level's objects as its scene holds them; the rig reads its story on waking.</summary>
    internal static UiStStoryBook StoryBookLevel(out GUIText outText, out Renderer outLeaves)
    {
        // The cameras and the GUIText are separate objects; they reach the animation through its
        // _PageTextCamera and _PageTextGUITextObj fields.
        GameObject mainCamera = new GameObject("Main Camera");
        mainCamera.AddComponent(typeof(Camera));
        mainCamera.AddComponent(typeof(GrTextDelayRenderer));
        GameObject textCamera = new GameObject("PfPageTextCamera");
        textCamera.AddComponent(typeof(Camera));
        GameObject pageText = new GameObject("PfPageText");
        GUIText text = (GUIText)pageText.AddComponent(typeof(GUIText));

        GameObject bookObj = new GameObject("PfStStoryBookObject");
        // The book object stays inactive while its parts are attached. It is activated only at the
        // end, after every field is set and the interface has been woken.
        bookObj.active = false;
        GameObject joint = new GameObject("joint1");
        joint.transform.parent = bookObj.transform;
        Renderer leaves = (Renderer)joint.AddComponent(typeof(SkinnedMeshRenderer));
        Material m = leaves.material;
        // Six materials, copies of the first, let the page leaves carry separate textures; the
        // assertions read the pages from slots 2 and 5.
        leaves.materials = new Material[] { m, new Material(m), new Material(m), new Material(m), new Material(m), new Material(m) };
        Animation turn = (Animation)bookObj.AddComponent(typeof(Animation));
        // A one-second clip named Play serves as the page turn.
        turn.clip = new AnimationClip("Play", 1f);
        StStoryBookAnimation anim = (StStoryBookAnimation)bookObj.AddComponent(typeof(StStoryBookAnimation));
        anim._PageTextCamera = textCamera.transform;
        anim._PageTextGUITextObj = pageText.transform;
        anim._HelpVOs = new AudioClip[] { new AudioClip() };
        anim._ShortIntroVO = new AudioClip();
        anim._LongIntroVO = new AudioClip();

        UiStStoryBook book = JobUi.Add<UiStStoryBook>("PfUiStStoryBook",
            JobUi.Button("BtnStScrollLeft", 20, 200), JobUi.Button("BtnStScrollRight", 520, 200),
            JobUi.Button("BtnStListenAgain", 270, 200));
        Toolbar(book.gameObject, "UiStStoryBook");
        JobUi.Wake(book, true);
        bookObj.active = true;
        outText = text;
        outLeaves = leaves;
        return book;
    }

    [Fact]
    public void StoryBookIsReadPageByPageAndBackToTheStart()
    {
        PlayerPrefs.SetInt("Storybook", 0);
        GUIText text;
        Renderer leaves;
        UiStStoryBook book = StoryBookLevel(out text, out leaves);

        // The book must become visible within 60 frames; three more frames then let the cover's
        // title and its first page texture settle.
        Assert.True(PlayerLoop.RunUntil(() => book._Visible, 60));
        PlayerLoop.RunFrames(3);
        Assert.Equal("The Lost Kite", text.text);
        Assert.Equal("StPage00", leaves.materials[2].mainTexture.name);
        Assert.True(book.FindItem("BtnStScrollLeft").IsDisabled());

        // forward through the pages: page 1, 2 and the last, the picture alone; a turn takes half a second
        Play("click 570 220\nwait 20");
        // After a forward turn, the new page is read from slot 5.
        Assert.Equal("StPage01", leaves.materials[5].mainTexture.name);
        Assert.StartsWith("Kisha's kite", text.text.Replace("\n", " "));
        Assert.False(book.FindItem("BtnStScrollLeft").IsDisabled());
        Play("click 570 220\nwait 20\nclick 570 220\nwait 30");
        // Two more turns reach StPage03, the fourth and last page, where the right arrow is
        // disabled.
        Assert.Equal("StPage03", leaves.materials[5].mainTexture.name);
        Assert.True(book.FindItem("BtnStScrollRight").IsDisabled());
        // the last page's turn fades the listen-again button in from its midpoint, over half a second
        Assert.True(book.FindItem("BtnStListenAgain").IsInteractive());

        // one page back, then on to the last page again
        Play("click 70 220\nwait 20");
        // Turning back puts StPage02 on slot 2, makes the listen-again button no longer
        // interactive and enables both arrows.
        Assert.Equal("StPage02", leaves.materials[2].mainTexture.name);
        Assert.False(book.FindItem("BtnStListenAgain").IsInteractive());
        Assert.False(book.FindItem("BtnStScrollRight").IsDisabled() || book.FindItem("BtnStScrollLeft").IsDisabled());
        Play("click 570 220\nwait 30");
        Assert.True(book.FindItem("BtnStListenAgain").IsInteractive());

        // listen again: back to the cover
        Play("click 290 220\nwait 20");
        // The click at (290, 220) hits the listen-again button placed at (270, 200). The cover's
        // title returns, the left arrow is disabled again and the right arrow is enabled.
        Assert.Equal("The Lost Kite", text.text);
        Assert.True(book.FindItem("BtnStScrollLeft").IsDisabled());
        Assert.False(book.FindItem("BtnStScrollRight").IsDisabled());
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
