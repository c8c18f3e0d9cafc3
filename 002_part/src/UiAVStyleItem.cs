using UnityEngine;

/// <summary>
/// Menu user data wrapping one style. It is flagged pending until the style's assets are READY.
/// </summary>
public class UiAVStyleItem : UiItemUserData, UiIAVItem
{
	public AvPart.Style mStyle;
	private bool mAssetsPending;

	public UiAVStyleItem(AvPart.Style inStyle)
	{
		mStyle = inStyle;
        if (inStyle.pState != AvPart.State.READY)
        {
            mAssetsPending = true;
        }
    }
    public bool pAssetsPending { get { return mAssetsPending; } set { mAssetsPending = value; } }
    public string pName
    {
        get { return mStyle._Name; }
    }
    public Texture pIcon
    {
        get { return mStyle.pIcon; }
    }
    public AvPart.State pState
    {
        get { return mStyle.pState; }
    }

    public void Load()
    {
        mStyle.Load();
    }
}
