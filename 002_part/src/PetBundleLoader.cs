using UnityEngine;

/// <summary>
/// Queues the house bundles of level tables whose master row matches _ActivityType.
/// </summary>
public class PetBundleLoader : CoPetBundleLoader
{
	public UiPetHouseMain _MainUI;
	public PSPetData[] _PetData;
	public string _ActivityType = "Pets";
	
	public override void OnAllBundlesLoaded ()
	{
		base.OnAllBundlesLoaded ();
		
		_MainUI.AllBundlesLoaded();
	}
	
	
	
	public override void CreateAndLoadBundleList ()
	{
		//Bundle type
		int typeIndex = PsPet.GetBundleFieldIndex(Pet_Bundle_Type.House);
		
		//Process each level table
		foreach(UtTable lvlTbl in _LevelTables)
		{
			//Create pet house bundle from each table
			int lvlCount = lvlTbl.GetRecordCount();
			Debug.Log("----Processing pet package table record count = "+lvlCount.ToString());
			for(int i=0; i<lvlCount; i++)
			{
				 string bundleName = lvlTbl.GetValue<string>(typeIndex, i);
				 ProcessBundle("RS_DATA/" + bundleName);
			}
		}//Each level table
		
		// The base call must come after every bundle above is queued.
		base.CreateAndLoadBundleList ();
	}
	
	
	
	public override void OnMainTableLoaded ()
	{
		Debug.Log("Pet house house main table loaded.");
		
		//Get list of level table names from mainGroup
		int pkgCount = _MasterTbl.GetRecordCount();
		for(int i=0; i<pkgCount; i++)
		{
			//Check lock status
			int locked = _MasterTbl.GetValue<int>((int)Bundle_Tbl_Columns.LOCK, i);
			// When _Locked is set, rows whose lock value is above UNLOCKED are skipped.
			if(_Locked && locked > (int)LockState.UNLOCKED) continue;
			
			//Check game type match
			string bundle = _MasterTbl.GetValue<string>((int)Bundle_Tbl_Columns.NAME, i);
			// Only rows whose NAME equals _ActivityType ("Pets" by default) are used.
			if(bundle != _ActivityType) continue;
			
			//Add level table to the list
			string lvlTbl = _MasterTbl.GetValue<string>((int)Bundle_Tbl_Columns.TABLE, i);
			_LevelTables.Add(_TableParser[lvlTbl]);
			Debug.Log ("Loading Pet level table "+i.ToString()+" table name = "+lvlTbl);
		}
		
		//Create the internal pet data list
		_MainUI.CreatePetDataList();
		
		// Level tables must be collected before the base call.
		base.OnMainTableLoaded ();
	}
}
