/// <summary>
/// Handles two buttons for the billboard. The back button calls CloseBillboard on the ObBillboard
/// found on the same object. The help button plays that billboard's intro voice-over on the
/// "VO_Pool" channel, tied to this object. Initialize looks up both buttons and the billboard
/// before any click is compared, and every click still reaches the base handling.
/// </summary>
public class UiBillboard : UiInterface
{
    // ?? Private Attributes -------------------------
    UiItem mBackBtn = null;
    UiItem mHelpBtn = null;
    ObBillboard mBillBoard = null;
    // Methods


    // ---------------------------------------------------------------
	// Initialize
	// ---------------------------------------------------------------
    /// <summary>
    /// Initialize
    /// </summary>	
    public override void Initialize()
	{
		base.Initialize();
		mBackBtn = FindItem("BackBtn");
		mHelpBtn = FindItem("HelpBtn");
		mBillBoard = (ObBillboard)GetComponent("ObBillboard");
    }
    // ---------------------------------------------------------------
	// ProcessClicked
	// ---------------------------------------------------------------
    /// <summary>
    /// ProcessClicked
    /// </summary>	
    public override void ProcessClicked(UiItem item)
    {
		if (item == mBackBtn)
		{
			mBillBoard.CloseBillboard();
		}
		else if (item == mHelpBtn)
		{
			SnChannel.Play(mBillBoard._IntroVO, "VO_Pool", 0, true, gameObject);
		}
		base.ProcessClicked(item);
		
    }
}
