using UnityEngine;

/// <summary>
/// The cursor: items of this interface that follow the pointer, one shown at a time. Screens pick a
/// cursor by name (SetCursor), return to the default one (SetDefaultCursor), add cursors made from
/// a texture (AddTextureCursor) and copy template items from it (pCursorManager.DuplicateItem).
/// With auto-hide on, the cursor hides once the pointer rests for AUTO_HIDE_TIME seconds. The first
/// call makes the manager when the level has none.
/// </summary>
public class UiCursorManager : UiInterface
{
    private const float AUTO_HIDE_TIME = 3.0f;

    public string _DefaultCursorName = "Arrow";

    private static UiCursorManager mInstance;

    private UiItem mCursor;
    private bool mCursorShown = true;
    private bool mAutoHide;
    private float mStillTime;
    private Vector2 mLastPointer;

    public static UiCursorManager pCursorManager
    {
        get
        {
            if (mInstance == null)
            {
                GameObject go = new GameObject("PfUiCursorManager");
                DontDestroyOnLoad(go);
                go.AddComponent(typeof(UiCursorManager));
            }
            return mInstance;
        }
    }

    public override void Awake()
    {
        mInstance = this;
        base.Awake();
        // cursor items follow the pointer and never take its clicks
        foreach (UiItem item in mItems)
        {
            item.SetInteractive(false);
            item.SetVisibility(false);
        }
        SetDefaultCursor();
    }

    public void OnDestroy()
    {
        if (mInstance == this)
        {
            mInstance = null;
        }
    }

    /// <summary>Adds a cursor made of a texture, its hot spot at (ox, oy) from the pointer, shown now or not.</summary>
    public static UiItem AddTextureCursor(string name, Texture texture, float ox, float oy, bool show)
    {
        UiCursorManager cm = pCursorManager;
        UiItem item = new UiItem(texture, ox, oy, cm._Priority);
        item.SetName(name);
        item.SetInteractive(false);
        item.SetVisibility(false);
        cm.AddItem(item);
        item.AttachToCursor(ox, oy);
        if (show)
        {
            SetCursor(name, true);
        }
        return item;
    }

    public static UiItem FindCursorItem(string name)
    {
        return pCursorManager.FindItem(name);
    }

    /// <summary>The pointer in the cursor's GUI space.</summary>
    public static Vector2 GetCursorPos()
    {
        return pCursorManager.GetGUIMousePosition();
    }

    public static void SetAutoHide(bool autoHide)
    {
        UiCursorManager cm = pCursorManager;
        cm.mAutoHide = autoHide;
        cm.mStillTime = 0f;
    }

    /// <summary>Shows the named cursor (if it exists) in place of the current one.</summary>
    public static void SetCursor(string name, bool show)
    {
        UiCursorManager cm = pCursorManager;
        UiItem item = cm.FindItem(name);
        if (item == null)
        {
            return;
        }
        if (cm.mCursor != null && cm.mCursor != item)
        {
            cm.mCursor.SetVisibility(false);
        }
        cm.mCursor = item;
        cm.mCursorShown = show;
        item.AttachToCursor(0f, 0f);
        item.SetVisibility(show);
    }

    public static void SetDefaultCursor()
    {
        SetCursor(pCursorManager._DefaultCursorName, true);
    }

    public static void SetDefaultCursor(string name)
    {
        SetDefaultCursor(name, true);
    }

    /// <summary>The named cursor becomes the default one and is put up.</summary>
    public static void SetDefaultCursor(string name, bool show)
    {
        pCursorManager._DefaultCursorName = name;
        SetCursor(name, show);
    }

    public override void Update()
    {
        if (mCursor != null && mAutoHide)
        {
            Vector2 p = GetGUIMousePosition();
            mStillTime = p == mLastPointer ? mStillTime + Time.deltaTime : 0f;
            mLastPointer = p;
            mCursor.SetVisibility(mCursorShown && mStillTime < AUTO_HIDE_TIME);
        }
        else if (mCursor != null)
        {
            mCursor.SetVisibility(mCursorShown);
        }
        base.Update();
    }
}
