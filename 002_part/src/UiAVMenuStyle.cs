/*
 * Style menu for whichever part menu is active: its styles are the current variation's, and
 * choosing one retextures every geometry instance of that variation. A head style can also carry
 * offsets and preset textures that override the eyes, mouth and skin layers, so the sibling eyes,
 * mouths and skin menus on the same GameObject lose their selection. After the scene objects are
 * updated, the choice is written to AvatarData. Names come from the style record's tfTexture,
 * tfOffset and tfPreset arrays when present, otherwise from the style's own name. InitializeStyles
 * must run before ProcessSelected, because it sets the part menu used there.
 */
using UnityEngine;

public class UiAVMenuStyle : UiAVStyleMenu
{
    private AvPart.Variation mCurrentVariation;
    /// <summary>
    /// Part menu passed to the last InitializeStyles call; ProcessSelected and OnAddStyleItem read
    /// and write its current style name.
    /// </summary>
    private UiAVPartMenu mCurrentPartMenu;
    /// <summary>
    /// Sibling menus found on the same GameObject; each may stay null if that component is absent.
    /// </summary>
    private UiAVMenuEyes mEyesMenu;
    private UiAVMenuMouths mMouthsMenu;
    private UiAVMenuSkin mSkinMenu;

    public UiAVMenuStyle() { }

    /// <summary>
    /// Fetches the sibling menus once, then returns the part menu's current variation as the style
    /// container. A null variation makes the base OnSelect log a warning and build no list.
    /// </summary>
    public override AvPart.StyleContainer InitializeStyles(UiAVPartMenu inPartMenu)
    {
        if (mEyesMenu == null)
        {
            mEyesMenu = (UiAVMenuEyes)gameObject.GetComponent(typeof(UiAVMenuEyes));
        }
        if (mMouthsMenu == null)
        {
            mMouthsMenu = (UiAVMenuMouths)gameObject.GetComponent(typeof(UiAVMenuMouths));
        }
        if (mSkinMenu == null)
        {
            mSkinMenu = (UiAVMenuSkin)gameObject.GetComponent(typeof(UiAVMenuSkin));
        }

        mCurrentPartMenu = inPartMenu;
        mCurrentVariation = inPartMenu.GetCurrentVariation();
        return mCurrentVariation;
    }
    public override void OnAddStyleItem(UiItem inItem, AvPart.Style inStyle)
    {
        base.OnAddStyleItem(inItem, inStyle);
        // Pre-selects the item whose name matches the style the part menu recorded, so the list
        // reopens on the active style.
        if (mCurrentPartMenu.GetCurrentStyle() == inStyle._Name)
        {
            SetSelectedItem(inItem);
        }
    }
    public override void ProcessSelected(UiItem item, int idx)
    {
        base.ProcessSelected(item, idx);
        UiAVStyleItem styleItem = (UiAVStyleItem)item.GetUserData();

        if (styleItem != null)
        {
            AvPart.Style newStyle = styleItem.mStyle;
            // Storing the name lets OnAddStyleItem highlight this style when the list is rebuilt.
            mCurrentPartMenu.SetCurrentStyle(newStyle._Name);

            if (mGeometryInstanceList != null)
            {
                Texture tex = null;
                Texture[] t = newStyle.pTextures;

                // Instance i takes texture i. tex is declared outside the loop, so when there are
                // fewer textures than instances it keeps the last one found: one texture and two
                // instances gives both t[0]. With no textures, tex stays null and clears _MainTex.
                for (int i = 0; i < mGeometryInstanceList.Length; i++)
                {
                    Transform partInstance = mGeometryInstanceList[i];
                    if (partInstance != null)
                    {
                        Renderer rendComp = AvPart.Geometry.FindRenderer(partInstance);
                        // A missing renderer ends the whole method: later instances are left as
                        // they were and nothing is written to AvatarData.
                        if (rendComp == null)
                        {
                            Debug.LogError("ERROR: UNABLE TO FIND MESH RENDERER: " + partInstance.name);
                            return;
                        }
                        if (t != null && i < t.Length)
                        {
                            tex = t[i];
                        }

                        // fixes mobile bug where all textures were sharing the same material instance. 
                        Material[] materials = rendComp.materials;
                        int r;
                        int s = materials.Length;
                        // Every material slot of the renderer gets the same _MainTex.
                        for (r = 0; r < s; r ++)
                        {
                            Material mat = materials[r];
                            mat.SetTexture("_MainTex", tex);
                        }

                        // Only the instance named Head takes offsets and presets.
                        if (partInstance.name == "Head")
                        {
                            Vector3[] o = newStyle.pOffsets;
                            if (o != null)
                            {
                                // Offset 0 moves the _MainTex2 layer and offset 1 moves the
                                // _MainTex3 layer. Only x and y are used, and further entries are
                                // ignored.
                                for (int j = 0; j < o.Length; j++)
                                {
                                    switch (j)
                                    {
                                        case 0:
                                            rendComp.material.SetTextureOffset("_MainTex2", new Vector2(o[j].x, o[j].y));
                                            break;
                                        case 1:
                                            rendComp.material.SetTextureOffset("_MainTex3", new Vector2(o[j].x, o[j].y));
                                            break;
                                    }
                                }
                            }

                            Texture[] p = newStyle.pPresets;
                            if (p != null)
                            {
                                // The blink component on the head, if there is one, takes the open
                                // and closed eye textures.
                                AvAvatarBlink avBlink = (AvAvatarBlink)partInstance.gameObject.GetComponent(typeof(AvAvatarBlink));
                                // The preset index picks the layer: 0 is the open-eye texture, 1
                                // the closed-eye texture for blinking, 2 the mouth layer, 3 does
                                // nothing here, and 4 the global skin. Indexes above 4 are
                                // ignored.
                                for (int j = 0; j < p.Length; j++)
                                {
                                    switch (j)
                                    {
                                        case 0:
                                            rendComp.material.SetTexture("_MainTex2", p[j]);
                                            if (avBlink != null)
                                            {
                                                avBlink._EyesOpen = p[j];
                                            }
                                            if (mEyesMenu != null)
                                            {
                                                // The preset replaces what the eyes menu showed, so
                                                // that menu's selection is cleared; the mouth and
                                                // skin cases do the same for their menus.
                                                mEyesMenu.SetSelectedItem(null);
                                            }
                                            break;
                                        case 1:
                                            if (avBlink != null)
                                            {
                                                avBlink._EyesClosed = p[j];
                                            }
                                            break;
                                        case 2:
                                            rendComp.material.SetTexture("_MainTex3", p[j]);
                                            if (mMouthsMenu != null)
                                            {
                                                mMouthsMenu.SetSelectedItem(null);
                                            }
                                            break;
                                        case 3:
                                            break;
                                        case 4:
                                            // Follows the same skin path as the skin menu: the
                                            // global texture plus the avatar's default skin.
                                            Shader.SetGlobalTexture("_MultiLayerGlobal", p[j]);
                                            if (mSkinMenu != null)
                                            {
                                                mSkinMenu.SetSelectedItem(null);
                                            }
                                            if (AvAvatarCreator.mInstance != null)
                                            {
                                                AvAvatarProperties avProps = (AvAvatarProperties)AvAvatarCreator.mInstance.GetComponent(typeof(AvAvatarProperties));
                                                if (avProps != null)
                                                {
                                                    avProps._DefaultSkin = p[j];
                                                }
                                            }
                                            break;
                                    }
                                }
                            }
                        }

                        // fixes mobile bug where all textures were sharing the same material instance. 
                        Material[] instanceMaterials = rendComp.materials;
                        int matIdx;
                        int matCount = instanceMaterials.Length;
                        // Keeps each of this renderer's materials alive across scene loads.
                        for (matIdx = 0; matIdx < matCount; matIdx++)
                        {
                            Material mat = instanceMaterials[matIdx];
                            DontDestroyOnLoad(mat);
                        }
                    }
                }

                // AvatarData keys use the part menu's part type, e.g. Top or Feet.
                string part = mCurrentPartMenu.GetPartType();

                if (newStyle.pStyleRecord != null)
                {
                    int fieldIdx = newStyle.pStyleRecord.pTable.GetFieldIndex("tfTexture");
                    // Entry j of tfTexture fills texture slot j of the part; a field index of -1
                    // means the record has no such field and the step is skipped.
                    if (fieldIdx != -1)
                    {
                        for (int j = 0; j < newStyle.pStyleRecord.GetArraySize(fieldIdx); j++)
                        {
                            string tfName = newStyle.pStyleRecord.GetArrayElementValue<string>(fieldIdx, j);
                            AvatarData.SetStyleTexture(part, tfName, j);
                        }
                    }

                    fieldIdx = newStyle.pStyleRecord.pTable.GetFieldIndex("tfOffset");
                    if (fieldIdx != -1)
                    {
                        // Entry j of tfOffset fills offset slot j of the part.
                        for (int j = 0; j < newStyle.pStyleRecord.GetArraySize(fieldIdx); j++)
                        {
                            Vector3 tfOfs = newStyle.pStyleRecord.GetArrayElementValue<Vector3>(fieldIdx, j);
                            AvatarData.SetStyleOffset(part, tfOfs, j);
                        }
                    }

                    fieldIdx = newStyle.pStyleRecord.pTable.GetFieldIndex("tfPreset");
                    if (fieldIdx != -1)
                    {
                        for (int j = 0; j < newStyle.pStyleRecord.GetArraySize(fieldIdx); j++)
                        {
                            string tfTexture = newStyle.pStyleRecord.GetArrayElementValue<string>(fieldIdx, j);

                            // Preset entries map to other parts' slots: 0 and 1 go to Eyes slots 0
                            // and 1, 2 and 3 to Mouth slots 0 and 1, and 4 to Skin slot 0.
                            switch (j)
                            {
                                case 0:
                                    AvatarData.SetStyleTexture("Eyes", tfTexture, 0);
                                    break;
                                case 1:
                                    AvatarData.SetStyleTexture("Eyes", tfTexture, 1);
                                    break;
                                case 2:
                                    AvatarData.SetStyleTexture("Mouth", tfTexture, 0);
                                    break;
                                case 3:
                                    AvatarData.SetStyleTexture("Mouth", tfTexture, 1);
                                    break;
                                case 4:
                                    AvatarData.SetStyleTexture("Skin", tfTexture, 0);
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    // Without a record, every texture and offset slot is recorded under the
                    // style's own name; the asserts flag styles lacking either array.
                    t = newStyle.pTextures;
                    UtDebug.Assert(t != null, "DEFAULT STYLE HAS NO TEXTURES!");
                    for (int styleIdx = 0; styleIdx < t.Length; styleIdx++)
                    {
                        AvatarData.SetStyleTexture(part, newStyle._Name, styleIdx);
                    }

                    Vector3[] o = newStyle.pOffsets;
                    UtDebug.Assert(o != null, "DEFAULT STYLE HAS NO OFFSETS!");
                    for (int styleIdx = 0; styleIdx < o.Length; styleIdx++)
                    {
                        AvatarData.SetStyleOffset(part, o[styleIdx], styleIdx);
                    }

                    t = newStyle.pPresets;
                    if (t != null)
                    {
                        // Each preset present records the style name in the same Eyes, Mouth and
                        // Skin slots as the record branch.
                        for (int styleIdx = 0; styleIdx < t.Length; styleIdx++)
                        {
                            switch (styleIdx)
                            {
                                case 0:
                                    AvatarData.SetStyleTexture("Eyes", newStyle._Name, 0);
                                    break;
                                case 1:
                                    AvatarData.SetStyleTexture("Eyes", newStyle._Name, 1);
                                    break;
                                case 2:
                                    AvatarData.SetStyleTexture("Mouth", newStyle._Name, 0);
                                    break;
                                case 3:
                                    AvatarData.SetStyleTexture("Mouth", newStyle._Name, 1);
                                    break;
                                case 4:
                                    AvatarData.SetStyleTexture("Skin", newStyle._Name, 0);
                                    break;
                            }
                        }
                    }
                }
            }
        }
    }
}
