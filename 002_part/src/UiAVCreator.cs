/*
 * Top-level interface of the avatar creator. The back button saves the avatar and ends the scene,
 * the help button cycles through help clips, and the scroll buttons rotate the avatar. SelectMenu
 * routes menus by exact type. A part menu becomes the current part. The style menu opens only for
 * a current part with a selected variation. Eyes, mouths and skin style menus clear the current
 * part and disable the style button. UiAVMenu selections call ProcessPositiveFeedback.
 */
using UnityEngine;

public class UiAVCreator : UiInterface
{
    public GUISkin _DefaultStyleButtonSkin;
    public SnSettings _DlgSettings;
    public float _RotationSpeed = 40.0f;
    public AudioClip[] _PositiveFeedbackDlgs;
    public AudioClip[] _HelpDlgs;
    /// <summary>
    /// Feedback plays on the selection after the count passes this limit, so with 5 it plays on
    /// every sixth selection.
    /// </summary>
    public int _PositiveFeedbackLimit = 5;
    
    /// <summary>
    /// Last part menu selected, handed to the style menu. It is cleared by the eyes, mouths and
    /// skin menus.
    /// </summary>
    private UiAVPartMenu mCurrentPartMenu = null;
    private int mPositiveFeedbackCount = 0;
    private int mCurrentPositiveFeedbackIdx = 0;
    private int mCurrentHelpIdx = 0;

    public override void Start()
    {
        base.Start();

        CoIdleManager idleManager = (CoIdleManager)GetComponent(typeof(CoIdleManager));

        if (idleManager != null)
        {
            idleManager.StartIdles();
        }
    }

    public override void ProcessClicked(UiItem inItem)
    {
        base.ProcessClicked(inItem);

        if (inItem.GetName() == "BackBtn")
        {
            // Input is turned off before the save and scene change.
            SetInteractive(false);

            AvatarData.Save();

            AvAvatarCreator.EndScene();
        }
        else if (inItem.GetName() == "BtnAmHelp")
        {
            PlayHelpDlg();
        }
    }

    public override void ProcessMouseDown(UiItem inItem)
    {
        base.ProcessMouseDown(inItem);

        float rotVal = 0.0f;

        // The speed is scaled by frame time, so 40 degrees per second with a 0.02 s frame gives
        // 0.8 degrees for this call. Left turns positive, right negative.
        if (inItem.GetName() == "BtnAmAvatarScrollLt")
            rotVal = (_RotationSpeed * Time.deltaTime);
        else if (inItem.GetName() == "BtnAmAvatarScrollRt")
            rotVal = -(_RotationSpeed * Time.deltaTime);

        if (rotVal != 0.0f && AvAvatarCreator.mInstance != null)
        {
            AvAvatarCreator.mInstance.transform.Rotate(0.0f, rotVal, 0.0f);
        }
    }

    public override void SelectMenu(UiMenu inMenu)
    {
        Debug.Log("UiAVCreator - Menu selected: " + inMenu._ParentBtnName);

        System.Type t = inMenu.GetType();

        // Matches exact types only. A subclass of these menus falls to the last branch and is cast
        // to UiAVPartMenu.
        if (t.Equals(typeof(UiAVMenuStyle)))
        {
            // Without a current part that has a variation, the style menu is not selected at all.
            if (mCurrentPartMenu != null && mCurrentPartMenu.GetPartData() != null && mCurrentPartMenu.GetCurrentVariation() != null)
            {
                Debug.Log("STYLE SELECTED, CURRENT PART TYPE: " + mCurrentPartMenu.GetPartData()._Name + ", " + mCurrentPartMenu.GetCurrentVariation()._Name);

                base.SelectMenu(inMenu);

                UiAVStyleMenu menu = (UiAVStyleMenu)inMenu;

                menu.OnSelect(mCurrentPartMenu);
            }
        }
        else if (t.Equals(typeof(UiAVMenuEyes)) ||
                 t.Equals(typeof(UiAVMenuMouths)) ||
                 t.Equals(typeof(UiAVMenuSkin)))
        {
            // Cleared before OnSelect, so these menus always receive null.
            mCurrentPartMenu = null;

            base.SelectMenu(inMenu);

            UiAVStyleMenu menu = (UiAVStyleMenu)inMenu;

            menu.OnSelect(mCurrentPartMenu);

            // Disable the style button on select
            UiItem style = FindItem("BtnAmStyle");

            if (style != null)
            {
                // The skin is swapped only for a button when a default skin is set; the button is
                // disabled either way.
                if (_DefaultStyleButtonSkin != null && style.GetType() == UiItemType.Button)
                {
                    UiButton btn = (UiButton)style;

                    btn.SetSkin(_DefaultStyleButtonSkin);
                }

                style.SetDisabled(true);
            }

        }
        else
        {
            // Every other menu type is assumed to be a UiAVPartMenu, and the cast throws if it is
            // not.
            base.SelectMenu(inMenu);

            UiAVPartMenu menu = (UiAVPartMenu)inMenu;

            menu.OnSelect();

            mCurrentPartMenu = menu;
        }
    }

    public void ProcessPositiveFeedback()
    {
        mPositiveFeedbackCount++;

        // With a limit of 5, calls one to five raise the count to 5. The sixth makes it 6, resets
        // it to 0 and plays the next clip. The index wraps to 0 just before playing.
        if (mPositiveFeedbackCount > _PositiveFeedbackLimit)
        {
            mPositiveFeedbackCount = 0;

            if (_PositiveFeedbackDlgs != null && _PositiveFeedbackDlgs.Length > 0)
            {
                if (mCurrentPositiveFeedbackIdx >= _PositiveFeedbackDlgs.Length)
                {
                    mCurrentPositiveFeedbackIdx = 0;
                }

                SnChannel.Play(_PositiveFeedbackDlgs[mCurrentPositiveFeedbackIdx], _DlgSettings, null, true);

                mCurrentPositiveFeedbackIdx++;
            }
        }
    }

    public void PlayHelpDlg()
    {
        // Plays the help clips in order and returns to the first after the last.
        if (_HelpDlgs != null && _HelpDlgs.Length > 0)
        {
            if (mCurrentHelpIdx >= _HelpDlgs.Length)
            {
                mCurrentHelpIdx = 0;
            }

            SnChannel.Play(_HelpDlgs[mCurrentHelpIdx], _DlgSettings, true);

            mCurrentHelpIdx++;
        }
    }
}
