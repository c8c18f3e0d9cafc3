/*
 * Alphabet sticker book. It shows a big letter, plays that letter's voice clips, and lets the
 * player drag the letter's decals from the menu onto the page. An intro picture on the toolbar
 * keeps the page non-interactive until it is clicked. While a decal is dragged it lives on the
 * toolbar interface; Update makes it follow the mouse and, on release, drops it onto the page or
 * discards it. Clicks are routed by item name, using the prefixes "DecalItem", "Dropped" and
 * "BtnABCLetter" followed by a letter.
 */
using UnityEngine;
using System.Collections.Generic;

public class UiABCBook : UiInterface
{
    /// <summary>
    /// Must not exceed the length of _LetterData, because the arrows clamp to 0..25 and index that
    /// array directly.
    /// </summary>
    private const int NUM_LETTERS = 26;
    private const int BIG_LETTER_POS_Y = 0;

    private const int DECAL_MENU_POS_X = 13;
    private const int DECAL_MENU_START_Y = 10;
    private const int DECAL_MENU_Y_SPACING = 97;
    
    private UiInterface mToolBarUi;

    public LetterData[] _LetterData;
    public AudioClip[] _DecalClickSounds;
    public AudioClip[] _DecalRollOverSounds;
    public AudioClip _HelpVO;
    public Texture _IntroBackgroundTexture;
    public AudioClip _IntroVO;

    public int _MaxStickers;

    /// <summary>
    /// Compared with _MaxStickers. It goes up on each drop, down when a placed sticker is picked up
    /// again, and back to 0 on a letter change.
    /// </summary>
    private int mPlacedStickers;

    private UiItem mBigLetterItem;
    private int mCurrentLetterIndex;
    [System.NonSerialized]
    public MenuABCDecal mABCMenu = null;

    private UiItem mPrevLetterButton;
    private UiItem mNextLetterButton;

    private UiItem mBackButton;
    private UiItem mPoemButton;
    private UiItem mSongButton;

    /// <summary>
    /// Decal currently following the mouse, or null when nothing is being dragged.
    /// </summary>
    private UiItem mDragItem;
    /// <summary>
    /// Skips the release check on the pickup frame, so the button-up of the same click does not
    /// drop the decal at once.
    /// </summary>
    private bool mPickedUpItemThisFrame;

    private Rect mPageRect;

    private List<UiItem> mDroppedDecalsList = new List<UiItem>();

    /// <summary>
    /// Chooses which clip the next big-letter click plays: the pronunciation clip when true, the VO
    /// clip when false.
    /// </summary>
    private bool mbPlayPronunciationSound;

    private AudioClip mDragItemSound;

    private UiItem mIntroArt;
    private UiItem mHelpButton;

    private CoIdleManager mIdleMgr;

    public override void Initialize()
    {
        base.Initialize();
        // The page is the book's background: stickers dropped on it stay.
        mPageRect = mBkRect;

        SetVisibility(false);

        mToolBarUi = GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsAppButtons") as UiInterface;
        mToolBarUi.SetVisibility(false);

        // mCurrentLetterIndex is still 0 here.
        Texture t = _LetterData[mCurrentLetterIndex]._Texture;
        mBigLetterItem = AddButton(t, 200, BIG_LETTER_POS_Y, 5);
        mBigLetterItem.SetName("BigLetterItem");
        // Centers the letter on the page. For example, page x 100, width 600 and a 200-wide
        // texture give 100 + 300 - 100 = 300. SetCurrentLetter later adds 45 to this.
        mBigLetterItem.SetPosition(mPageRect.x + mPageRect.width / 2 - t.width / 2, BIG_LETTER_POS_Y);

        mPrevLetterButton = FindItem("BtnABCArrowLeft");
        mNextLetterButton = FindItem("BtnABCArrowRight");
        mPoemButton = FindItem("BtnABCPoem");
        mSongButton = FindItem("BtnABCSong");

        mPrevLetterButton.SetVisibility(false);

        // Stays off until the intro art is clicked.
        SetInteractive(false);
        mPoemButton.SetVisibility(false);
        mSongButton.SetVisibility(false);

        mIdleMgr = gameObject.GetComponent("CoIdleManager") as CoIdleManager;
    }

    public override void Start()
    {
        base.Start();

        // mToolBarUi is found in Initialize, so Initialize has to run before Start.
        mBackButton = mToolBarUi.FindItem("XsBtnBack");
        mHelpButton = mToolBarUi.FindItem("XsBtnHelp");

        mHelpButton.SetVisibility(false);

        // The intro art's click comes back through ProcessClicked, matched by the texture's name.
        mIntroArt = mToolBarUi.AddButton(_IntroBackgroundTexture, 38, 30, 5);
        mIntroArt.SetScaleInPixels(750, 623);

        SetVisibility(true);
        mToolBarUi.SetVisibility(true);

        RsResourceManager.DestroyLoadScreen();
        SnChannel.Play(_IntroVO, "VO_Pool", true);
    }

    public override void Update()
    {
        base.Update();

        if (mDragItem != null)
        {
            // Unity's mouse y counts up from the bottom while GUI y counts down from the top,
            // hence the flip.
            mDragItem.SetToScreenPosition(Input.mousePosition.x, Screen.height - Input.mousePosition.y);

            if (mPickedUpItemThisFrame)
                mPickedUpItemThisFrame = false;
            else
            {
                // A release that another handler already claimed this frame is ignored.
                if (Input.GetMouseButtonUp(0) && UiInterface.mClickProcessedFrame != Time.frameCount)
                {
                    Vector2 mousePos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);

                    // A release off the page destroys the decal. A sticker taken back from the
                    // page is then gone, and its count stays lowered.
                    if (mPageRect.Contains(mousePos))
                        DropItem();
                    else
                        DestroyDragItem();
                }
            }
        }
    }

    public override void ProcessClicked(UiItem item)
    {
        mIdleMgr.ResetIdles();

        base.ProcessClicked(item);

        string itemName = item.GetName();

        if (itemName == "BtnABCArrowLeft")
        {
            // Clamped, so a click on the first letter keeps index 0.
            int idx = mCurrentLetterIndex - 1;

            if (idx < 0)
                idx = 0;

            SetCurrentLetter(idx);
        }
        else if (itemName == "BtnABCArrowRight")
        {
            int idx = mCurrentLetterIndex + 1;

            if (idx >= NUM_LETTERS)
                idx = NUM_LETTERS - 1;

            SetCurrentLetter(idx);
        }
        else if (itemName == "BtnABCPoem")
        {
            SnChannel.Play(_LetterData[mCurrentLetterIndex]._PoemSnd, "VO_Pool", true);
        }
        else if (itemName == "BtnABCSong")
        {
            SnChannel.Play(_LetterData[mCurrentLetterIndex]._SongSnd, "VO_Pool", true);
        }
        else if (itemName == "BigLetterItem")
        {
            if (mbPlayPronunciationSound == true)
                SnChannel.Play(_LetterData[mCurrentLetterIndex]._PronunciationSnd, "VO_Pool", true);
            else
                SnChannel.Play(_LetterData[mCurrentLetterIndex]._VOSnd, "VO_Pool", true);

            // Alternates on every click. SetCurrentLetter sets this to true after playing the VO,
            // so the first click plays the pronunciation.
            mbPlayPronunciationSound = !mbPlayPronunciationSound;
        }
        else if (itemName == "XsBtnBack")
        {
            QuitGame();
        }
        else if (itemName == "XsBtnHelp")
        {
            SnChannel.Play(_HelpVO, "VO_Pool", true);
        }
        else if (itemName == _IntroBackgroundTexture.name)
        {
            mToolBarUi.RemoveItem(mIntroArt);
            mIntroArt = null;
            SetInteractive(true);
            mPoemButton.SetVisibility(true);
            mSongButton.SetVisibility(true);
            mHelpButton.SetVisibility(true);
            SetCurrentLetter(0);
            // Marks the click handled and clears input, so the dismissing click does not also act
            // on the newly interactive page.
            MarkInputProcessed();
            Input.ResetInputAxes();

            mIdleMgr.StartIdles();
        }
        else if (itemName.Length >= 12 && itemName.Substring(0, 12) == "BtnABCLetter")
        {
            // Turns the character after the 12-letter prefix into an index by subtracting 65
            // ('A'). For "BtnABCLetterC" that gives 67 - 65 = 2.
            int idx = System.Convert.ToInt32(itemName[12]) - 65;

            Debug.Log("small letter index: " + mCurrentLetterIndex);

            SetCurrentLetter(idx);
        }
        else if (itemName.Length >= 9 && item.GetName().Substring(0, 9) == "DecalItem")
        {
            PickUpDecalFromMenu(item);

        }
        else if (itemName.Length >= 7 && item.GetName().Substring(0, 7) == "Dropped")
        {
            PickUpDecalFromPage(item);
        }
    }

    public override void ProcessHoverExit(UiItem item)
    {
        base.ProcessHoverExit(item);

        string itemName = item.GetName();

        if (itemName.Length >= 9 && itemName.Substring(0, 9) == "DecalItem")
            item.SetScale(1.0f, 1.0f);
    }

    public override void ProcessHoverEnter(UiItem item)
    {
        base.ProcessHoverEnter(item);

        string itemName = item.GetName();

        if (itemName.Length >= 9 && itemName.Substring(0, 9) == "DecalItem")
        {
            // Shrinks on hover; ProcessHoverExit sets it back to 1.0.
            item.SetScale(0.9f, 0.9f);

            // The rollover sound plays only after the intro art has been dismissed.
            if (mIntroArt == null)
            {

                int idx = UnityEngine.Random.Range(0, _DecalRollOverSounds.Length);

                SnChannel.Play(_DecalRollOverSounds[idx], "SFX_Pool", true);
            }
        }

        if (itemName.Length >= 12 && itemName.Substring(0, 12) == "BtnABCLetter")
        {
            int idx = System.Convert.ToInt32(itemName[12]) - 65;
            
            // Uses the same character-minus-65 index as the click handler to preview the letter's
            // VO.
            SnChannel.Play(_LetterData[idx]._VOSnd, "VO_Pool", -10, false);
        }
    }

    private void SetCurrentLetter(int index)
    {
        // Choosing the same letter again keeps the placed stickers.
        if (mCurrentLetterIndex != index)
        {
            foreach (UiItem item in mDroppedDecalsList)
            {
                RemoveItem(item);
            }

            mDroppedDecalsList.Clear();

            mPlacedStickers = 0;
        }

        mCurrentLetterIndex = index;

        Texture t = _LetterData[mCurrentLetterIndex]._Texture;
        mBigLetterItem.SetTexture(t);
        // Same centering as in Initialize, shifted 45 to the right.
        mBigLetterItem.SetPosition(mPageRect.x + mPageRect.width / 2 - t.width / 2 + 45, BIG_LETTER_POS_Y);

        // Each arrow is hidden at its end of the alphabet.
        mPrevLetterButton.SetVisibility(mCurrentLetterIndex != 0);
        mNextLetterButton.SetVisibility(mCurrentLetterIndex != (NUM_LETTERS - 1));

        PopulateMenu();

        SnChannel.Play(_LetterData[mCurrentLetterIndex]._VOSnd, "VO_Pool", true);

        mbPlayPronunciationSound = true;
    }

    public void PopulateMenu()
    {
        mABCMenu.ClearItems();

        // One button per decal texture. Menu order matches the _DecalSounds index used at pickup.
        for (int i = 0; i < _LetterData[mCurrentLetterIndex]._DecalTextures.Length; i++)
        {
            UiItem menuItem = mABCMenu.AddButton(_LetterData[mCurrentLetterIndex]._DecalTextures[i], 0, 0, 10);
            menuItem.SetName("DecalItem" + menuItem.GetName());
        }
    }

    private void PickUpDecalFromMenu(UiItem item)
    {
        // Only stickers already on the page count toward the limit.
        if (mPlacedStickers >= _MaxStickers)
            return;

        // Creates a new item with the menu's texture at the mouse position; the menu button itself
        // stays.
        mDragItem = AddButton(item.GetTexture(), (int)Input.mousePosition.x, (int)(Screen.height - (int)Input.mousePosition.y), 0);
        mDragItem.SetName("Dropped" + item.GetName());
        mDragItem.SetCenterReg(true);
        mDragItem.SetInteractive(false);

        // Moved from the page to the end of the toolbar interface's item list.
        RemoveItem(mDragItem);
        mToolBarUi.InsertItemAt(mDragItem, mToolBarUi.GetNumItems());

        mPickedUpItemThisFrame = true;

        int idx = UnityEngine.Random.Range(0, _DecalClickSounds.Length);

        SnChannel.Play(_DecalClickSounds[idx], "SFX_Pool", true);

        // The sound is picked by menu position, so _DecalSounds needs at least as many entries as
        // _DecalTextures.
        mDragItemSound = _LetterData[mCurrentLetterIndex]._DecalSounds[mABCMenu.FindItemIndex(item)];

        // The page, back and help buttons stay off until the decal is dropped or destroyed.
        SetBackgroundInterfaceInteractivity(false);
    }

    private void PickUpDecalFromPage(UiItem item)
    {
        // A second pickup during a drag is ignored.
        if (mDragItem != null)
            return;

        mDragItem = item;
        mDragItem.SetCenterReg(true);
        mDragItem.SetInteractive(false);

        RemoveItem(mDragItem);
        mToolBarUi.InsertItemAt(mDragItem, mToolBarUi.GetNumItems());

        // Lowered now, and raised again by DropItem if the sticker lands back on the page.
        mPlacedStickers--;
        mPickedUpItemThisFrame = true;

        SetBackgroundInterfaceInteractivity(false);
    }

    private void DropItem()
    {
        if (mDragItem == null)
            return;

        mPlacedStickers++;

        mDragItem.SetToScreenPosition(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        mDragItem.SetInteractive(true);

        mToolBarUi.RemoveItem(mDragItem);

        // Placed at the left arrow's index, which puts the sticker before that button in the
        // page's item list.
        InsertItemAt(mDragItem, FindItemIndex(mPrevLetterButton));

        mDroppedDecalsList.Add(mDragItem);

        mDragItem = null;

        // The sound was chosen when the decal was taken from the menu.
        SnChannel.Play(mDragItemSound, "VO_Pool", true);
        mDragItemSound = null;

        SetBackgroundInterfaceInteractivity(true);
    }

    private void DestroyDragItem()
    {
        if (mDragItem == null)
            return;

        mToolBarUi.RemoveItem(mDragItem);
        // Also removes it from the list, since a sticker picked up from the page is still listed
        // there.
        mDroppedDecalsList.Remove(mDragItem);
        mDragItem = null;
        mDragItemSound = null;
        SetBackgroundInterfaceInteractivity(true);
    }

    private void SetBackgroundInterfaceInteractivity(bool bSetInteractive)
    {
        SetInteractive(bSetInteractive);
        mBackButton.SetInteractive(bSetInteractive);
        mHelpButton.SetInteractive(bSetInteractive);
    }

    private void QuitGame()
    {
        SetVisibility(false);
        mToolBarUi.SetVisibility(false);

        // Leaves for the "Library" scene.
        RsResourceManager.LoadLevel("Library");

    }
}

/// <summary>
/// Data for one letter. _DecalTextures and _DecalSounds are paired by index.
/// </summary>
[System.Serializable]
public class LetterData
{
    public Texture _Texture;
    public AudioClip _VOSnd;
    public AudioClip _PronunciationSnd;
    public AudioClip _PoemSnd;
    public AudioClip _SongSnd;
    public Texture[] _DecalTextures;
    public AudioClip[] _DecalSounds;
    
    public LetterData()
    {
    }
}
