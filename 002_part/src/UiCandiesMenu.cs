using UnityEngine;

public class UiCandiesMenu : UiMenu
{
	public AudioClip[] _ItemSound;
	public AudioClip[] _ItemSoundS;

	// our controller class
	private UiGroceryStore mMainUI;


	public UiCandiesMenu() {
	}
	
	// Puts ourself in the parent's lists.
	// - Hook up our item sounds.
	public override void Initialize(UiInterface parentInt)
	{
		mMainUI = (UiGroceryStore)parentInt;

		base.Initialize(parentInt);

		// Registers this menu in the store's slot for its food type.
		mMainUI.mFoodMenus[(int)GrFoodType.CANDY] = this;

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
		// idx indexes both sound arrays, so each needs an entry for every selectable item.
		mMainUI.SetFood(GrFoodType.CANDY, idx, item, _ItemSound[idx], _ItemSoundS[idx]);
	}	

}
