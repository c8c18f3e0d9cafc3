using UnityEngine;

/// <summary>
/// An item standing for a 3D object: its registration point is the object's position seen by the
/// interface's camera (SetCamera), offset by its own position, and hiding it hides the object's
/// renderers.
/// </summary>
public class UiItem3D : UiItem
{
    protected Transform mObject;

    public UiItem3D(Transform obj, float px, float py, int priority) : base(null, px, py, priority)
    {
        mItemInfo._Type = UiItemType.ITEM3D;
        mObject = obj;
        if (obj != null)
        {
            mName = obj.name;
        }
    }

    public Transform GetObject()
    {
        return mObject;
    }

    public override bool IsMouseOver()
    {
        Camera cam = mInterface != null ? mInterface.GetCamera() : null;
        if (cam == null || mObject == null)
        {
            return base.IsMouseOver();
        }
        Vector3 sp = cam.WorldToScreenPoint(mObject.position);
        Vector2 gui = mInterface.ScreenToGUIPoint(new Vector2(sp.x, Screen.height - sp.y));
        Vector2 size = GetSize();
        Rect r = new Rect(gui.x + mPosition.x - size.x * 0.5f, gui.y + mPosition.y - size.y * 0.5f, size.x, size.y);
        return r.Contains(mInterface.GetGUIMousePosition());
    }

    public override void Set3DItemVisibilityRecursive(bool visible, bool includeSelf)
    {
        if (mObject != null)
        {
            foreach (Component c in mObject.GetComponentsInChildren(typeof(Renderer)))
            {
                ((Renderer)c).enabled = visible;
            }
        }
        base.Set3DItemVisibilityRecursive(visible, includeSelf);
    }
}
