/*
 * Menu listing house parts of one type. The parent UiMyHouse bundle loader fills the items once
 * its master table exists, and the menu draws nothing before that. After a scroll, once the loader
 * is idle, the menu tells it which items are visible before drawing again. Selecting an item sets
 * that part on the house and counts down a shared timer that plays a random praise clip when it
 * reaches zero.
 */
using UnityEngine;

public class UiMyHouseMenuBase : UiMenu
{
    public HouseResData[] _PartData;
    public HousePartType _PartType;
    private UiMyHouse mMainUI;
    /// <summary>
    /// Starts true so the first draw reports the visible range.
    /// </summary>
    private bool mNeedPageCheck = true;
    private bool mItemInitialzied = false;
    public Texture _BlankTexture;

    public string _TutorialTableName = "";

	// Use this for initialization
	public override void Initialize (UiInterface parentInt)
	{
		mItemInitialzied = false;
		mMainUI = (UiMyHouse)parentInt;
        base.Initialize(parentInt);
    }

    public override void OnScrolled(float dir)
    {
        // Only a negative scroll direction asks for a new page check.
        if (dir < 0)
        {
            mNeedPageCheck = true;
        }
        
        base.OnScrolled(dir);
    }

    public void PlayTutorial()
    {
        if (_TutorialTableName.Length > 0)
        {
            TutorialManager.StartTutorial(mMainUI._TutorialTextAsset, _TutorialTableName, true);
        }
    }

    public override void MenuOnGUI()
    {
        if (!_Visible)
            return;
        if (!mItemInitialzied)
            return;

        if (mNeedPageCheck)
            Debug.Log("Loading menu " + _PartType);

		if (mNeedPageCheck && !mMainUI.mBundleLoader.IsLoading())
		{
			mNeedPageCheck = false;
			// The loader gets the top item index and page size, and this frame skips base drawing.
			mMainUI.mBundleLoader.SetVisibleRange(this, GetTopItemIdx(), GetNumItemsPerPage());
			return;
		}

        base.MenuOnGUI();
    }

    public override void MenuUpdate()
    {
        if (!_Visible)
            return;

        // Items are created once, on the first update after the master table appears, and that
        // update skips the base.
        if (!mItemInitialzied && mMainUI.mBundleLoader._MasterTbl != null)
		{
			mItemInitialzied = true;
			mMainUI.mBundleLoader.InitializeMenuItems(this, UiMyHouse.GetPartTypeString(_PartType), _BlankTexture);
			return;
		}

		if (!mItemInitialzied)
		{
			return;
		}

        base.MenuUpdate();
    }

    public override void ProcessSelected(UiItem item, int idx)
    {
        base.ProcessSelected(item, idx);

        HousePartItemData mpid = (HousePartItemData)item.GetUserData();

        mMainUI._MyHouse.SetPart(_PartType, mpid._Object, mpid._PrefabFullName);
        // With the timer at 1 it drops to 0, a clip plays and the timer resets to 0, 1 or 2; a
        // reset to 0 ends the praise, because of the > 0 check.
        if (mMainUI.mGoodJobTimer > 0)
        {
            mMainUI.mGoodJobTimer--;
            if (mMainUI.mGoodJobTimer == 0)
            {
                mMainUI.mGoodJobTimer = Random.Range(0, 3);
                SnChannel.Play(mMainUI._GoodJob[Random.Range(0,mMainUI._GoodJob.Length)], "VO_Pool", false);
            }
        }        
    }
}
