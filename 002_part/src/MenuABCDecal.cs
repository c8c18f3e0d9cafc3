/*
 * Decal menu of the ABC book. Initialize registers the menu with its parent UiABCBook, selects it,
 * and has the book fill it with the current letter's decals. The parent must be a UiABCBook, or
 * the cast throws.
 */
using UnityEngine;

public class MenuABCDecal : UiMenu
{

    private UiABCBook mMainUI;

    public override void Initialize(UiInterface parentInt)
    {
        mMainUI = (UiABCBook)parentInt;
        mMainUI.mABCMenu = this;
        base.Initialize(parentInt);

        parentInt.SelectMenu(this);
        mMainUI.PopulateMenu();
    }
    

    public override void ProcessSelected(UiItem item, int idx)
    {
        base.ProcessSelected(item, idx);
    }
}
