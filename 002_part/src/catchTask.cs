/*
 * Tracks a catch task's target and collected counts and shows the remaining number on a toolbar
 * text item, which Awake looks up by name. SetupForTask resets progress and shows the HUD items.
 * Each Collect raises the count and reports it to TaskManager; a completed reward hides the HUD
 * and destroys this object.
 */
using UnityEngine;

public class CatchTask : MonoBehaviour{
	UiItem mBackgroundItem;
	UiText mCountItem; //the number that indicates the count.
	public string _BackgroundItemName;
	public string _CountItemName; //the name of the needed to complete that resides on the hud
	int mCount = 0;
	int mCollected = 0;
	public int pCount
	{
		get
		{
			return mCount;
		}
		
		set
		{
			mCount = value;
			UpdateDisplay();
		}
	}
	
	public int pCollected
	{
		get { return mCollected;}
		set 
		{ 
			mCollected = value; 
			UpdateDisplay();
		}
	}
	
	public void SetupForTask(int inCount)
	{
		// The display refreshes through the pCollected setter on the next line, so the new target
		// shows at once.
		mCount = inCount;
		pCollected = 0;
		if(mBackgroundItem != null)
		{
			mBackgroundItem.SetVisibility(true);
		}
		if(mCountItem != null)
		{
			mCountItem.SetVisibility(true);
		}
	}
	
	public void CleanUp()
	{
		mCollected = 0;
		mCount = 0;
		if(mBackgroundItem != null)
		{
			mBackgroundItem.SetVisibility(false);
		}
		if(mCountItem != null)
		{
			mCountItem.SetVisibility(false);
		}
	}
	
	private void Awake()
	{
		GameObject prefab = AvAvatar.pToolbar;
		
		if(prefab != null) 
		{
			UiToolbar tb = (UiToolbar)prefab.GetComponent(typeof(UiToolbar));
			
			if(tb != null)
			{
				mBackgroundItem = tb.FindItem(_BackgroundItemName);
				mCountItem = (UiText)tb.FindItem(_CountItemName);
			}
		}
	}
	
	private void UpdateDisplay()
	{
		if(mCountItem != null)
		{
			// With a target of 5 and 2 collected, this shows "3".
			mCountItem.SetText((mCount - mCollected).ToString());
		}
	}
	
	public void Collect(GameObject inObject)
	{
		// Capping at the target keeps the shown remainder from going below zero.
		if(mCollected < mCount)
		{
			++pCollected;
		}
		string name = "";
		if(inObject != null && inObject.transform.parent != null)
		{
			// The name stays empty when the object or its parent is missing.
			name = inObject.transform.parent.name;
		}
		if(TaskManager.CheckForTaskCompletion("Catch", mCollected, name)!= null)
		{
			if(TaskManager.GiveTaskReward() == TaskCompletionType.TASK_COMPLETED)
			{
				CleanUp();
				Destroy(this.gameObject);
			}
		}
	}
}
