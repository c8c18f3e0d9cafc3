using UnityEngine;

/// <summary>
/// Menu user data wrapping one part variation. It is flagged pending until the variation's assets
/// report READY.
/// </summary>
public class UiAVVariationItem : UiItemUserData, UiIAVItem
{
	public AvPart.Variation mVariation;
	private bool mAssetsPending;
	
	public UiAVVariationItem(AvPart.Variation inVariation)
	{
		mVariation = inVariation;		
		// The pending flag is set only at construction; the state is not re-read here.
		if (inVariation.pState != AvPart.State.READY)
		{
			mAssetsPending = true;
		}
	}
    public bool pAssetsPending { get { return mAssetsPending; } set { mAssetsPending = value; } }
    public string pName
    {
        get { return mVariation._Name; }
    }
    public Texture pIcon
    {
        get { return mVariation.pIcon; }
    }
    public AvPart.State pState
    {
        get { return mVariation.pState; }
    }

    public void Load()
    {
        mVariation.Load();
    }
}
