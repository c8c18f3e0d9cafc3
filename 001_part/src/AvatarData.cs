using UnityEngine;

/// <summary>
/// These classes declare no members and carry no data or behaviour.
/// </summary>
public class AvatarDataExt
{
}


public class HouseDataExt
{
}

public class InventoryDataExt
{
}
public class MasteryDataExt
{
}
public class PetDataExt
{
}


public class PresentDataExt
{
}
public class ProductConfigExt
{
}
public class ProductDataExt
{
}
public class SceneDataExt
{
}

/// <summary>
/// class AvatarData
/// contains the web service data structure of the player's avatar: one AvatarDataPart per part
/// type, with the geometry, style textures and decal offsets chosen in the avatar creator, and
/// static access to the current player's avatar
/// </summary>
[System.Serializable]
public class AvatarData
{
	public AvatarData()
	{
	}

	[System.Xml.Serialization.XmlElement("Part", IsNullable=true)]
	public AvatarDataPart[] Part
	{
		get { return partField; }
		set { partField = value; }
	}

	private AvatarDataPart[] partField;

	// static interface
	private static AvatarData mInstance = null;
	private static bool mInitializedFromPreviousSave = false;
	private static bool mDontDestroyOnBundles = true;

	/// <summary>
	/// True when the avatar came from a save that already held avatar parts, false for a new
	/// player.
	/// </summary>
	public static bool pInitializedFromPreviousSave
	{
		get
		{
			Init();
			return mInitializedFromPreviousSave;
		}
	}

	private static AvatarData pInstance
	{
		get
		{
			Init();
			return mInstance;
		}
	}

	// called to initialize the data structure
	private static void Init()
	{
		if (mInstance == null)
		{
			WsWebService.GetAvatarData(ServiceEventHandler, null);
		}
	}

	// handles the web service response for avatar data
	private static void ServiceEventHandler(WsServiceType inType, WsServiceEvent inEvent, float inProgress, object inObject, object inUserData)
	{
		if (inType == WsServiceType.GET_AVATAR)
		{
			mInstance = inObject as AvatarData;
			if (mInstance == null)
			{
				mInstance = new AvatarData();
			}
			mInitializedFromPreviousSave = (mInstance.Part != null && mInstance.Part.Length > 0);
		}
	}

	// save the data structure to web service
	public static void Save()
	{
		WsWebService.SetAvatarData(pInstance, ServiceEventHandler, null);
	}

	/// <summary>
	/// Removes every part of the avatar; Save stores the change.
	/// </summary>
	public static void Clear()
	{
		pInstance.Part = null;
	}

	// finds the part of the given type, adding it when the avatar has none yet
	private static AvatarDataPart GetPart(string inPartType)
	{
		AvatarData data = pInstance;
		if (data.Part != null)
		{
			foreach (AvatarDataPart part in data.Part)
			{
				if (part.PartType == inPartType)
				{
					return part;
				}
			}
		}

		AvatarDataPart newPart = new AvatarDataPart(inPartType);
		AvatarDataPart[] parts = new AvatarDataPart[(data.Part != null) ? data.Part.Length + 1 : 1];
		if (data.Part != null)
		{
			data.Part.CopyTo(parts, 0);
		}
		parts[parts.Length - 1] = newPart;
		data.Part = parts;
		return newPart;
	}

	// the array grown so index is in it; new entries are the "__EMPTY__" marker
	private static string[] SetName(string[] inNames, string inName, int inIndex)
	{
		int length = (inNames != null) ? inNames.Length : 0;
		if (inIndex >= length)
		{
			string[] names = new string[inIndex + 1];
			for (int i = 0; i < names.Length; i++)
			{
				names[i] = (i < length) ? inNames[i] : "__EMPTY__";
			}
			inNames = names;
		}
		inNames[inIndex] = inName;
		return inNames;
	}

	/// <summary>
	/// Records geometry number inIndex of the part type.
	/// </summary>
	public static void SetGeometry(string inPartType, string inName, int inIndex)
	{
		AvatarDataPart part = GetPart(inPartType);
		part.Geometries = SetName(part.Geometries, inName, inIndex);
	}

	/// <summary>
	/// Records style texture number inIndex of the part type (for eyes and mouth 0 is open and 1
	/// closed).
	/// </summary>
	public static void SetStyleTexture(string inPartType, string inName, int inIndex)
	{
		AvatarDataPart part = GetPart(inPartType);
		part.Textures = SetName(part.Textures, inName, inIndex);
	}

	/// <summary>
	/// Records decal offset number inIndex of the part type (0 the eyes, 1 the mouth).
	/// </summary>
	public static void SetStyleOffset(string inPartType, Vector3 inOffset, int inIndex)
	{
		AvatarDataPart part = GetPart(inPartType);
		int length = (part.Offsets != null) ? part.Offsets.Length : 0;
		if (inIndex >= length)
		{
			AvatarDataPartOffset[] offsets = new AvatarDataPartOffset[inIndex + 1];
			for (int i = 0; i < offsets.Length; i++)
			{
				offsets[i] = (i < length) ? part.Offsets[i] : new AvatarDataPartOffset();
			}
			part.Offsets = offsets;
		}
		part.Offsets[inIndex].X = inOffset.x;
		part.Offsets[inIndex].Y = inOffset.y;
		part.Offsets[inIndex].Z = inOffset.z;
	}

	/// <summary>
	/// Puts a style on a part of the avatar: texture i on material i of the part's renderers and
	/// decal offset i as that material's texture offset. Without a part instance the avatar
	/// itself is styled. Materials made while the avatar's bundles are kept (see
	/// SetDontDestroyOnBundles) are kept across level loads too.
	/// </summary>
	public static void ApplyAvatarStyle(GameObject inAvatar, string inPartType, Texture[] inTextures, Vector3[] inOffsets, Transform inInstance)
	{
		Transform root = (inInstance != null) ? inInstance : ((inAvatar != null) ? inAvatar.transform : null);
		if (root == null)
		{
			Debug.LogError("ERROR: NO AVATAR TO APPLY THE " + inPartType + " STYLE TO");
			return;
		}

		Component[] renderers = root.GetComponentsInChildren(typeof(Renderer));
		foreach (Component c in renderers)
		{
			Material[] materials = ((Renderer)c).materials;
			for (int i = 0; i < materials.Length; i++)
			{
				if (inTextures != null && i < inTextures.Length && inTextures[i] != null)
				{
					materials[i].mainTexture = inTextures[i];
				}
				if (inOffsets != null && i < inOffsets.Length)
				{
					materials[i].SetTextureOffset("_MainTex", new Vector2(inOffsets[i].x, inOffsets[i].y));
				}
				if (mDontDestroyOnBundles)
				{
					Object.DontDestroyOnLoad(materials[i]);
				}
			}
		}
	}

	/// <summary>
	/// Whether the avatar's styles are kept across level loads: the avatar creator lets them go
	/// while it runs (false) and keeps the chosen ones when it ends (true).
	/// </summary>
	public static void SetDontDestroyOnBundles(bool inDontDestroy)
	{
		mDontDestroyOnBundles = inDontDestroy;
	}
}
