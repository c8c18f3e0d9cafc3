using UnityEngine;

/// <summary>
/// A dialog beside a main interface on the same GameObject: its own items, shown and hidden with
/// Show. At Start it finds that main interface and hands it to Initialize(parentInt).
/// </summary>
public class UiPopup : UiInterface
{
    protected UiInterface mMainInterface;

    public override void Start()
    {
        base.Start();
        foreach (Component c in GetComponents(typeof(UiInterface)))
        {
            if (!(c is UiPopup))
            {
                Initialize((UiInterface)c);
                break;
            }
        }
    }

    /// <summary>The interface the popup belongs to.</summary>
    public virtual void Initialize(UiInterface parentInt)
    {
        mMainInterface = parentInt;
    }

    public new virtual void Show(bool show)
    {
        SetVisibility(show);
    }
}
