using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A screen of UiItems. The level describes its items in _ItemInfo; Awake builds them (Initialize)
/// and code adds more with AddItem, AddButton and InsertItemAt. Items are kept in order: a later
/// item lies above an earlier one, a child above its parent, a sub menu's items above the
/// interface's own. Each frame Update finds the item under the pointer and sends
/// ProcessHoverEnter / ProcessHoverExit, ProcessMouseDown and ProcessClicked with its click sound;
/// a click is processed once per frame over all interfaces (mClickProcessedFrame). OnGUI draws the
/// background and the items. Positions are in a GUI space of _ScreenHorRes x _ScreenVerRes (the
/// screen's own size when they are 0), shifted by _Pos.
/// </summary>
public class UiInterface : MonoBehaviour
{
    /// <summary>The frame whose click has been taken; later takers that frame leave it alone.</summary>
    public static int mClickProcessedFrame = -1;

    // seconds the pointer rests on an item before its tool-tip sound plays
    private const float TOOL_TIP_DELAY = 1.0f;

    // the interface that alone takes input while it is set, and the mask drawn behind it
    private static UiInterface mExclusive;
    private static Texture2D mExclusiveMask;

    public UiItemInfo[] _ItemInfo = new UiItemInfo[0];
    public Texture _Background;
    public SnSound _ClickSnSound = new SnSound();
    public Vector2 _Pos;
    public int _Priority;
    public bool _Visible = true;
    public bool _Disabled;
    public bool _NotInteractive;
    public float _ScreenHorRes;
    public float _ScreenVerRes;

    [NonSerialized]
    public List<UiItem> mItems = new List<UiItem>();
    [NonSerialized]
    public UiItem mClickedItem;
    [NonSerialized]
    public UiItem mMouseOverItem;
    /// <summary>The interface is a component of a GameObject that built itself (Awake or, for menus, Start).</summary>
    [NonSerialized]
    public bool mHasGameObject;
    /// <summary>The interface a sub menu belongs to.</summary>
    [NonSerialized]
    public UiInterface mParentInterface;
    /// <summary>The interface's rect in GUI space (a sub menu's visible area).</summary>
    [NonSerialized]
    public Rect mRect;
    /// <summary>Where the background is drawn.</summary>
    [NonSerialized]
    public Rect mBkRect;
    [NonSerialized]
    public UiMenu mSelectedMenu;

    protected List<UiMenu> mMenus = new List<UiMenu>();
    protected Camera mCamera;
    protected Vector2 mGUIScale = new Vector2(1f, 1f);

    // hover last frame, the item the pointer went down on, and the tool-tip timer
    private UiItem mPrevMouseOverItem;
    private float mToolTipTimer;
    private bool mToolTipPlayed;
    private bool mToolTipPaused;

    /// <summary>No other interface handles this frame's click after this call.</summary>
    public static void MarkInputProcessed()
    {
        mClickProcessedFrame = Time.frameCount;
    }

    /// <summary>Only inter takes input until SetExclusive(null, ...); the mask is drawn behind it.</summary>
    public static void SetExclusive(UiInterface inter, Texture2D mask)
    {
        mExclusive = inter;
        mExclusiveMask = mask;
    }

    /// <summary>Builds an item of the kind an item description names, with its children.</summary>
    public static UiItem CreateItem(UiItemInfoC info)
    {
        UiItem item;
        switch (info._Type)
        {
            case UiItemType.BUTTON:
                item = new UiButton();
                break;
            case UiItemType.TOGGLEBUTTON:
                item = new UiToggleButton();
                break;
            case UiItemType.TEXT:
                item = new UiText();
                break;
            case UiItemType.ANIM2D:
                item = new UiAnim2D();
                break;
            case UiItemType.MOVIE:
                // UiMovie builds itself from the description (and plays at start when asked).
                return new UiMovie(info);
            default:
                item = new UiItem();
                break;
        }
        UiItemInfo withChildren = info as UiItemInfo;
        if (withChildren != null)
        {
            item.SetData(withChildren);
        }
        else
        {
            item.SetData(info);
        }
        UiAnim2D anim = item as UiAnim2D;
        if (anim != null && info._PlayAtStartIdx >= 0)
        {
            anim.Play(info._PlayAtStartIdx, -1, 0.1f);
        }
        return item;
    }

    // ---- set-up ----

    public virtual void Awake()
    {
        mHasGameObject = true;
        Initialize();
    }

    public virtual void Start()
    {
        UpdateMatrix();
    }

    /// <summary>Sets the background and builds the items of _ItemInfo.</summary>
    public virtual void Initialize()
    {
        Initialize(_Background, _Priority);
        mBkRect.x = _Pos.x;
        mBkRect.y = _Pos.y;
        if (_ItemInfo == null)
        {
            return;
        }
        foreach (UiItemInfo info in _ItemInfo)
        {
            AddItem(info);
        }
    }

    /// <summary>Background texture (its rect at 0,0 in its own size) and priority.</summary>
    public virtual void Initialize(Texture bkTexture, int priority)
    {
        _Background = bkTexture;
        _Priority = priority;
        mBkRect = bkTexture != null ? new Rect(0f, 0f, bkTexture.width, bkTexture.height) : new Rect(0f, 0f, 0f, 0f);
        UpdateMatrix();
        mRect = new Rect(_Pos.x, _Pos.y, GetGUIWidth(), GetGUIHeight());
    }

    /// <summary>Works out the scale from the GUI space to the screen.</summary>
    public virtual void UpdateMatrix()
    {
        mGUIScale = new Vector2(_ScreenHorRes > 0f ? Screen.width / _ScreenHorRes : 1f,
                                _ScreenVerRes > 0f ? Screen.height / _ScreenVerRes : 1f);
    }

    private float GetGUIWidth()
    {
        return _ScreenHorRes > 0f ? _ScreenHorRes : Screen.width;
    }

    private float GetGUIHeight()
    {
        return _ScreenVerRes > 0f ? _ScreenVerRes : Screen.height;
    }

    public Vector2 GetGUIScale()
    {
        return mGUIScale;
    }

    /// <summary>A point on the screen (origin top left) in this interface's GUI space.</summary>
    public Vector2 ScreenToGUIPoint(Vector2 p)
    {
        return new Vector2(p.x / mGUIScale.x, p.y / mGUIScale.y);
    }

    /// <summary>The pointer in this interface's GUI space.</summary>
    public Vector2 GetGUIMousePosition()
    {
        Vector3 m = Input.mousePosition;
        return ScreenToGUIPoint(new Vector2(m.x, Screen.height - m.y));
    }

    /// <summary>Where top items' positions count from: _Pos (a sub menu places its items itself).</summary>
    public Vector2 GetItemOrigin()
    {
        return mParentInterface != null ? Vector2.zero : _Pos;
    }

    public void SetPosition(float x, float y)
    {
        mBkRect.x += x - _Pos.x;
        mBkRect.y += y - _Pos.y;
        mRect.x += x - _Pos.x;
        mRect.y += y - _Pos.y;
        _Pos = new Vector2(x, y);
    }

    /// <summary>Size of the interface's rect; with the flag the background is stretched to it.</summary>
    public void SetWidthHeight(int width, int height, bool background)
    {
        mRect.width = width;
        mRect.height = height;
        if (background)
        {
            mBkRect.width = width;
            mBkRect.height = height;
        }
    }

    public void SetCamera(Camera cam)
    {
        mCamera = cam;
    }

    public Camera GetCamera()
    {
        return mCamera != null ? mCamera : Camera.main;
    }

    // ---- states ----

    public virtual void SetVisibility(bool visible)
    {
        _Visible = visible;
        if (!visible)
        {
            mMouseOverItem = null;
        }
    }

    public void Show(bool show)
    {
        enabled = show;
        SetVisibility(show);
    }

    public void SetInteractive(bool interactive)
    {
        _NotInteractive = !interactive;
    }

    public void SetDisabled(bool disabled)
    {
        _Disabled = disabled;
    }

    public void Enable()
    {
        _Disabled = false;
    }

    public void Disable()
    {
        _Disabled = true;
    }

    /// <summary>The interface takes pointer input: shown, enabled, interactive, and not shut out by an exclusive one.</summary>
    public bool IsTakingInput()
    {
        if (!_Visible || _Disabled || _NotInteractive)
        {
            return false;
        }
        UiInterface top = mParentInterface != null ? mParentInterface : this;
        return mExclusive == null || mExclusive == top || mExclusive == this;
    }

    public void PauseToolTipTimer(bool pause)
    {
        mToolTipPaused = pause;
    }

    // ---- items ----

    public virtual UiItem AddItem(UiItem item)
    {
        if (item == null)
        {
            return null;
        }
        item.SetInterface(this);
        mItems.Add(item);
        return item;
    }

    /// <summary>An item built from its description.</summary>
    public UiItem AddItem(UiItemInfoC info)
    {
        return AddItem(CreateItem(info));
    }

    public UiItem AddItem(Texture bitmap, int px, int py, int priority)
    {
        return AddItem(new UiItem(bitmap, px, py, priority));
    }

    public UiItem AddItem(Texture bitmap, int px, int py)
    {
        return AddItem(bitmap, px, py, _Priority);
    }

    public UiItem AddItem(Rect rect, int priority)
    {
        return AddItem(new UiItem(rect, priority));
    }

    /// <summary>An item standing for a 3D object.</summary>
    public virtual UiItem3D AddItem(Transform obj, int px, int py, int priority)
    {
        UiItem3D item = new UiItem3D(obj, px, py, priority);
        AddItem(item);
        return item;
    }

    public UiItem3D AddItem3D(Transform obj, int priority)
    {
        return AddItem(obj, 0, 0, priority);
    }

    public UiMovie AddMovie(string movieName, Texture bitmap, float px, float py, int priority)
    {
        UiMovie movie = new UiMovie(movieName, bitmap, px, py, priority);
        AddItem(movie);
        return movie;
    }

    public UiButton AddButton(Texture bitmap, int px, int py, int priority)
    {
        UiButton b = new UiButton(bitmap, px, py, priority);
        AddItem(b);
        return b;
    }

    /// <summary>A plain clickable rect (a click shield when it covers the screen).</summary>
    public UiButton AddButton(Rect rect, int priority)
    {
        UiButton b = new UiButton(rect, priority);
        AddItem(b);
        return b;
    }

    /// <summary>A plain clickable rect placed by the given point of it.</summary>
    public UiButton AddButton(Rect rect, UiItem.ANCHOR_TYPE anchor)
    {
        UiButton b = AddButton(rect, _Priority);
        if (anchor == UiItem.ANCHOR_TYPE.CENTER)
        {
            b.SetCenterReg(true);
        }
        return b;
    }

    /// <summary>Puts the item at idx in the order (taking it out of where it was first).</summary>
    public virtual UiItem InsertItemAt(UiItem item, int idx)
    {
        mItems.Remove(item);
        item.SetInterface(this);
        idx = Mathf.Clamp(idx, 0, mItems.Count);
        mItems.Insert(idx, item);
        return item;
    }

    public virtual bool RemoveItem(UiItem item)
    {
        if (item == mMouseOverItem)
        {
            mMouseOverItem = null;
        }
        if (item == mPrevMouseOverItem)
        {
            mPrevMouseOverItem = null;
        }
        return mItems.Remove(item);
    }

    public virtual void ClearItems()
    {
        mItems.Clear();
        mMouseOverItem = null;
        mPrevMouseOverItem = null;
        mClickedItem = null;
    }

    /// <summary>A top item, or a child of one, by name; null if none has it.</summary>
    public UiItem FindItem(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        foreach (UiItem item in mItems)
        {
            UiItem found = item.FindItemRecursive(name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public UiItem FindItemAt(int idx)
    {
        if (idx < 0 || idx >= mItems.Count)
        {
            return null;
        }
        return mItems[idx];
    }

    public int FindItemIndex(UiItem item)
    {
        return mItems.IndexOf(item);
    }

    public UiItem FindLastItem()
    {
        return mItems.Count > 0 ? mItems[mItems.Count - 1] : null;
    }

    public int GetNumItems()
    {
        return mItems.Count;
    }

    /// <summary>A copy of the named item, not yet in any interface (a template item is used this way).</summary>
    public UiItem DuplicateItem(string name)
    {
        UiItem item = FindItem(name);
        return item != null ? item.Duplicate() : null;
    }

    public UiItem GetMouseOverItem()
    {
        return mMouseOverItem;
    }

    /// <summary>An item reports that the pointer is on it; the last one reported lies on top.</summary>
    public void SetMouseOverItem(UiItem item)
    {
        if (IsTakingInput())
        {
            mMouseOverItem = item;
        }
    }

    /// <summary>An item reports that it was clicked this frame.</summary>
    public void SetClickedItem(UiItem item)
    {
        if (IsTakingInput())
        {
            mClickedItem = item;
        }
    }

    // ---- sub menus ----

    public void AddMenu(UiMenu menu)
    {
        if (!mMenus.Contains(menu))
        {
            mMenus.Add(menu);
        }
    }

    /// <summary>Shows the chosen menu and hides the others of its tab group (a menu without a tab, such as a
    /// cart beside them, stays as it is).</summary>
    public virtual void SelectMenu(UiMenu menu)
    {
        mSelectedMenu = menu;
        foreach (UiMenu m in mMenus)
        {
            if (m == menu || m.mTabBtn != null)
            {
                m.SetVisibility(m == menu);
            }
        }
    }

    // ---- events for subclasses ----

    public virtual void ProcessHoverEnter(UiItem item)
    {
    }

    public virtual void ProcessHoverExit(UiItem item)
    {
    }

    public virtual void ProcessMouseDown(UiItem item)
    {
    }

    /// <summary>The sub menus see every click too (their scroll buttons are the parent's items).</summary>
    public virtual void ProcessClicked(UiItem item)
    {
        foreach (UiMenu m in mMenus.ToArray())
        {
            if (m._Visible)
            {
                m.ProcessClicked(item);
            }
        }
    }

    /// <summary>Counts the time the pointer rests on one item and plays its tool-tip sound once after a while.</summary>
    public virtual void ProcessToolTip()
    {
        if (mToolTipPaused || mToolTipPlayed || mMouseOverItem == null)
        {
            return;
        }
        mToolTipTimer += Time.deltaTime;
        if (mToolTipTimer >= TOOL_TIP_DELAY)
        {
            mToolTipPlayed = true;
            if (mMouseOverItem.GetToolTipSoundClip() != null)
            {
                OnToolTipSoundPlay(mMouseOverItem);
            }
        }
    }

    public virtual void OnToolTipSoundPlay(UiItem item)
    {
        item.PlayToolTipSound();
    }

    public virtual void OnMovieEvent(UiItem item, UiMovieEventType eventType)
    {
    }

    public virtual void OnAnimEnd(UiAnim2D item, int animID)
    {
    }

    public virtual void EndColorBlendTo(UiItem item)
    {
    }

    public virtual void EndMoveTo(UiItem item)
    {
    }

    // ---- per frame ----

    /// <summary>
    /// Updates the items and sub menus (they report the item under the pointer and a click), then
    /// sends hover exit and enter when the item under the pointer changed, mouse down, the tool-tip,
    /// and the click with its sound (a sub menu's tab selecting its menu) unless another interface
    /// took this frame's click.
    /// </summary>
    public virtual void Update()
    {
        UpdateMatrix();
        mMouseOverItem = null;
        mClickedItem = null;
        if (_Visible)
        {
            foreach (UiItem item in mItems.ToArray())
            {
                item.Update();
            }
            foreach (UiMenu menu in mMenus.ToArray())
            {
                menu.MenuUpdate();
            }
        }
        if (!IsTakingInput())
        {
            mMouseOverItem = null;
            mClickedItem = null;
        }

        if (mMouseOverItem != mPrevMouseOverItem)
        {
            UiItem prev = mPrevMouseOverItem;
            mPrevMouseOverItem = mMouseOverItem;
            mToolTipTimer = 0f;
            mToolTipPlayed = false;
            if (prev != null)
            {
                ProcessHoverExit(prev);
            }
            if (mMouseOverItem != null)
            {
                ProcessHoverEnter(mMouseOverItem);
            }
        }
        if (mMouseOverItem != null && Input.GetMouseButtonDown(0))
        {
            ProcessMouseDown(mMouseOverItem);
        }
        ProcessToolTip();

        if (mClickedItem != null && mClickProcessedFrame != Time.frameCount)
        {
            MarkInputProcessed();
            UiItem clicked = mClickedItem;
            UiToggleButton toggle = clicked as UiToggleButton;
            if (toggle != null)
            {
                toggle.Toggle();
            }
            if (clicked.GetClickSoundClip() != null)
            {
                clicked.PlayClickSound();
            }
            else if (_ClickSnSound != null && _ClickSnSound._AudioClip != null)
            {
                SnChannel.Play(_ClickSnSound._AudioClip, _ClickSnSound._Settings, true);
            }
            // a sub menu's tab button selects that menu
            foreach (UiMenu menu in mMenus.ToArray())
            {
                if (menu.mTabBtn != null && menu.mTabBtn == clicked)
                {
                    SelectMenu(menu);
                }
            }
            ProcessClicked(clicked);
        }
    }

    /// <summary>Draws the exclusive mask behind the exclusive interface, the background, the items, then the sub menus.</summary>
    public virtual void OnGUI()
    {
        if (!_Visible)
        {
            return;
        }
        GUI.depth = _Priority;
        if (mExclusive == this && mExclusiveMask != null)
        {
            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), mExclusiveMask);
        }
        if (_Background != null)
        {
            GUI.DrawTexture(mBkRect, _Background);
        }
        foreach (UiItem item in mItems.ToArray())
        {
            item.OnGUI();
        }
        foreach (UiMenu menu in mMenus.ToArray())
        {
            menu.MenuOnGUI();
        }
    }
}
