/*
 * Eyes style menu. It finds the Head transform under the avatar in the creator scene. On selection
 * it puts the style's first texture into the head material's _MainTex2 slot, gives the open and
 * closed textures to the blink component, and records texture names in AvatarData. Styles come
 * from the shared "Eyes" style.
 */
using UnityEngine;

public class UiAVMenuEyes : UiAVStyleMenu
{
	private bool mInitialized = false;

	public Transform GetPartInstance()
	{
        AvPart part = AvPartAssets.GetPartData("Head");

        if (part != null)
        {
            if (AvAvatarCreator.mInstance != null)
            {
                string parentBone = part.GetParentBone(0);

                // Builds the path from the part's first parent bone, for example "Root/Spine"
                // becomes "Root/Spine/Head". An empty bone gives "Head" directly under the avatar.
                string headPath = (parentBone != "") ? parentBone + "/Head" : "Head";

                return AvAvatarCreator.mInstance.transform.Find(headPath);
            }
            else
                Debug.LogError("NO AVATAR INSTANCE");
        }

		return null;
	}

	public override AvPart.StyleContainer InitializeStyles(UiAVPartMenu inPartMenu)
	{
        // Only the first successful call returns styles; later calls return null. When the shared
        // style is missing, later calls try again.
        if(mInitialized == false)
        {
            AvPart.SharedStyle data = AvPartAssets.GetSharedStyle("Eyes");

            if(data != null)
            {
                mInitialized = true;
                return data;
            }
        }

		return null;
	}

    public override bool InitializeGeometryInstanceList(UiAVPartMenu inPartMenu)
    {
        // Always succeeds; no geometry list is built for eyes.
        return true;
    }

	public override void ProcessSelected(UiItem item, int idx)
	{
		base.ProcessSelected(item, idx);

		UiAVStyleItem avItem = (UiAVStyleItem)item.GetUserData();
		AvPart.Style style = avItem.mStyle;

		Transform t = GetPartInstance();

		if (t != null)
		{
			// Needs at least two textures: index 0 for open eyes and index 1 for closed.
			Texture[] textures = style.pTextures;

			Renderer renderer = AvPart.Geometry.FindRenderer(t);

            if (renderer != null)
            {
                renderer.material.SetTexture("_MainTex2", textures[0]);
                // Keeps the material alive across level loads, such as the one AvAvatarCreator
                // starts at the end.
                GameObject.DontDestroyOnLoad(renderer.material);
            }
            else
                Debug.LogError("NO MESH RENDERER");

            // automatically set textures for the blinking script
            AvAvatarBlink blink = (AvAvatarBlink)t.gameObject.GetComponent(typeof(AvAvatarBlink));

    		if (blink != null)
    		{
    			blink._EyesOpen = textures[0];
    			blink._EyesClosed = textures[1];
    		}
            else
                Debug.LogError("NO BLINK SCRIPT");


		    // Save off the eyes as this doesn't go through the normal PartMenu SelectItem function 
		    string matName = "";

		    // With a style record, the names come from elements 0 and 1 of the tfTexture array,
		    // each saved only if present. Without one, the style name fills both slots.
		    if (style.pStyleRecord != null)
		    {
			    int texArrayIndex = style.pStyleRecord.pTable.GetFieldIndex("tfTexture");

		    	if(0 < style.pStyleRecord.GetArraySize(texArrayIndex))
		    	{
		    		matName = style.pStyleRecord.GetArrayElementValue<string>(texArrayIndex, 0);
		    		AvatarData.SetStyleTexture("Eyes", matName, 0);
		    	}

		    	if(1 < style.pStyleRecord.GetArraySize(texArrayIndex))
		    	{
		    		matName = style.pStyleRecord.GetArrayElementValue<string>(texArrayIndex, 1);
		    		AvatarData.SetStyleTexture("Eyes", matName, 1);
		    	}
		    }
		    else
		    {
		    	AvatarData.SetStyleTexture("Eyes", style._Name, 0);
		    	AvatarData.SetStyleTexture("Eyes", style._Name, 1);
		    }
		}
        else
            Debug.LogError("NO PART INSTANCE");
	}
}
