/*
 * Builds the grooming menu's brush and shampoo items from bundle tables. OnMainTableLoaded sorts
 * unlocked master rows into _LevelTables (Brush) and _LevelTables2 (Shampoo). InitializeMenuItems
 * then walks both lists, and the shared mCurTabelType flag tells GetUserData whether to build
 * brush or shampoo data. Each item loads its own cursor texture, plus a suds texture for shampoo,
 * from bundles named by "bundle/resource" paths. When every bundle is ready, the loader hands the
 * first bundle to the UiPetGroom parent.
 */
using System.Collections.Generic;
using UnityEngine;

public class PetBrushItemData : CoBundleItemData
{
	public string			_CursorResName = "";
	public string			_CursorResBundleName = "";
	public Texture			_CursorTex = null;
	public string[]			_PetLikes = null;
	
	public PetBrushItemData(string tn, string sn, string cn)
		:base(tn,sn)
	{
		// The path is split at '/': for "Brushes/Soft" the bundle becomes "RS_DATA/Brushes" and
		// the resource "Soft".
		string[] sp = cn.Split('/');
		_CursorResBundleName = "RS_DATA/"+sp[0];
		_CursorResName = sp[1];
	}

	public override void LoadResource()
	{
		base.LoadResource();
		LoadBundle(_CursorResBundleName);
	}

	public override void OnBundleReady(string inURL, RsBundle bd)
	{
		// Only the cursor bundle's callback loads the texture, and only once; other bundles go
		// straight to the base.
		if(inURL == _CursorResBundleName && _CursorTex == null)
		{
			_CursorTex = CoBundleLoader.LoadTexture(bd, _CursorResName);
			Debug.Log("Bundle ready for texture " + _CursorResName);
		}

		base.OnBundleReady(inURL, bd);
	}

    public bool PetLiked(string pettype)
    {
        // No likes list means every pet type likes the brush.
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

public class PetShampooItemData : CoBundleItemData
{
	public string			_CursorResName = "";
	public string			_CursorResBundleName = "";
	public Texture			_CursorTex = null;

	public string			_SudResName = "";
	public string			_SudResBundleName = "";
	public Texture			_SudTex = null;

	public PetShampooItemData(string tn, string sn, string cn, string sudn)
		:base(tn,sn)
	{
		string[] sp = cn.Split('/');
		_CursorResBundleName = "RS_DATA/"+sp[0];
		_CursorResName = sp[1];

		sp = sudn.Split('/');
		_SudResBundleName = "RS_DATA/"+sp[0];
		_SudResName = sp[1];
	}
	
	public override void LoadResource()
	{
		base.LoadResource();
		LoadBundle(_CursorResBundleName);
		LoadBundle(_SudResBundleName);
	}

	public override void OnBundleReady(string inURL, RsBundle bd)
	{
		if(inURL == _CursorResBundleName && _CursorTex == null)
		{
			_CursorTex = CoBundleLoader.LoadTexture(bd, _CursorResName);
		}
		if(inURL == _SudResBundleName && _SudTex == null)
		{
			_SudTex = CoBundleLoader.LoadTexture(bd, _SudResName);
		}

		base.OnBundleReady(inURL, bd);
	}
};


public class PetBathBundleLoader : CoPetBundleLoader  
{
	public List<UtTable>	_LevelTables2 = new List<UtTable>();
	private int				mCurTabelType = 0;
	public UiPetGroom		mMainUI = null;

	public override CoBundleItemData GetUserData(UtTable table, int recIdx)
	{
		// mCurTabelType picks the record layout: 1 reads four shampoo columns, and any other value
		// reads a brush with column 3 as its pet-likes array. The value is also stored as the
		// item's _Index.
		if(mCurTabelType == 1)
		{
			PetShampooItemData sd = new PetShampooItemData(	table.GetValue<string>(0,recIdx),
															table.GetValue<string>(1, recIdx),
															table.GetValue<string>(2, recIdx),
															table.GetValue<string>(3, recIdx));
			sd._Index = mCurTabelType;
			return sd;
		}

		PetBrushItemData d = new PetBrushItemData(	table.GetValue<string>(0,recIdx),
													table.GetValue<string>(1, recIdx),
													table.GetValue<string>(2, recIdx));

		int nPetLike = table.GetArraySize(3, recIdx);
		if(nPetLike > 0) 
		{
			d._PetLikes = new string[nPetLike];
			for(int i=0;i<nPetLike;i++) {
				d._PetLikes[i] = table.GetArrayElementValue<string>(3, recIdx, i);
                // TrimEnd(null) strips trailing white space so the names can match pet types in
                // PetLiked.
                d._PetLikes[i] = d._PetLikes[i].TrimEnd(null);
            }
		}
		d._Index = mCurTabelType;

		return d;
	}

	public override void OnAllBundlesLoaded()
	{
		mMainUI.BundleAllBathLoaded(_Bundles[0]);
		base.OnAllBundlesLoaded();
	}

	public override void CreateAndLoadBundleList()
	{
		ProcessBundle("RS_DATA/PetGroom.unity3d");
		base.CreateAndLoadBundleList();
	}

	public override void InitializeMenuItems(UiMenu menu, Texture blank)
	{ 
		// Brush items are added before shampoo items; the flag is set before each loop because
		// GetUserData reads it.
		mCurTabelType = 0;
		foreach(UtTable tb in _LevelTables)
		{
			int nr = tb.GetRecordCount();
			for(int i=0;i<nr;i++) 
			{
				CoBundleItemData d = GetUserData(tb,i);
				menu.AddItem(GetLoadingItem(d, blank));
			}
		}
		mCurTabelType = 1;
		foreach(UtTable tb in _LevelTables2)
		{
			int nr = tb.GetRecordCount();
			for(int i=0;i<nr;i++) 
			{
				CoBundleItemData d = GetUserData(tb,i);
				menu.AddItem(GetLoadingItem(d, blank));
			}
		}
		Debug.Log("Menu items Initialzied with "+menu.GetNumItems()+" entries");
		
	}
    public override void OnMainTableLoaded()
    {
        Debug.Log("Pet house house main table loaded.");
        for (int i = 0; i < _MasterTbl.GetRecordCount(); i++)
        {
            int level = _MasterTbl.GetValue<int>(2, i);
            // Master columns are 0 for the section name, 1 for the level table name and 2 for the
            // required level; locked rows add nothing.
            if (IsNotLocked(level))
            {
                string secName = _MasterTbl.GetValue<string>(0, i);
                if (secName == "Brush")
                {
                    string lName = _MasterTbl.GetValue<string>(1, i);
                    _LevelTables.Add(_TableParser[lName]);
                    Debug.Log("Loading Pet level table for brush " + i.ToString() + " table name = " + lName); 
                }
                if (secName == "Shampoo")
                {
                    string lName = _MasterTbl.GetValue<string>(1, i);
                    _LevelTables2.Add(_TableParser[lName]);
                    Debug.Log("Loading Pet level table for sampoo" + i.ToString() + " table name = " + lName);
                }
            }
        }
        base.OnMainTableLoaded();
    }
}
