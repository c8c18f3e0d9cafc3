using UnityEngine;

/// <summary>
/// A line of text drawn in a skin's label style inside its rect; it can flash like a button.
/// </summary>
public class UiText : UiItem
{
    public UiText()
    {
    }

    /// <summary>Text at (px, py), taking the size of rect.</summary>
    public UiText(GUISkin skin, string text, float px, float py, Rect rect, int priority) : base(null, px, py, priority)
    {
        mItemInfo._Type = UiItemType.TEXT;
        mSkin = skin;
        SetText(text);
        SetScaleInPixels(rect.width, rect.height);
    }

    public GUISkin GetSkin()
    {
        return mSkin;
    }

    public string GetText()
    {
        return mText;
    }
}
