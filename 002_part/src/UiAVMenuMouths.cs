/*
 * Lists the shared mouth styles and paints the chosen one onto the avatar's head. The list comes
 * from the shared Mouth style and is handed out only once. Selecting an item puts the style's
 * first texture into the head material's _MainTex3 slot and records texture names in AvatarData
 * under Mouth slots 0 and 1.
 */
using UnityEngine;

public class UiAVMenuMouths : UiAVStyleMenu
{
	private bool mInitialized;

	public UiAVMenuMouths() { }
	/// <summary>
	/// Builds the head path from the Head part's first parent bone, e.g. parent "Root" gives
	/// "Root/Head". Returns null when there is no part data or no avatar.
	/// </summary>
	public Transform GetPartInstance()
	{
		AvPart partData = AvPartAssets.GetPartData("Head");
		if (partData != null && AvAvatarCreator.mInstance != null)
		{
			string parentBone = partData.GetParentBone(0);
			string bone = (parentBone != "") ? parentBone + "/Head" : "Head";
			return AvAvatarCreator.mInstance.transform.Find(bone);
		}
		return null;
	}

	public override AvPart.StyleContainer InitializeStyles(UiAVPartMenu inPartMenu)
	{
		// After the first successful call this returns null, so the base OnSelect does not rebuild
		// the list.
		if (!mInitialized)
		{
			AvPart.SharedStyle shared = AvPartAssets.GetSharedStyle("Mouth");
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
		Transform partInstance = GetPartInstance();
		if (partInstance != null)
		{
			Renderer rendComp = AvPart.Geometry.FindRenderer(partInstance);
			if (rendComp != null)
			{
				rendComp.material.SetTexture("_MainTex3", newStyle.pTextures[0]);
				DontDestroyOnLoad(rendComp.material);
			}
			string tfTexture = "";
			if (newStyle.pStyleRecord != null)
			{
				// Entries 0 and 1 of tfTexture fill Mouth slots 0 and 1; a record with one entry
				// updates slot 0 only.
				int fieldIdx = newStyle.pStyleRecord.pTable.GetFieldIndex("tfTexture");
				if (0 < newStyle.pStyleRecord.GetArraySize(fieldIdx))
				{
					tfTexture = newStyle.pStyleRecord.GetArrayElementValue<string>(fieldIdx, 0);
					AvatarData.SetStyleTexture("Mouth", tfTexture, 0);
				}
				if (1 < newStyle.pStyleRecord.GetArraySize(fieldIdx))
				{
					tfTexture = newStyle.pStyleRecord.GetArrayElementValue<string>(fieldIdx, 1);
					AvatarData.SetStyleTexture("Mouth", tfTexture, 1);
				}
			}
			else
			{
				AvatarData.SetStyleTexture("Mouth", newStyle._Name, 0);
				AvatarData.SetStyleTexture("Mouth", newStyle._Name, 1);
			}
		}
	}
}
