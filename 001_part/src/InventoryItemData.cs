/*
 * Looks up an inventory entry's decor record by prefab name and fills the attached UI item with
 * its icon, name, interactivity, tooltip sound and quantity label. Set the fields, including
 * _TextItem, before calling ReadDataFromManager. A failed record or UI lookup is logged and leaves
 * the UI item as it was.
 */
using UnityEngine;

public class InventoryItemData : UiItemUserData
{
	public string _PrefabFullName = "";
	public int _Quantity;
	public UiText _TextItem;

	private DecorManager.DecorItem mDecorItem;
	private bool mInteractive;

	public InventoryItemData(string prefabName, int quantity, bool interactive)
	{
		mInteractive = interactive;
		_Quantity = quantity;
		_PrefabFullName = prefabName;
	}

	public DecorManager.DecorItem pDecorItem {
		get { return mDecorItem; }
	}

	public void ReadDataFromManager(DecorManager inManager)
	{
		// Overwritten even when the lookup fails, so pDecorItem always reflects the latest call.
		mDecorItem = inManager.GetItem(_PrefabFullName);

		if (mDecorItem != null) {
			UiItem item = GetItem();

			if (item != null) {
				item.SetTexture(mDecorItem._Icon);
				item.SetName(mDecorItem._Name);
				item.SetInteractive(mInteractive);

				if (mDecorItem._Sound != null) {
					item.SetToolTipSound(mDecorItem._Sound, "VO_Pool", 0);
				}

				if (_TextItem != null) {
					// The label is attached only if it was assigned before this call.
					item.AddChildItem(_TextItem);
				}

				SetQuantity();
			} else {
				Debug.LogError("ERROR: Menu item not yet defined for: " + _PrefabFullName);
			}
		} else {
			Debug.LogError("ERROR: Decor item not found: " + _PrefabFullName);
		}
	}

	public void SetQuantity()
	{
		if (_TextItem != null) {
			// Quantities of 0 or 1 show an empty label, while 3 shows "3".
			if (_Quantity > 1) {
				_TextItem.SetText(_Quantity.ToString());
			} else {
				_TextItem.SetText("");
			}
		}
	}
}
