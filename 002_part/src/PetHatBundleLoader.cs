/*
 * Builds the hat items for the grooming screen. Unlocked Hats rows supply level tables. Each
 * record gives a prefab path and an optional texture path, both split into bundle and resource
 * names. The bundles are loaded in LoadResource, and the objects are taken from them later in
 * InstanceData, looked up by bundle name.
 */
using UnityEngine;

public class PetHatItemData : CoBundleItemData
{
	public string				_PrefabResName = "";
	public string				_PrefabResBundleName = "";

	public Transform			_Object;

	public string				_TextureResName = "";
	public string				_TextureResBundleName = "";
	public Texture				_Texture;

	public PetHatItemData(string tn, string pn, string sn, string texn)
		:base(tn,sn)
	{
		string[] sp = pn.Split('/');
		_PrefabResBundleName = "RS_DATA/"+sp[0];
		_PrefabResName = sp[1];

		// A null or empty texture path leaves _TextureResBundleName empty, which makes
		// LoadResource and InstanceData skip the texture.
		if(texn!=null && texn.Length>0)
		{
			sp = texn.Split('/');
			_TextureResBundleName = "RS_DATA/"+sp[0];
			_TextureResName = sp[1];
		}
	}

	public override void LoadResource()
	{
		base.LoadResource();
		LoadBundle(_PrefabResBundleName);
		if(_TextureResBundleName.Length>0)
			LoadBundle(_TextureResBundleName);
	}

	public override void InstanceData()
	{
		// Each call loads the prefab again and replaces _Object, while the texture is loaded only
		// while it is still null.
		_Object = CoBundleLoader.LoadGameObject(CoBundleLoader.FindBundle(_PrefabResBundleName), _PrefabResName).transform;
		if(_Texture == null && _TextureResBundleName.Length>0)
		{
			_Texture = CoBundleLoader.LoadTexture(CoBundleLoader.FindBundle(_TextureResBundleName), _TextureResName);
		}
	}

	public override void ReleaseData()
	{
	}
};

public class PetHatBundleLoader : CoPetBundleLoader  
{
	public UiPetGroom mMainUI;

	public override CoBundleItemData GetUserData(UtTable table, int recIdx)
	{
		PetHatItemData d = new PetHatItemData(	table.GetValue<string>(0,recIdx),
												table.GetValue<string>(2, recIdx),
												table.GetValue<string>(1, recIdx),
                                                table.GetValue<string>(3, recIdx));
		return d;
	}

    public override void OnMainTableLoaded()
    {
        Debug.Log("Pet house house main table loaded.");
        for (int i = 0; i < _MasterTbl.GetRecordCount(); i++)
        {
            int level = _MasterTbl.GetValue<int>(2, i);
            if (IsNotLocked(level))
            {
                string secName = _MasterTbl.GetValue<string>(0, i);
                if (secName == "Hats")
                {
                    string lName = _MasterTbl.GetValue<string>(1, i);
                    _LevelTables.Add(_TableParser[lName]);
                    Debug.Log("Loading Pet level table " + i.ToString() + " table name = " + lName);
                }
            }
        }
        base.OnMainTableLoaded();
    }

	public override void OnAllBundlesLoaded()
	{
		// Unlike the bath and diner loaders, this one passes no bundle to the parent.
		mMainUI.BundleAllHatLoaded();
		base.OnAllBundlesLoaded();
	}

};
