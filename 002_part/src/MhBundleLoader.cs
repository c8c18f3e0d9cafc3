/*
 * Fills the house-part menus from the TbMyHouse tables. When the main table loads, each level
 * table whose level is not locked is added. The overrides decide, row by row, whether a row
 * belongs to the current part type (column 0) and build its item from columns 1 and 2.
 */
using UnityEngine;

public class MhBundleLoader : CoBundleLoader
{
    /// <summary>
    /// Part type filter compared with column 0. It stays empty until InitializeMenuItems is called.
    /// </summary>
    private string mPartType = "";

    public override bool IsRecordInMenu(UtTable table, int recIdx)
    {
        return table.GetValue<string>(0, recIdx) == mPartType;
    }

    public override CoBundleItemData GetUserData(UtTable table, int recIdx)
    {
        return new HousePartItemData(table.GetValue<string>(1, recIdx), table.GetValue<string>(2, recIdx));
    }

    public void InitializeMenuItems(UiMyHouseMenuBase menu, string ptype, Texture blank)
    {
        // Set before the base call, so any row filtering done during that call compares against
        // this part type.
        mPartType = ptype;
        base.InitializeMenuItems( menu, blank );
        Debug.Log("MyHouse part " + ptype + " has " + menu.GetNumItems() );
    }

	public override void OnMainTableLoaded()
    {
        Debug.Log("My house main table loaded.");
        int numRec = _MasterTbl.GetRecordCount();
        for (int i = 0; i < numRec; i++)
        {
            // In the master table, column 0 is the level table's name, used as the key into
            // _TableParser, and column 1 is its required level.
            int iLevel = _MasterTbl.GetValue<int>(1, i);
            if (IsNotLocked(iLevel))
            {
                string tName = _MasterTbl.GetValue<string>(0, i);
                _LevelTables.Add(_TableParser[tName]);
                Debug.Log("Loading My House level table " + i + " table name = " + tName);
            }
        }
		base.OnMainTableLoaded();
    }

}
