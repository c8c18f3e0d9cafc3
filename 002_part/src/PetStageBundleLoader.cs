/*
 * Builds the trick items for the pet stage. Every Tricks row in the master table contributes its
 * level table, and each record becomes a PetStageItemData holding its animation and help movie
 * names. IsRecordInMenu leaves out the TrickDance record.
 */
using UnityEngine;

public class PetStageItemData : CoBundleItemData
{
	public string			_AnimName;
	public string			_TrickHelpMovieName;

	public PetStageItemData(string tn, string sn, string animName, string trickSFXName, string trickHelpMovieName)
		:base(tn,sn)
	{
		_AnimName = animName;
		_TrickHelpMovieName = trickHelpMovieName;
	}
};

public class PetStageBundleLoader : CoPetBundleLoader  
{
	public UiPetStage mMainUI;

	public override CoBundleItemData GetUserData(UtTable table, int recIdx)
	{
		// Columns 0 and 1 go to the base, 2 is the animation, 3 the trick SFX name and 4 the help
		// movie that MenuPetTricks plays on selection.
		PetStageItemData d = new PetStageItemData(	table.GetValue<string>(0,recIdx),
													table.GetValue<string>(1, recIdx),
													table.GetValue<string>(2, recIdx),
													table.GetValue<string>(3, recIdx),
													table.GetValue<string>(4, recIdx));
		return d;
	}

	public override void OnAllBundlesLoaded()
	{
		// The first bundle is handed to UiPetStage.BundleAllLoaded before the base completes.
		mMainUI.BundleAllLoaded(_Bundles[0]);
		base.OnAllBundlesLoaded();
	}

	public override void CreateAndLoadBundleList()
	{
		ProcessBundle("RS_DATA/PetShow.unity3d");
		base.CreateAndLoadBundleList();
	}

    public override void OnMainTableLoaded()
    {
        Debug.Log("Pet house house main table loaded.");
        for (int i = 0; i < _MasterTbl.GetRecordCount(); i++)
        {
            int level = _MasterTbl.GetValue<int>(2, i);
            string secName = _MasterTbl.GetValue<string>(0, i);
            if (secName == "Tricks")
            {
                string lName = _MasterTbl.GetValue<string>(1, i);
                _LevelTables.Add(_TableParser[lName]);
                Debug.Log("Loading Pet level table " + i.ToString() + " table name = " + lName);
            }
        }
        base.OnMainTableLoaded();
    }
	public override bool IsRecordInMenu(UtTable table, int recIdx)
	{
        if (table.GetValue<string>(2, recIdx) == "TrickDance")
			return false;

		return true;
	}
};
