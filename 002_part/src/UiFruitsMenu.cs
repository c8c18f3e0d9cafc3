using UnityEngine;

public class UiFruitsMenu : UiMenu
{
	public AudioClip[] _ItemSound;
	public AudioClip[] _ItemSoundS;
	// our controller class
	private UiGroceryStore mMainUI;

	public UiFruitsMenu() {
	}
	
	// Puts ourself in the parent's lists.
	// - Hook up our item sounds.
	public override void Initialize(UiInterface parentInt)
	{
		mMainUI = (UiGroceryStore)parentInt;

		base.Initialize(parentInt);


		mMainUI.mFoodMenus[(int)GrFoodType.FRUIT] = this;

		// The fruit menu selects itself, so it is the one shown first.
		mMainUI.SelectMenu(this);

		// hookup our item sounds
		for (int i = 0; i < _ItemSound.Length;++i)
		{
			UiItem item = FindItemAt(i);
			item.SetToolTipSound(_ItemSound[i], "VO_Pool", -20);
		}
	}


	public override void ProcessSelected(UiItem item, int idx)
	{
		base.ProcessSelected(item, idx);
		mMainUI.SetFood(GrFoodType.FRUIT, idx, item, _ItemSound[idx], _ItemSoundS[idx]);
	}
}
