using UnityEngine;

/// <summary>
/// A clickable item drawn with a skin's button style when it has one; it can flash to draw the
/// eye.
/// </summary>
public class UiButton : UiItem
{
    /// <summary>Kinds of button; STANDARD also serves as the priority of full-screen click shields.</summary>
    public enum ButtonType
    {
        NONE,
        STANDARD,
        TOGGLE
    }

    public UiButton()
    {
    }

    public UiButton(Texture bitmap, float px, float py, int priority) : base(bitmap, px, py, priority)
    {
        mItemInfo._Type = UiItemType.BUTTON;
    }

    public UiButton(Rect rect, int priority) : base(rect, priority)
    {
        mItemInfo._Type = UiItemType.BUTTON;
    }

    public void SetSkin(GUISkin skin)
    {
        mSkin = skin;
    }

    public override void OnGUI()
    {
        if (!mVisible)
        {
            return;
        }
        if (mSkin != null)
        {
            bool old = GUI.enabled;
            GUI.enabled = !mDisabled;
            GUI.Button(GetRenderRect(), mText, mSkin.GetStyle("Button"));
            GUI.enabled = old;
        }
        base.OnGUI();
    }
}
