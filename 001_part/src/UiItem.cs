using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One element of a UiInterface: a texture or plain rect with a name, a position in the
/// interface's GUI space (relative to its parent item when it is a child), visibility, disabled and
/// interactive states, user data, click and tool-tip sounds, a blend colour and moves over time.
/// Each frame Update tells the interface when the pointer is over the item and when it was clicked
/// on it; OnGUI draws it and its children.
/// </summary>
public class UiItem
{
    /// <summary>Which point of the item its position gives.</summary>
    public enum ANCHOR_TYPE
    {
        TOP_LEFT,
        CENTER
    }

    public UiInterface mInterface;
    public UiItemInfoC mItemInfo;
    /// <summary>Set by items whose texture comes at run time (a movie's frames) rather than from their item info.</summary>
    public bool mForceTexture;
    /// <summary>The item keeps updating while hidden or disabled.</summary>
    public bool mForceUpdate;

    protected UiItem mParentItem;
    protected List<UiItem> mChildItems = new List<UiItem>();
    protected string mName = "";
    protected Texture mTexture;
    protected string mText = "";
    protected GUISkin mSkin;
    protected Vector2 mPosition;
    protected Vector2 mSize;
    protected bool mSizeSet;
    protected Vector2 mScale = new Vector2(1f, 1f);
    protected bool mCenterReg;
    protected bool mVisible = true;
    protected bool mDisabled;
    protected bool mInteractive = true;
    protected bool mHotSpotVisible;
    protected int mPriority;
    protected UiItemState mState = UiItemState.STATE_NORMAL;
    protected UiItemUserData mUserData;
    protected AudioClip mClickSound;
    protected SnSettings mClickSettings;
    protected AudioClip mToolTipSound;
    protected string mToolTipPool = "VO_Pool";
    protected int mToolTipPriority;
    protected string mToolTipText = "";

    // the pointer went down on the item and has not come up yet
    protected bool mPressed;

    protected Color mBlendColor = Color.white;
    protected Color mBlendFrom;
    protected Color mBlendTo;
    protected float mBlendTime;
    protected float mBlendDuration;
    protected bool mBlending;

    protected Vector2 mMoveFrom;
    protected Vector2 mMoveTo;
    protected float mMoveTime;
    protected float mMoveDuration;
    protected bool mMoving;

    protected bool mAttachedToCursor;
    protected Vector2 mCursorOffset;

    protected bool mFlashing;
    protected float mFlashInterval;
    protected int mFlashCount;
    protected bool mFlashVisible;
    protected bool mFlashInteractive;
    protected float mFlashTime;

    public UiItem()
    {
    }

    public UiItem(Texture bitmap, float px, float py, int priority)
    {
        Initialize(bitmap, px, py, priority);
    }

    public UiItem(UiInterface inInterface, Texture bitmap, float px, float py, int priority)
    {
        mInterface = inInterface;
        Initialize(bitmap, px, py, priority);
    }

    /// <summary>A plain hot rect: no texture, the rect's size at its top left.</summary>
    public UiItem(Rect rect, int priority)
    {
        Initialize(null, rect.x, rect.y, priority);
        SetScaleInPixels(rect.width, rect.height);
    }

    public void Initialize(Texture bitmap, float px, float py, int priority)
    {
        if (mItemInfo == null)
        {
            mItemInfo = new UiItemInfoC();
        }
        mTexture = bitmap;
        mPosition = new Vector2(px, py);
        mPriority = priority;
        if (bitmap != null)
        {
            mName = bitmap.name;
        }
    }

    /// <summary>Takes name, texture, position, size, states, text and sounds from an item description.</summary>
    public void SetData(UiItemInfoC info)
    {
        mItemInfo = info;
        if (!string.IsNullOrEmpty(info._Name))
        {
            mName = info._Name;
        }
        if (info._Bitmap != null)
        {
            mTexture = info._Bitmap;
        }
        mPosition = info._Pos;
        mPriority = info._Priority;
        mCenterReg = info._CenterReg;
        if (info._Rect.width > 0f)
        {
            SetScaleInPixels(info._Rect.width, info._Rect.height);
        }
        mVisible = info._Visible;
        mDisabled = info._Disabled;
        mInteractive = !info._NotInteractive;
        if (info._Text != null)
        {
            mText = info._Text;
        }
        if (info._Skin != null)
        {
            mSkin = info._Skin;
        }
        if (info._ToolTipText != null)
        {
            mToolTipText = info._ToolTipText;
        }
        if (info._ToolTipSound != null)
        {
            mToolTipSound = info._ToolTipSound;
        }
        if (info._ClickSound != null)
        {
            mClickSound = info._ClickSound;
        }
    }

    /// <summary>As SetData(UiItemInfoC), then builds the described children.</summary>
    public void SetData(UiItemInfo info)
    {
        SetData((UiItemInfoC)info);
        if (info._ChildItemInfo == null)
        {
            return;
        }
        foreach (UiItemInfoC ci in info._ChildItemInfo)
        {
            AddChildItem(UiInterface.CreateItem(ci));
        }
    }

    /// <summary>The item's kind (hides object.GetType()).</summary>
    public new UiItemType GetType()
    {
        return mItemInfo != null ? mItemInfo._Type : UiItemType.ITEM;
    }

    public string GetName()
    {
        return mName;
    }

    public void SetName(string name)
    {
        mName = name;
    }

    public Texture GetTexture()
    {
        return mTexture;
    }

    public void SetTexture(Texture texture)
    {
        mTexture = texture;
    }

    public void SetText(string text)
    {
        mText = text == null ? "" : text;
    }

    public void SetPriority(int priority)
    {
        mPriority = priority;
    }

    // ---- position and size ----

    public Vector2 GetPosition()
    {
        return mPosition;
    }

    /// <summary>Position relative to the parent item (or to the interface for a top item).</summary>
    public void SetPosition(float x, float y)
    {
        mPosition = new Vector2(x, y);
    }

    /// <summary>As SetPosition; centre says whether the point is the item's centre or its top left.</summary>
    public void SetPosition(float x, float y, bool centre)
    {
        mCenterReg = centre;
        SetPosition(x, y);
    }

    /// <summary>Places the item so that its registration point lies on the GUI point (x, y).</summary>
    public void SetToScreenPosition(float x, float y)
    {
        Vector2 origin = GetOrigin();
        mPosition = new Vector2(x - origin.x, y - origin.y);
    }

    /// <summary>From now on the item follows the pointer, its position offset by (ox, oy).</summary>
    public void AttachToCursor(float ox, float oy)
    {
        mAttachedToCursor = true;
        mCursorOffset = new Vector2(ox, oy);
        FollowCursor();
    }

    public void SetCenterReg(bool centre)
    {
        mCenterReg = centre;
    }

    public void SetScale(float sx, float sy)
    {
        mScale = new Vector2(sx, sy);
        mSizeSet = false;
    }

    public void SetScaleInPixels(float w, float h)
    {
        mSize = new Vector2(w, h);
        mSizeSet = true;
    }

    /// <summary>Width and height in GUI units: the size set in pixels, else the texture's scaled.</summary>
    public Vector2 GetSize()
    {
        if (mSizeSet)
        {
            return mSize;
        }
        if (mTexture != null)
        {
            return new Vector2(mTexture.width * mScale.x, mTexture.height * mScale.y);
        }
        return Vector2.zero;
    }

    // where the item's position is counted from: the parent's registration point, or the interface's
    protected Vector2 GetOrigin()
    {
        if (mParentItem != null)
        {
            return mParentItem.GetScreenPosition();
        }
        if (mInterface != null)
        {
            return mInterface.GetItemOrigin();
        }
        return Vector2.zero;
    }

    /// <summary>The registration point in the interface's GUI space.</summary>
    public Vector2 GetScreenPosition()
    {
        return GetOrigin() + mPosition;
    }

    /// <summary>The rect the item covers, in the interface's GUI space.</summary>
    public Rect GetRenderRect()
    {
        Vector2 p = GetScreenPosition();
        Vector2 s = GetSize();
        if (mCenterReg)
        {
            return new Rect(p.x - s.x * 0.5f, p.y - s.y * 0.5f, s.x, s.y);
        }
        return new Rect(p.x, p.y, s.x, s.y);
    }

    /// <summary>The rect the item covers on the screen (GUI space scaled to the screen).</summary>
    public Rect GetRenderRectOnScreen()
    {
        Rect r = GetRenderRect();
        if (mInterface == null)
        {
            return r;
        }
        Vector2 s = mInterface.GetGUIScale();
        return new Rect(r.x * s.x, r.y * s.y, r.width * s.x, r.height * s.y);
    }

    // ---- states ----

    public bool IsVisible()
    {
        return mVisible;
    }

    public void SetVisibility(bool visible)
    {
        mVisible = visible;
        if (!visible)
        {
            mPressed = false;
        }
    }

    public bool IsDisabled()
    {
        return mDisabled;
    }

    public void SetDisabled(bool disabled)
    {
        mDisabled = disabled;
        if (disabled)
        {
            mPressed = false;
        }
    }

    public void Enable()
    {
        SetDisabled(false);
    }

    public void Disable()
    {
        SetDisabled(true);
    }

    public bool IsInteractive()
    {
        return mInteractive;
    }

    public void SetInteractive(bool interactive)
    {
        mInteractive = interactive;
        if (!interactive)
        {
            mPressed = false;
        }
    }

    public void SetState(UiItemState state, bool on)
    {
        if (on)
        {
            mState = state;
        }
        else if (mState == state)
        {
            mState = UiItemState.STATE_NORMAL;
        }
    }

    /// <summary>Draws the item's hot rect outline even when it has no texture.</summary>
    public void SetHotSpotVisible(bool visible)
    {
        mHotSpotVisible = visible;
    }

    // ---- user data and sounds ----

    public object GetUserData()
    {
        return mUserData;
    }

    public void SetUserData(UiItemUserData data)
    {
        mUserData = data;
        if (data != null)
        {
            data.SetItem(this);
        }
    }

    public AudioClip GetClickSoundClip()
    {
        return mClickSound;
    }

    public void SetClickSound(AudioClip clip, SnSettings settings)
    {
        mClickSound = clip;
        mClickSettings = settings;
    }

    /// <summary>Plays the click sound, if the item has one; the interface calls it on a click.</summary>
    public void PlayClickSound()
    {
        if (mClickSound != null)
        {
            SnChannel.Play(mClickSound, mClickSettings, true);
        }
    }

    public AudioClip GetToolTipSoundClip()
    {
        return mToolTipSound;
    }

    public void SetToolTipSound(AudioClip clip)
    {
        mToolTipSound = clip;
    }

    public void SetToolTipSound(AudioClip clip, string pool)
    {
        mToolTipSound = clip;
        mToolTipPool = pool;
    }

    public void SetToolTipSound(AudioClip clip, string pool, int priority)
    {
        mToolTipSound = clip;
        mToolTipPool = pool;
        mToolTipPriority = priority;
    }

    /// <summary>Plays the tool-tip sound in its pool; the interface calls it when the pointer rests on the item.</summary>
    public void PlayToolTipSound()
    {
        if (mToolTipSound != null)
        {
            SnChannel.Play(mToolTipSound, mToolTipPool, mToolTipPriority, true, null);
        }
    }

    public string GetToolTipText()
    {
        return mToolTipText;
    }

    // ---- colour, moves and flashing ----

    public Color GetBlendColor()
    {
        return mBlendColor;
    }

    public void SetBlendColor(Color color)
    {
        mBlendColor = color;
        mBlending = false;
    }

    /// <summary>Blends from one colour to another over time seconds; the interface gets EndColorBlendTo at the end.</summary>
    public void ColorBlendTo(Color from, Color to, float time)
    {
        mBlendFrom = from;
        mBlendTo = to;
        mBlendColor = from;
        mBlendTime = 0f;
        mBlendDuration = time;
        mBlending = true;
    }

    public void MoveTo(Vector3 to, float time)
    {
        MoveTo(new Vector3(mPosition.x, mPosition.y, 0f), to, time);
    }

    /// <summary>Moves the item's position from one point to another over time seconds; the interface gets EndMoveTo at the end.</summary>
    public void MoveTo(Vector3 from, Vector3 to, float time)
    {
        mMoveFrom = new Vector2(from.x, from.y);
        mMoveTo = new Vector2(to.x, to.y);
        mPosition = mMoveFrom;
        mMoveTime = 0f;
        mMoveDuration = time;
        mMoving = true;
    }

    /// <summary>Ends a move where the item stands, without EndMoveTo.</summary>
    public void StopMoveTo()
    {
        mMoving = false;
    }

    /// <summary>
    /// Hides and shows the item (or shows and hides a hidden one) every interval seconds, count
    /// times, or until StopFlashing when count is below 1. While it flashes it takes the pointer
    /// and clicks, shown or hidden, only when interactive.
    /// </summary>
    public void StartFlashing(float interval, int count, bool interactive)
    {
        if (!mFlashing)
        {
            mFlashVisible = mVisible;
        }
        mFlashing = true;
        mFlashInterval = interval;
        mFlashCount = count * 2;
        mFlashInteractive = interactive;
        mFlashTime = 0f;
    }

    /// <summary>Ends the flashing, leaving the item shown or hidden as it was before it flashed.</summary>
    public void StopFlashing()
    {
        if (mFlashing)
        {
            mFlashing = false;
            mVisible = mFlashVisible;
        }
    }

    public bool IsFlashing()
    {
        return mFlashing;
    }

    // ---- children ----

    public void AddChildItem(UiItem item)
    {
        if (item == null)
        {
            return;
        }
        if (item.mParentItem != null)
        {
            item.mParentItem.RemoveChildItem(item);
        }
        item.mParentItem = this;
        item.SetInterface(mInterface);
        mChildItems.Add(item);
    }

    public void RemoveChildItem(UiItem item)
    {
        if (mChildItems.Remove(item))
        {
            item.mParentItem = null;
        }
    }

    public void ClearChildItems()
    {
        foreach (UiItem c in mChildItems)
        {
            c.mParentItem = null;
        }
        mChildItems.Clear();
    }

    public int GetNumChildren()
    {
        return mChildItems.Count;
    }

    public UiItem FindChildItemAt(int idx)
    {
        if (idx < 0 || idx >= mChildItems.Count)
        {
            return null;
        }
        return mChildItems[idx];
    }

    public int FindChildItemIndex(UiItem item)
    {
        return mChildItems.IndexOf(item);
    }

    /// <summary>This item or one of its descendants by name.</summary>
    public UiItem FindItemRecursive(string name)
    {
        if (mName == name)
        {
            return this;
        }
        foreach (UiItem c in mChildItems)
        {
            UiItem found = c.FindItemRecursive(name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>Sets the interface of the item and its children.</summary>
    public virtual void SetInterface(UiInterface inInterface)
    {
        mInterface = inInterface;
        foreach (UiItem c in mChildItems)
        {
            c.SetInterface(inInterface);
        }
    }

    /// <summary>Shows or hides the 3D objects of this item and its children (plain items have none).</summary>
    public virtual void Set3DItemVisibilityRecursive(bool visible, bool includeSelf)
    {
        foreach (UiItem c in mChildItems)
        {
            c.Set3DItemVisibilityRecursive(visible, true);
        }
    }

    /// <summary>A copy of the item and its children, not in any interface.</summary>
    public virtual UiItem Duplicate()
    {
        UiItem copy = (UiItem)MemberwiseClone();
        copy.mParentItem = null;
        copy.mChildItems = new List<UiItem>();
        copy.mPressed = false;
        foreach (UiItem c in mChildItems)
        {
            copy.AddChildItem(c.Duplicate());
        }
        return copy;
    }

    // ---- per frame ----

    /// <summary>The pointer (in the interface's GUI space) lies on the item.</summary>
    public virtual bool IsMouseOver()
    {
        if (mInterface == null)
        {
            return false;
        }
        return GetRenderRect().Contains(mInterface.GetGUIMousePosition());
    }

    /// <summary>
    /// Runs the item's timers (move, colour blend, flashing, cursor follow), then its input: the
    /// interface is told the item is under the pointer, and that it was clicked when mouse button 0
    /// went down and came up on it. Hidden, disabled or non-interactive items take no input, nor
    /// do flashing ones unless their flashing is interactive. Then the children update, after the
    /// parent, so they lie above it.
    /// </summary>
    public virtual void Update()
    {
        UpdateTimers();
        if (mInterface != null && (mFlashing ? mFlashInteractive : mVisible) && !mDisabled && mInteractive)
        {
            if (IsMouseOver())
            {
                mInterface.SetMouseOverItem(this);
                if (Input.GetMouseButtonDown(0))
                {
                    mPressed = true;
                }
                if (Input.GetMouseButtonUp(0) && mPressed)
                {
                    mInterface.SetClickedItem(this);
                }
            }
            if (!Input.GetMouseButton(0))
            {
                mPressed = false;
            }
        }
        if (!mVisible && !mForceUpdate)
        {
            return;
        }
        foreach (UiItem c in mChildItems.ToArray())
        {
            c.Update();
        }
    }

    protected void UpdateTimers()
    {
        float dt = Time.deltaTime;
        if (mAttachedToCursor)
        {
            FollowCursor();
        }
        if (mMoving)
        {
            mMoveTime += dt;
            float t = mMoveDuration > 0f ? Mathf.Clamp01(mMoveTime / mMoveDuration) : 1f;
            mPosition = Vector2.Lerp(mMoveFrom, mMoveTo, t);
            if (t >= 1f)
            {
                mMoving = false;
                if (mInterface != null)
                {
                    mInterface.EndMoveTo(this);
                }
            }
        }
        if (mBlending)
        {
            mBlendTime += dt;
            float t = mBlendDuration > 0f ? Mathf.Clamp01(mBlendTime / mBlendDuration) : 1f;
            mBlendColor = Color.Lerp(mBlendFrom, mBlendTo, t);
            if (t >= 1f)
            {
                mBlending = false;
                if (mInterface != null)
                {
                    mInterface.EndColorBlendTo(this);
                }
            }
        }
        if (mFlashing)
        {
            mFlashTime += dt;
            while (mFlashing && mFlashTime >= mFlashInterval)
            {
                mFlashTime -= mFlashInterval > 0f ? mFlashInterval : mFlashTime;
                mVisible = !mVisible;
                if (mFlashCount > 0 && --mFlashCount == 0)
                {
                    StopFlashing();
                }
            }
        }
    }

    private void FollowCursor()
    {
        if (mInterface == null)
        {
            return;
        }
        Vector2 m = mInterface.GetGUIMousePosition();
        SetToScreenPosition(m.x + mCursorOffset.x, m.y + mCursorOffset.y);
    }

    /// <summary>Draws the item (texture, then text in its skin) tinted by its blend colour, then its children.</summary>
    public virtual void OnGUI()
    {
        if (!mVisible)
        {
            return;
        }
        Rect r = GetRenderRect();
        Color old = GUI.color;
        GUI.color = mBlendColor;
        if (mTexture != null)
        {
            GUI.DrawTexture(r, mTexture);
        }
        if (!string.IsNullOrEmpty(mText))
        {
            GUI.Label(r, mText, mSkin != null ? mSkin.GetStyle("Label") : GUI.skin.GetStyle("Label"));
        }
        GUI.color = old;
        foreach (UiItem c in mChildItems.ToArray())
        {
            c.OnGUI();
        }
    }
}
