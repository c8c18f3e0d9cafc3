using System;

/// <summary>
/// An interface item's description with the child items it carries (positions relative to it).
/// </summary>
[Serializable]
public class UiItemInfo : UiItemInfoC
{
    public UiItemInfoC[] _ChildItemInfo = new UiItemInfoC[0];

    public UiItemInfo()
    {
        mHasChild = true;
    }
}
