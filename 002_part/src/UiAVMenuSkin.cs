/*
 * Lists the shared skin styles. Picking one sets the style's first texture as the global shader
 * texture _MultiLayerGlobal, stores it as the avatar's default skin, and records it in AvatarData
 * under Skin slot 0.
 */
using UnityEngine;

public class UiAVMenuSkin : UiAVStyleMenu
{
    private bool mInitialized;

    public UiAVMenuSkin() { }

    public override AvPart.StyleContainer InitializeStyles(UiAVPartMenu inPartMenu)
    {
        // Uses the same once-only handout as the mouth menu: later calls return null, so the list
        // is built a single time.
        if (!mInitialized)
        {
            AvPart.SharedStyle shared = AvPartAssets.GetSharedStyle("Skin");
            if (shared != null)
            {
                mInitialized = true;
                return shared;
            }
        }
        return null;
    }

    public override bool InitializeGeometryInstanceList(UiAVPartMenu inPartMenu)
    {
        return true;
    }
    public override void ProcessSelected(UiItem item, int idx)
    {
        base.ProcessSelected(item, idx);
        UiAVStyleItem styleItem = (UiAVStyleItem)item.GetUserData();
        AvPart.Style newStyle = styleItem.mStyle;
        Texture newSkin = null;

        // A style without textures leaves the global texture unchanged, but _DefaultSkin below is
        // still set to null.
        if (newStyle.pTextures.Length > 0)
        {
            newSkin = newStyle.pTextures[0];
        }

        if (newSkin != null)
        {
            Shader.SetGlobalTexture("_MultiLayerGlobal", newSkin);
        }

        if (AvAvatarCreator.mInstance != null)
        {
            AvAvatarProperties avProps = (AvAvatarProperties)AvAvatarCreator.mInstance.GetComponent(typeof(AvAvatarProperties));
            if (avProps != null)
            {
                avProps._DefaultSkin = newSkin;
            }

            string tfTexture = "";
            // Without a style record, the style's own name is recorded as the texture name.
            if (newStyle.pStyleRecord != null)
            {
                int fieldIdx = newStyle.pStyleRecord.pTable.GetFieldIndex("tfTexture");
                if (0 < newStyle.pStyleRecord.GetArraySize(fieldIdx))
                {
                    tfTexture = newStyle.pStyleRecord.GetArrayElementValue<string>(fieldIdx, 0);
                    AvatarData.SetStyleTexture("Skin", tfTexture, 0);
                }
            }
            else
            {
                AvatarData.SetStyleTexture("Skin", newStyle._Name, 0);
            }
        }
    }
}
