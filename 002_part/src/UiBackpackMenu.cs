/*
 * Lists backpack items and, while a delivery engagement runs, turns a selected item into a
 * delivery attempt. When mNeedPageCheck is set, MenuOnGUI spends one frame preparing the visible
 * page's items with SetVisibleRange instead of drawing. The flag is set by UiBackpack.SetPage, by
 * scrolling with a negative direction and by a delivery that leaves the backpack open. A matched
 * delivery removes the item from saved inventory, plays the NPC's conclusion or thank-you voice,
 * and may close the backpack.
 */
using System;
using System.Collections.Generic;

public class UiBackpackMenu : UiMenu
{
	// ?? Private Attributes -------------------------
	private UiBackpack mUiBackpack;

    [NonSerialized]
	// A variable as a workaround SetVisibleRange issue resulting in paging failed
	public bool mNeedPageCheck = true;

	// Methods ------------------------------------

	public override void Initialize(UiInterface parentInt)
	{
		base.Initialize(parentInt);
		// The cast holds only when the parent interface is a UiBackpack, which ProcessSelected
		// later closes.
		mUiBackpack = (UiBackpack)mParentInterface;
	}

	public override void OnScrolled(float dir)
	{
		if (dir < 0.0f)
		{
			mNeedPageCheck = true;
		}
		base.OnScrolled(dir);
	}

	public override void MenuOnGUI()
	{
		if(!_Visible)
		{
			return;
		}

		if (mNeedPageCheck)
		{
			mNeedPageCheck = false;
			// This frame only loads the page's items and skips the base drawing, which resumes
			// next frame.
			SetVisibleRange(this, GetTopItemIdx(), GetNumItemsPerPage());
			return;
		}

		base.MenuOnGUI();
	}

	public override void ProcessSelected(UiItem item, int idx)
	{
		base.ProcessSelected(item, idx);

		// Without an engagement or a task manager, a selection gets only the base handling.
		if (EngagementMgr.pEngagementMgr == null || TaskManager.pInstance == null)
		{
			return;
		}

		UiInterface.MarkInputProcessed();
		UnityEngine.Input.ResetInputAxes();

		InventoryItemData ud = (InventoryItemData)item.GetUserData();
		// A null result means no delivery task matches this prefab and the engaged NPC's name, so
		// the NPC refuses.
		Task task = TaskManager.CheckForTaskCompletion("Delivery", ud._PrefabFullName, EngagementMgr.pEngagementMgr.mNPC_Obj.GetName());
		if (task != null)
		{
			// Remove item from inventory here
			InventoryData.RemoveItem(ud._PrefabFullName);
			InventoryData.Save();

			EngagementMgr.pEngagementMgr.mbCompletedDeliveryTask = 1;

			EngagementMgr.pEngagementMgr.mConclusionNpcVO = task.mObjectiveNpcVO;
			if (EngagementMgr.pEngagementMgr.mConclusionNpcVO != null)
				EngagementMgr.pEngagementMgr.PlayNpcVO(EngagementMgr.pEngagementMgr.mConclusionNpcVO);
			else
				EngagementMgr.pEngagementMgr.PlayNpcVO(EngagementMgr.pEngagementMgr.mDlgThankYouID);
            
            // Close(false) only disables the backpack, so the engagement is not ended here.
            if (TaskManager.pInstance.IsQuestStepCompleted())
            {
                mUiBackpack.Close(false);
            }
            else
            {
                List<TaskFilterData> newList = TaskManager.pInstance.FilterTaskList(TaskManager.pInstance.pTaskList, null, "tfTaskType", "Delivery");
                List<TaskFilterData> newList2 = null;
                if (newList != null)
                {
                    newList2 = TaskManager.pInstance.FilterTaskList(newList, "tsObjective", "tfObjectiveNPC", EngagementMgr.pEngagementMgr.mNPC_Obj.GetName());
                    // Exactly one delivery objective for this NPC closes the backpack; any other
                    // count keeps it open and requests a fresh page check.
                    if (newList2.Count == 1)
                    {
                        mUiBackpack.Close(false);
                    }
                    else
                    {
                        this.mNeedPageCheck = true;
                    }
                }
            }
		}
		else
		{
			EngagementMgr.pEngagementMgr.PlayNpcVO(EngagementMgr.pEngagementMgr.mDlgRefuseID);
		}
	}

	/// <summary>
	/// SetVisibleRange
	/// </summary>
	public void SetVisibleRange(UiMenu menu, int sIdx, int numItems)
	{
		// For sIdx 8 and numItems 4, eIdx is 11; with 10 items it is clamped to 9, so items 8 and
		// 9 are prepared.
		int eIdx = sIdx + numItems - 1;

		if (eIdx >= menu.GetNumItems())
		{
			eIdx = menu.GetNumItems() - 1;
		}

		if (menu != null)
		{
			for (int i = sIdx; i <= eIdx; ++i)
			{
				UiItem item = menu.FindItemAt(i);				
				// The backpack's items carry InventoryItemData, read from the level's decor manager
				// as UiBuildMode reads its own; any other item must carry CoBundleItemData.
				InventoryItemData inv = item.GetUserData() as InventoryItemData;
				if (inv != null)
				{
					UnityEngine.GameObject decor = UnityEngine.GameObject.Find("PfDecorManager");
					if (inv.pDecorItem == null && decor != null)
						inv.ReadDataFromManager((DecorManager)decor.GetComponent(typeof(DecorManager)));
					continue;
				}
				// Any item without InventoryItemData is cast to CoBundleItemData, and its resource
				// starts loading if not yet loaded.
				CoBundleItemData ud = (CoBundleItemData)item.GetUserData();
				if (ud.IsNotLoaded())
				{
					ud.LoadResource();
				}
			}
		}
	}
}
