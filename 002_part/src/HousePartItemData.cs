/*
 * Menu data for one house part, built from a table name and a "bundle/prefab" path. LoadResource
 * downloads nothing; it calls OnBundleReady straight away. OnBundleReady copies the icon and
 * object from the scene's HouseManager, looked up by the full path, and then reports completion to
 * the base class.
 */
using UnityEngine;

public class HousePartItemData : CoBundleItemData
{
	public Transform _Object;
	public string _PrefabResName = "";
	public string _PrefabResBundleName = "";
	public string _PrefabFullName = "";
    /// <summary>
    /// Static cache shared by every instance. It is filled the first time OnBundleReady finds
    /// PfHouseManager in the scene.
    /// </summary>
    public static HouseManager mHouseManager;

    /// <summary>
    /// pn must contain a '/'. For example, "Roofs/PfRoof01" gives bundle "RS_DATA/Roofs" and
    /// resource "PfRoof01". A path with no '/' throws at prefab[1].
    /// </summary>
    public HousePartItemData(string tn, string pn ) : base( tn, null)
    {
        _PrefabFullName = pn;

        string[] prefab = pn.Split('/');
        _PrefabResBundleName = "RS_DATA/" + prefab[0];
        _PrefabResName = prefab[1];
    }

    public override void LoadResource()
    {
        OnBundleReady("", null);
    }

    public override void OnBundleReady(string inURL, RsBundle bd)
    {

		// Find the house manager
		if ( mHouseManager == null )
		{
			GameObject kEntity = GameObject.Find( "PfHouseManager" );
			if ( kEntity != null )
			{
				mHouseManager = kEntity.GetComponent( typeof( HouseManager ) ) as HouseManager;
			}
		}
		
		// Get the item from the house manager
		if ( mHouseManager != null )
		{
			HouseManager.HouseItem kItem = mHouseManager.GetItem( _PrefabFullName );
			if ( kItem != null )
			{
				_IconTexture = kItem._Icon;
				// The item's object must be a GameObject asset; any other type throws on this
				// cast.
				_Object = kItem._Object != null ? ( ( GameObject )kItem._Object ).transform : null;
				_Dlg = null;
			}
			else
			{
				Debug.LogError( "ERROR: OnBundleReady - Failed to find house item: " + _PrefabFullName );
			}
		}
		else
		{
			Debug.LogError( "ERROR: OnBundleReady - No house manager defined!!" );
		}	
        // This is reached on every path, including when the manager or the item is missing.
        base.OnAllDownloaded();
    }
}
