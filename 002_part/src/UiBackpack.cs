public class UiBackpack : UiInterface
{
	/// <summary>
	/// Tutorial table for the backpack
	/// </summary>
	public UnityEngine.TextAsset _TbTutBackpack;

	/// <summary>
	/// Cleared again in OnDisable, so it has to be set before every enable that should open in
	/// delivery mode.
	/// </summary>
	bool mDeliveryMode = false;

	// ?? Public Properties --------------------------

	/// <summary>
	/// pDeliveryMode
	/// </summary>
	public bool pDeliveryMode
	{
		get
		{
			return mDeliveryMode;
		}
		set
		{
			mDeliveryMode = value;
		}
	}

	// Methods
	// =================================================================
	// Private Section ---------------------------------------
	// Cached Components
	UiBackpackMenu mBackpackMenu;

	// Used to highlight the current active backpack's page
	UiItem mCurrentItem;

    public override void Awake()
	{
		base.Awake();
		mBackpackMenu = (UiBackpackMenu)GetComponent("UiBackpackMenu");
	}

	public override void ProcessClicked(UiItem item)
	{
        // base.ProcessClicked still runs for every item after this switch, close included.
        switch (item.GetName())
		{
			case "BtnBpClose":
				Close(true);
				break;
			case "BtnBpDecor":
			case "BtnBpGift":
			case "BtnBpMusic":
				SetPage(item);
				break;
		}

		base.ProcessClicked(item);
	}

	// Public Section ----------------------------------------

	/// <summary>
	/// Close
	/// </summary>
	public void Close(bool usedButton)
	{
		// With usedButton false the screen is only hidden, and the toolbar, avatar state,
		// clickables and engagement are left untouched.
		if (usedButton)
		{
			if (mDeliveryMode)
			{
				if (EngagementMgr.pEngagementMgr != null)
				{
					EngagementMgr.pEngagementMgr.EndEngagement();
				}
			}

			enabled = false;

			// Input goes back to the interface that opened the backpack: the level's toolbar, or in the
			// Learning House its own interface.
			UiInterface toolbar = (UiInterface)GetComponent("UiToolbar");
			if (toolbar == null)
			{
				toolbar = (UiInterface)GetComponent("UiLearningHouse");
			}
			toolbar.enabled = true;
			AvAvatar.pState = AvAvatarState.IDLE;
			ObClickable.pGlobalActive = true;
		}
		else
		{
			enabled = false;
		}
	}

	private void OnEnable()
	{
		// Starts the first-time tutorial on every open of the backpack.
		TutorialManager.StartTutorial(_TbTutBackpack, "tnBackpackFirstTime", true, 12, null);
		if (mDeliveryMode == true)
		{
			FindItem("BtnBpDecor").Disable();
			FindItem("BtnBpMusic").Disable();
			FindItem("BtnBpHelp").SetVisibility(false);
			// Doubled here and halved in OnDisable, so the two must stay paired; a value of 1024
			// becomes 2048 and back to 1024.
			_ScreenHorRes *= 2.0f;
			_ScreenVerRes *= 2.0f;
			SetPosition(800.0f, 0.0f);
			SetPage(FindItem("BtnBpGift"));
		}
		else
		{
			SetPage(FindItem("BtnBpDecor"));
		}
	}

	void OnDisable()
	{
		if (mDeliveryMode == true)
		{
			FindItem("BtnBpDecor").Enable();
			FindItem("BtnBpMusic").Enable();
			FindItem("BtnBpHelp").SetVisibility(true);
			_ScreenHorRes *= 0.5f;
			_ScreenVerRes *= 0.5f;
			SetPosition(0.0f, 0.0f);
			// Only the delivery branch resets the layout and the flag.
			mDeliveryMode = false;
		}

		mCurrentItem.Enable();
		mCurrentItem = null;
		mBackpackMenu.ClearItems();

		TutorialManager.StopTutorials();
	}

	/// <summary>
	/// Sets the active page
	/// </summary>
	/// <param name="inButton"></param>
	void SetPage(UiItem inButton)
	{
		// Re-enables the previous page button and empties the menu, so two pages never share one
		// item list.
		if (mCurrentItem != null)
		{
            mCurrentItem.Enable();
			mBackpackMenu.ClearItems();
		}

		mCurrentItem = inButton;
		// The disabled button marks the active page and cannot be pressed again.
		mCurrentItem.Disable();

		if (inButton.GetName() == "BtnBpDecor")
		{
			// The decor page lists inventory categories 1 and 6 together.
			AddItems(1);
			AddItems(6);
		}
		else if (inButton.GetName() == "BtnBpGift")
		{
			AddItems(10);
		}
		else if (inButton.GetName() == "BtnBpMusic")
		{
			AddItems(2);
		}

		// Makes the menu load resources for the visible page on its next GUI pass.
		mBackpackMenu.mNeedPageCheck = true;
		mBackpackMenu.SetVisibility(true);
	}

	/// <summary>
	/// Adds Items to the UiBackpackMenu from the inventory cache
	/// </summary>
	/// <param name="category"></param>
	void AddItems(int category)
	{
		InventoryDataItem[] cache = InventoryData.GetItems(category);
		if (cache != null)
		{
		    foreach (InventoryDataItem e in cache)
		    {
		        // Each item's data carries the quantity and the current delivery mode.
		        mBackpackMenu.AddItem(GetLoadingItem(new InventoryItemData(e.Name, e.Quantity, mDeliveryMode)));
		    }
		}
	}

	/// <summary>
	/// Gets the loading item to be added to the backpack.
	/// </summary>
	/// <param name="ud"></param>
	/// <returns></returns>
	public UiItem GetLoadingItem(InventoryItemData ud)
	{
		// Each entry starts as a non-interactive "Loading" placeholder that keeps the inventory
		// data as its user data.
		UiItem item = UiCursorManager.pCursorManager.DuplicateItem("Loading");
		item.SetCenterReg(true);
		item.SetVisibility(true);
		item.SetPosition(0.0f, 0.0f);
		item.SetUserData(ud);
		item.SetInteractive(false);

		// Put in the quantity
		ud._TextItem = (UiText)DuplicateItem("QuantityTemplate");
		ud._TextItem.SetVisibility(true);
		UnityEngine.GUISkin skin = ud._TextItem.GetSkin();
		skin.GetStyle("Button").alignment = UnityEngine.TextAnchor.UpperRight;

		return item;
	}
}
