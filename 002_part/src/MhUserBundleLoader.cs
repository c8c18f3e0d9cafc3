/*
 * Loads the user's chosen house parts. Each main-table row maps a part type name to a part path
 * stored in MyHouse.mUserParts. The bundle list is then rebuilt from those paths and the house is
 * built at once.
 */
using UnityEngine;

public class MhUserBundleLoader : CoBundleLoader
{

    public MyHouse _MyHouose;


	public override void OnAllBundlesLoaded()
    {
        _MyHouose.CreateUserHouse();
    }

	public override void CreateAndLoadBundleList()
    {
        _BundleNames.Clear();
        foreach (string pn in _MyHouose.mUserParts)
        {
            // The bundle name comes from the first path segment. For example, "Doors/PfDoor02"
            // gives "RS_DATA/Doors".
            string[] prefab = pn.Split('/');
            string bundleName = "RS_DATA/" + prefab[0];
            ProcessBundle(bundleName);
        }
        mNumBundles = _BundleNames.Count;
        // Called directly, right after the bundles are registered.
        OnAllBundlesLoaded();
    }

	public override void OnMainTableLoaded()
    {
        Debug.Log("My house house main table loaded.");
        int numRec = _MasterTbl.GetRecordCount();
        for (int i = 0; i < numRec; i++)
        {
            // GetPartType maps unknown names to Roof, so a bad row overwrites the Roof slot.
            int pt = (int)(UiMyHouse.GetPartType(_MasterTbl.GetValue<string>(0, i)));
            _MyHouose.mUserParts[pt] = _MasterTbl.GetValue<string>(1, i);
        }
        base.OnMainTableLoaded();
    }

}
