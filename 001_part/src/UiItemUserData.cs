/// <summary>
/// Data a screen hangs on a UiItem with SetUserData; the item is set back here so the data can find
/// the item it belongs to.
/// </summary>
public class UiItemUserData
{
    protected UiItem mItem;

    public UiItem GetItem()
    {
        return mItem;
    }

    /// <summary>Called by UiItem.SetUserData.</summary>
    public void SetItem(UiItem item)
    {
        mItem = item;
    }
}
