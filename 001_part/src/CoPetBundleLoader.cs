using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bundle loader that keeps the parsed main tables and reuses them when the same XML is requested again.
/// </summary>
public class CoPetBundleLoader : CoBundleLoader 
{

    /// <summary>
    /// Static, so every loader instance shares one cache. This names the XML whose tables are held
    /// in mTableParser.
    /// </summary>
    public static string mLoadedXmlName;
    [System.NonSerialized]
    public static Dictionary<string, UtTable> mTableParser;

    private string mPendingXmlName;

    public override void OnMainTableLoadingEvent(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inObject)
    {
        base.OnMainTableLoadingEvent(inURL, inEvent, inProgress, inObject);
        if (inEvent == RsResourceLoadEvent.COMPLETE)
        {
            // Copied after the base handler runs, so the cache holds whatever the base left in
            // _TableParser.
            mTableParser = _TableParser;
            mLoadedXmlName = mPendingXmlName;
        }
        else if (inEvent == RsResourceLoadEvent.ERROR)
        {
            // Cleared so the next request for this XML reloads instead of reusing tables that
            // never arrived.
            mLoadedXmlName = "";
        }
        
    }

    public override void LoadMainTable(string xmlName, string tName)
    {
        Debug.Log("xmlName: " + xmlName);
        Debug.Log("mLoadedXmlName: " + mLoadedXmlName);
        if (xmlName == mLoadedXmlName)
        {
            mMasterTblName = tName;
            _TableParser = mTableParser;
            // tName must be one of the cached tables, or the dictionary indexer throws.
            _MasterTbl = _TableParser[mMasterTblName];
            OnMainTableLoaded();
        }
        else
        {
            // Recorded for the cache only when loading completes.
            mPendingXmlName = xmlName;
            base.LoadMainTable(xmlName, tName);
        }
    }


}
