/*
 * Runs the save-slot menu. Hovering or clicking records the item name, and GetSlotIndex parses a
 * slot number from names beginning with TxtSlot into the static mSlotIdx, which UiGameMenu later
 * reads through pSlotIdx. Clicking a slot opens the game menu. Pressing Minus, or the minus key in
 * the editor, over a slot opens a confirm dialog whose Yes calls InitGameSaveData and forces a
 * save for that slot. Options and credits hand control to their own interfaces.
 */
using System;
using UnityEngine;

public class UiPlayerChoiceMenu : UiInterface
{
    public UiPlayerChoiceMenu() {
    }
    
    /// <summary>
    /// This is empty when nothing is hovered, so a Minus press then matches no slot.
    /// </summary>
    private string mItemSelName = "";
    
    // show
    private UiGenericDB mConfirmDB;
    private GameObject mPrebConfirmDB;
    private static int mSlotIdx;

    public static int pSlotIdx { get { return mSlotIdx; } }

    /// <summary>
    /// Static entry point that other menus use to re-enable this one; resetting input axes keeps
    /// the same press from being read again here.
    /// </summary>
    public static void Show()
    {
        GameObject go = GameObject.Find("pfUiPlayerChoiceMenu");
        UiPlayerChoiceMenu ui = (UiPlayerChoiceMenu)(go.GetComponent(typeof(UiPlayerChoiceMenu)));
        ui.enabled = true;
        ui.SetInteractive(true);
        UiInterface.MarkInputProcessed();
        Input.ResetInputAxes();
    }


    public override void Initialize()
    {
        base.Initialize();

        mPrebConfirmDB = GameObject.Find("PfUiGenericDB");
        mConfirmDB = (UiGenericDB)(mPrebConfirmDB.GetComponent(typeof(UiGenericDB)));
        ShowConfirmDB(false);        
    }

    public override void ProcessHoverExit(UiItem inItem)
    {
        base.ProcessHoverExit(inItem);

        mItemSelName = "";

    }

    public override void ProcessHoverEnter(UiItem inItem)
    {
        base.ProcessHoverEnter(inItem);

        mItemSelName = inItem.GetName();
    }

    public override void ProcessClicked(UiItem inItem)
    {
        base.ProcessClicked(inItem);

        mItemSelName = inItem.GetName();
        // GetSlotIndex also stores the parsed number in mSlotIdx, which UiGameMenu reads when
        // loading.
        if (GetSlotIndex())
        {
            this.enabled = false;

            GameObject go = GameObject.Find("PfUiGameMenu");
            UiGameMenu ui = (UiGameMenu)(go.GetComponent(typeof(UiGameMenu)));
            ui.enabled = true;

            UiInterface.MarkInputProcessed();
            Input.ResetInputAxes();
        }
        else if (mItemSelName == "TxtOptions")
        {
            // The sound bar re-enables this menu through mPrevScript when it is closed.
            this.enabled = false;

            GameObject go = GameObject.Find("PfUiSoundBar");
            UiSoundBar.mPrevScript = this;
            UiSoundBar ui = (UiSoundBar)(go.GetComponent(typeof(UiSoundBar)));
            ui.enabled = true;
		}
        else if (mItemSelName == "TxtCredits")
        {
            UiCredits ui = (UiCredits)GameObject.Find("PfUiCredits").GetComponent("UiCredits");
            ui.enabled = true;

            UiCreditsScroll ui2 = (UiCreditsScroll)GameObject.Find("PfUiCreditsScroll").GetComponent("UiCreditsScroll");
            ui2.enabled = true;

            this.enabled = false;
        }
    }


    public override void Update()
    {
        if (_NotInteractive)
        {
            return;
        }

        base.Update();

        if (WiiInput.GetControllerState(0).GetButtonUp(WiiButton.ButtonMinus) ||
               (Application.isEditor && Input.GetKeyUp("-")))
        {
            if (GetSlotIndex())
            {
                ShowConfirmDB(true);
            }
        }
    }


    // new player mode
    private bool GetSlotIndex()
    {
        string startsWith = "TxtSlot";
        bool ok = false;

       	// Matching ignores case: for example TxtSlot2 yields 2, while TxtSlotA logs an error,
       	// returns false and leaves mSlotIdx at 0, as TryParse sets on failure.
       	if(mItemSelName.StartsWith(startsWith, System.StringComparison.CurrentCultureIgnoreCase))
        {
            string numS = mItemSelName.Substring(startsWith.Length);
            ok = int.TryParse(numS, out mSlotIdx);
            if (!ok)
            {
                UnityEngine.Debug.LogError("Conversion to INT failed!!");
            }
        }
        return ok;
    }


    /// <summary>
    /// Showing the dialog makes this menu non-interactive, and hiding it does the reverse; input is
    /// reset so the button that toggled it is not read again.
    /// </summary>
    private void ShowConfirmDB(bool visible)
    {
        SetInteractive(!visible);

		mConfirmDB.enabled = visible;
		mConfirmDB.SetVisibility(visible);
	
		UiInterface.MarkInputProcessed();
		Input.ResetInputAxes();
    }

    public void OnYesButton()
    {
       // Uses the slot last parsed by GetSlotIndex, which the Minus press set just before the
       // dialog opened.
       WiiFrameUpdate.pSlotIndex = mSlotIdx;
       WsWebService.InitGameSaveData();

        WiiFrameUpdate.ForcedSaveRecord3();

        UiInterface.MarkInputProcessed();
        ShowConfirmDB(false);
    }

    public void OnNoButton()
    {
        UiInterface.MarkInputProcessed();
        ShowConfirmDB(false);
    }
}
