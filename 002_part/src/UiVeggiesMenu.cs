/*
 * Veggie menu: Initialize registers it in the store's VEGGIE menu slot and gives each item its
 * spoken name. Selecting an item passes VEGGIE, the index and both name clips to SetFood.
 */
using UnityEngine;

public class UiVeggiesMenu : UiMenu
{
  public AudioClip[] _ItemSound;
  public AudioClip[] _ItemSoundS;
  UiGroceryStore mMainUI = null;

  override public void Initialize(UiInterface parentInt)
  {
    mMainUI = (UiGroceryStore)parentInt;
    base.Initialize(parentInt);
    mMainUI.mFoodMenus[(int)GrFoodType.VEGGIE] = this;
    for (int i = 0; i < _ItemSound.Length; i++)
    {
      UiItem item = FindItemAt(i);
      item.SetToolTipSound(_ItemSound[i], "VO_Pool", -20);
    }
  }

  override public void ProcessSelected(UiItem item, int idx)
  {
    base.ProcessSelected(item, idx);
    mMainUI.SetFood(GrFoodType.VEGGIE, idx, item, _ItemSound[idx], _ItemSoundS[idx]);
  }
}
