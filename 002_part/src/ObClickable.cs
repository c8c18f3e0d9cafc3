using UnityEngine;

/// <summary>
/// An object of the world the player clicks with the pointer. The pointer over it (OnMouseEnter)
/// lights its renderers up; a click released over it (OnMouseUp) goes, unless the interface took
/// the click this frame or the object is inactive (_Active, or pGlobalActive when
/// _UseGlobalActive): to _MessageObject as "OnClick" with this object when set, else to the avatar
/// as "OnClick" when _AvatarWalkTo (the avatar walks to within _Range of _Offset and sends
/// "OnActivate" here), else straight to this object as "OnActivate".
/// </summary>
public class ObClickable : MonoBehaviour
{
    // Clicks on every clickable that uses it are off while this is false (cut scenes, menus).
    public static bool pGlobalActive = true;

    public bool       _Active = true;
    public bool       _UseGlobalActive = true;
    public bool       _AvatarWalkTo = true;
    public GameObject _MessageObject;
    public float      _Range = 2.0f;            // HOW NEAR THE AVATAR COMES BEFORE ACTIVATING
    public Vector3    _Offset = Vector3.zero;   // POINT THE AVATAR WALKS TO, IN LOCAL SPACE

    protected bool mMouseOver;

    private const float HIGHLIGHT = 0.4f;     // SHARE OF WHITE MIXED INTO A LIT RENDERER'S COLOR

    private Renderer[] mRenderers;
    private Color[]    mColors;
    private bool       mLit;

    public void OnMouseEnter()
    {
        mMouseOver = true;

        if (IsClickable())
        {
            Highlight(true);
        }
    }

    /// <summary>
    /// The pointer has left: the highlight goes off. Scripts call it too when they take the object
    /// over, so no hover state sticks.
    /// </summary>
    public void OnMouseExit()
    {
        mMouseOver = false;
        Highlight(false);
    }

    public virtual void OnMouseUp()
    {
        if (!mMouseOver)
            return;

        if (UiInterface.mClickProcessedFrame == Time.frameCount)
            return;

        if (!IsClickable())
            return;

        if (_MessageObject != null)
        {
            _MessageObject.SendMessage("OnClick", gameObject, SendMessageOptions.DontRequireReceiver);
        }
        else if (_AvatarWalkTo && AvAvatar.pObject != null)
        {
            AvAvatar.pObject.SendMessage("OnClick", gameObject, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            gameObject.SendMessage("OnActivate", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// The object is activated (the avatar has reached it, or it was clicked with no walk); the
    /// "OnActivate" message reaches this and the object's other scripts.
    /// </summary>
    public virtual void OnActivate()
    {
    }

    /// <summary>
    /// The object's geometry has changed: the renderers to light are found again.
    /// </summary>
    public void GeometryUpdated()
    {
        bool lit = mLit;
        Highlight(false);
        mRenderers = null;
        Highlight(lit);
    }

    private bool IsClickable()
    {
        return _Active && (!_UseGlobalActive || pGlobalActive);
    }

    private void Highlight(bool inOn)
    {
        if (inOn == mLit)
            return;

        if (mRenderers == null)
        {
            Component[] found = GetComponentsInChildren(typeof(Renderer));
            mRenderers = new Renderer[found.Length];
            mColors = new Color[found.Length];

            for (int i = 0; i < found.Length; i++)
            {
                mRenderers[i] = (Renderer)found[i];
            }
        }

        for (int i = 0; i < mRenderers.Length; i++)
        {
            if (mRenderers[i] == null || mRenderers[i].material == null)
                continue;

            if (inOn)
            {
                mColors[i] = mRenderers[i].material.color;
                mRenderers[i].material.color = Color.Lerp(mColors[i], Color.white, HIGHLIGHT);
            }
            else
            {
                mRenderers[i].material.color = mColors[i];
            }
        }

        mLit = inOn;
    }
}
