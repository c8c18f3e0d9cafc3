/*
 * A yes/no popup over the grocery store. While shown, it disables the main interface, stops idles
 * and plays its voice-over; hiding it restarts idles. Yes generates a ticket and re-enables the
 * store, and any other button leaves for the town.
 */
using UnityEngine;

public class UiGroceryPopUp : UiPopup
{
    private UiGroceryStore mMainUI;
    public AudioClip _ShowVO;

    public UiGroceryPopUp()
    {
    }

    public override void Initialize(UiInterface parentInt)
    {
        mMainUI = (UiGroceryStore)parentInt;

        base.Initialize(parentInt);
    }

    public override void Show(bool t)
    {
        base.Show(t);

        mMainUI.mMainUI.SetDisabled(t);

        if (t)
        {
            mMainUI.mIdleMgr.StopIdles();
            mMainUI.PlayVO(_ShowVO);
        }
        else
        {
            mMainUI.mIdleMgr.StartIdles();
        }
    }

    public override void ProcessClicked(UiItem item)
    {
        base.ProcessClicked(item);

        Debug.Log(item.GetName() + " Clicked");
        bool ok = item.GetName() == "BtnDBoxYes";
        if (ok)
        {
            mMainUI.GenerateTicket();
            mMainUI.EnableUI();
            Show(false);
        }
        else
        {
            mMainUI.SetVisibility(false);
            SetVisibility(false);
            mMainUI.mMainUI.SetVisibility(false);
            RsResourceManager.LoadLevel("Town");
        }

        // Runs on both branches, so anything playing in the VO pool stops whichever button was
        // pressed.
        SnChannel.StopPool("VO_Pool");
    }
}
