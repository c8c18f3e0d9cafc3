/*
 * Builds the diner's food items. OnMainTableLoaded keeps the level tables of unlocked Food rows,
 * and GetUserData turns each record into a PetDinerItemData whose prefab is loaded from its own
 * bundle. Once all bundles are ready, the first bundle goes to UiPetDiner.BundleAllLoaded for its
 * voice clips.
 */
using UnityEngine;

public class PetDinerItemData : CoBundleItemData
{
	public string				_PrefabResName = "";
	public string				_PrefabResBundleName = "";
	public string[]				_PetLikes = null;
	public Transform			_Object;

	public PetDinerItemData(string tn, string pn, string sn)
		:base(tn,sn)
	{
		string[] sp = pn.Split('/');
		_PrefabResBundleName = "RS_DATA/"+sp[0];
		_PrefabResName = sp[1];
	}

	public override void LoadResource()
	{
		base.LoadResource();
		LoadBundle(_PrefabResBundleName);
	}

	public override void OnBundleReady(string inURL, RsBundle bd)
	{
		if(inURL == _PrefabResBundleName && _Object == null)
		{
			// Keeps the prefab's transform once; UiPetDiner.SetFood instantiates copies from it.
			_Object = CoBundleLoader.LoadGameObject(bd, _PrefabResName).transform;
			Debug.Log("Bundle ready for object " + _PrefabResName);
		}

		base.OnBundleReady(inURL, bd);
	}

    public bool PetLiked(string pettype)
    {
        // Without a likes list every pet accepts the food, so SetFood takes the eating branch.
        if (_PetLikes == null)
            return true;

        foreach (string pet in _PetLikes)
        {
            if (pet == pettype)
                return true;
        }
        return false;
    }
};

public class PetDinerBundleLoader : CoPetBundleLoader  
{
	public UiPetDiner mMainUI;

	public override CoBundleItemData GetUserData(UtTable table, int recIdx)
	{
		// The constructor takes (name, prefab path, sn), so column 2 is passed before column 1;
		// column 3 is an optional array of pet types that like the food.
		PetDinerItemData d = new PetDinerItemData(	table.GetValue<string>(0,recIdx),
                                                        table.GetValue<string>(2, recIdx),
														table.GetValue<string>(1, recIdx));
		int nPetLike = table.GetArraySize(3, recIdx);
		if(nPetLike > 0) 
		{
			d._PetLikes = new string[nPetLike];
			for(int i=0;i<nPetLike;i++) {
				d._PetLikes[i] = table.GetArrayElementValue<string>(3, recIdx, i);
			}
		} 
		return d;
	}

	public override void OnAllBundlesLoaded()
	{
		mMainUI.BundleAllLoaded(_Bundles[0]);
		base.OnAllBundlesLoaded();
	}

	public override void CreateAndLoadBundleList()
	{
		// Registers the diner bundle before the base builds and loads the list.
		ProcessBundle("RS_DATA/PetDiner.unity3d");
		base.CreateAndLoadBundleList();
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
                if (secName == "Food")
                {
                    string lName = _MasterTbl.GetValue<string>(1, i);
                    _LevelTables.Add(_TableParser[lName]);
                    Debug.Log("Loading Pet level table " + i.ToString() + " table name = " + lName);
                }
            }
        }
        base.OnMainTableLoaded();
    }
}
