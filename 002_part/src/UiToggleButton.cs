using UnityEngine;

/// <summary>
/// A button that stays up or down; each click flips it. Down it shows the second frame of its
/// item info (_Frames[1]) when there is one, up the first.
/// </summary>
public class UiToggleButton : UiButton
{
    protected bool mUp = true;

    public UiToggleButton()
    {
    }

    public UiToggleButton(Texture bitmap, float px, float py, int priority) : base(bitmap, px, py, priority)
    {
        mItemInfo._Type = UiItemType.TOGGLEBUTTON;
    }

    public bool IsUp()
    {
        return mUp;
    }

    public void SetStateUp(bool up)
    {
        mUp = up;
        if (mItemInfo != null && mItemInfo._Frames != null && mItemInfo._Frames.Length > 1)
        {
            SetTexture(mItemInfo._Frames[up ? 0 : 1]);
        }
    }

    /// <summary>Flips the state; the interface calls it when the button is clicked.</summary>
    public void Toggle()
    {
        SetStateUp(!mUp);
    }
}
