using System;
using UnityEngine;

/// <summary>
/// One item of an interface as its level describes it in _ItemInfo: a child item's description
/// (UiItemInfo adds the children). Positions are in the interface's GUI space; with _Rect set
/// (width above zero) the item takes that size instead of its bitmap's.
/// </summary>
[Serializable]
public class UiItemInfoC
{
    public string _Name = "";
    public UiItemType _Type = UiItemType.ITEM;
    public Texture _Bitmap;
    public Vector2 _Pos;
    public Rect _Rect;
    public int _Priority;
    public bool _CenterReg;
    public bool _Visible = true;
    public bool _Disabled;
    public bool _NotInteractive;
    public string _Text = "";
    public GUISkin _Skin;
    public string _ToolTipText = "";
    public AudioClip _ToolTipSound;
    public AudioClip _ClickSound;
    /// <summary>Frames of an ANIM2D item; each animation is _FramesPerAnim frames long.</summary>
    public Texture[] _Frames = new Texture[0];
    public int _FramesPerAnim;
    /// <summary>Animation an ANIM2D item plays from the start (a movie item plays at start when this is 0 or more).</summary>
    public int _PlayAtStartIdx = -1;
    public string _MovieName = "";

    /// <summary>True on a UiItemInfo, whose _ChildItemInfo the item builds as its children.</summary>
    [NonSerialized]
    public bool mHasChild;
}
