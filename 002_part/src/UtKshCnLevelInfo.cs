/*
 * Loads a collection of named tables from an XML text asset and reads per-level terrain data from
 * it. The constructor parses the asset at once. GetKishaRapids picks a level table and reads its
 * object and spline columns. It then follows a parameter-table name in that table's first row to
 * read base speed and turn rate. Results go into one field that each call overwrites and returns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UtKshCnLevelInfo
{
	#region Constants

	private const string mTableLevels           = "tnLevels";

    /// <summary>
    /// tfObject, tfParams and tfSpline are read from a level table; tfBaseSpeed and tfTurnRate are
    /// read from the parameter table it names.
    /// </summary>
    private const string mKishTerrainObject     = "tfObject";
    private const string mKishTerrainParam      = "tfParams";
    private const string mKishaGameBaseSpeed    = "tfBaseSpeed";
    private const string mKishaGameTurnRate     = "tfTurnRate";
    private const string mKishTerrainSpline     = "tfSpline";
	
	#endregion
	
	#region Private Fields

    private string		    		  mXmlFileName;
    public bool _IsLoaded;
	private Dictionary<string, UtTable> 		mMasterTables   = null;
    private tsKishTerrain               msKishTerrainInfo;
	
	#endregion

    #region Constructors

    public UtKshCnLevelInfo(TextAsset tablexml)
    {
        // Until GetKishaRapids reads a level, the returned data holds these null lists and zero
        // values.
        LoadXml(tablexml);

        msKishTerrainInfo.tnGPMKishaRapids      = null;
        msKishTerrainInfo.tfSpline              = null;
        msKishTerrainInfo.tfBaseSpeed           = 0f;
        msKishTerrainInfo.tfTurnRate            = 0f;
        
    }
	
	
    #endregion
    #region Properties

    public bool pIsLoaded
    {
        get { return (_IsLoaded); }
    }

    private void LoadXml(TextAsset tablexml)
    {
        mMasterTables = new Dictionary<string, UtTable>();
		UtDataIO.TableCollectionResAssign(tablexml.bytes, mMasterTables);
        
        // Set to true after the call returns, without checking how many tables were added.
        _IsLoaded = true;
    }

	/// <summary>
	/// Returns the column's value from every row as a string, in row order, or an empty list when
	/// the table has no records.
	/// </summary>
	private ArrayList    ReadColumn(UtTable subTable, string columnName)
	{
        ArrayList  arrayListref    = new ArrayList();
		
		int	colIndex	= subTable.GetFieldIndex(columnName);
		if(subTable.pRecordCount == 0)
		{
			Debug.Log("UtCaLevelInfo: Can not read sub-table in XML - No records in the sub-table");
			return arrayListref;
		}
		
		for(int rowIndex = 0; rowIndex < subTable.pRecordCount; rowIndex++)
		{
			arrayListref.Add(subTable.GetValue<string>(colIndex, rowIndex));
		}
		
		return arrayListref;
	}
	
	#endregion

    public tsKishTerrain GetKishaRapids(int nLevel)
    {
        // The level number follows a literal 0, so level 3 gives tnGPMTKishaRapids03 and level 12
        // gives tnGPMTKishaRapids012.
        string keyName = "tnGPMTKishaRapids0" + nLevel;

        if (mMasterTables == null)
        {
            Debug.Log("WARNING : Unable to find the XML file");
        }

        if (mMasterTables != null && _IsLoaded == true)
        {
            
            // The dictionary indexer throws KeyNotFoundException when no table has this name, and
            // the same holds for the parameter-table lookup below.
            UtTable subTable                = mMasterTables[keyName];

            msKishTerrainInfo.tnGPMKishaRapids        = ReadColumn(subTable, mKishTerrainObject);
            msKishTerrainInfo.tfSpline                = ReadColumn(subTable, mKishTerrainSpline);


			// Only the first row's tfParams value is used, as the name of another table in the
			// same collection.
			int            colIndex = subTable.GetFieldIndex(mKishTerrainParam);
			string         tableParam = subTable.GetValue<string>(colIndex, 0);

            UtTable subTable_ref            = mMasterTables[tableParam];

            //Get the column index
            colIndex                        = subTable_ref.GetFieldIndex(mKishaGameBaseSpeed);
            //Read the actual base speed
            msKishTerrainInfo.tfBaseSpeed   = subTable_ref.GetValue<float>(colIndex, 0);

            //Get the column index
            colIndex                        = subTable_ref.GetFieldIndex(mKishaGameTurnRate);
            //Read the actual turn rate value
            msKishTerrainInfo.tfTurnRate    = subTable_ref.GetValue<float>(colIndex, 0);           
            return msKishTerrainInfo;
        }
        else
        {
            Debug.Log("WARNING : XML file reader is not yet allocated");
        }

        return msKishTerrainInfo;
    }
}
