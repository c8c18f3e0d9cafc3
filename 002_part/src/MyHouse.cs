/*
 * Builds the player's house from one instantiated prefab per part type and records which part was
 * chosen for each type. Start must run first: it finds the HouseManager and the UI menus, sizes
 * the per-type arrays to HousePartType.NUM, creates the user loader and calls HouseData.Init.
 * OnHouseDataReady takes the saved HouseData and either builds the house from it or, if any part
 * is missing, loads the default table through the loader. SetPart swaps the instance for one type
 * and sets mModified. UpdateHouseData writes mUserParts back into the HouseData and saves it.
 */
using System;
using UnityEngine;

[Serializable]
public class MyHouse : MonoBehaviour 
{
	public GameObject _UIObj;

	private UiMyHouse mUI;
	private HouseData mHouseData;
	/// <summary>
	/// One child instance per part type, indexed by (int)HousePartType. Each instance's name holds
	/// its resource name, which SetPart uses to detect a re-selection.
	/// </summary>
	private Transform[] mParts;
	/// <summary>
	/// Chosen part name per type, with the same indexing as mParts.
	/// </summary>
	public string[] mUserParts;
	public UiMyHouseMenuBase[] mHouseMenus;
	/// <summary>
	/// Set by SetPart on a change and cleared on load and on save. UiMyHouse saves on exit when
	/// this is true.
	/// </summary>
	public bool mModified;

	private MhUserBundleLoader mLoader;
	private ObClickable mClickeableObj;
	private HouseManager mHouseManager;

	/// <summary>
	/// The loop stops at the first type with no saved part ("N/A") and loads the whole default
	/// table instead. Slots already read stay in mUserParts unless a default row overwrites them.
	/// </summary>
	public void OnHouseDataReady(HouseData hd )
    {
        mHouseData = hd;
        Debug.Log("--------- House Parts reaady");
        int numParts = (int)HousePartType.NUM;
		mModified = false;
        for (int i = 0; i < numParts; i++)
        {
            mUserParts[i] = hd.FindPart((HousePartType)i, "N/A");
            if (mUserParts[i] == "N/A")
            {
                // data is not in server - load default
                mLoader.LoadMainTable("RS_DATA/TbMyHouse.xml", "tnMyHouseDefault");
                return;
            }
        }
        CreateUserHouse();
    }

	
	/// <summary>
	/// Replaces the Part array as a whole. Entry i holds the enum name of type i and mUserParts[i].
	/// </summary>
	public void UpdateHouseData()
    {
        int numParts = (int)HousePartType.NUM;
		mModified = false;
        mHouseData.Part = new HouseDataPart[numParts];
        for (int i = 0; i < numParts; i++)
        {
            mHouseData.Part[i] = new HouseDataPart();
            mHouseData.Part[i].PartTypes = ((HousePartType)i).ToString();
            mHouseData.Part[i].PartNames = mUserParts[i];
        }
        HouseData.Save();
        Debug.Log("---------- My House saved to web server.");
    }

    void Start () 
	{
		GameObject kEntity = GameObject.Find( "PfHouseManager" );
		if ( kEntity != null )
		{
			mHouseManager = kEntity.GetComponent( typeof( HouseManager ) ) as HouseManager;
		}

		mUI = null;
		// Without a PfUiMyHouse child, mUI stays null and mHouseMenus is never created.
		Transform ui = transform.Find("PfUiMyHouse");
        if (ui != null)
        {
			mUI = ui.gameObject.GetComponent( "UiMyHouse" ) as UiMyHouse;
        }
		
        mClickeableObj = gameObject.GetComponent("ObClickable") as ObClickable;

        int numParts = (int)HousePartType.NUM;
        mParts = new Transform[numParts];
        mUserParts = new string[numParts];
        if (mUI != null)  
        {
            mHouseMenus = new UiMyHouseMenuBase[numParts];
            mUI._MyHouse = this;
            for (int i = 0; i < numParts; i++)
            {
                mHouseMenus[i] = mUI.GetMenu((HousePartType)i);
            }
        }
		
        mLoader = new MhUserBundleLoader();
        mLoader._MyHouose = this;
        HouseData.Init(gameObject);
    }
	
	/// <summary>
	/// Any type whose stored name has no HouseManager item is logged and skipped, so its previous
	/// instance stays. The method returns true in every case.
	/// </summary>
	public bool CreateUserHouse()
	{
		if ( mHouseManager != null )
		{
			// Find the prefabs for the user by name
			for ( int i = 0; i < ( int )HousePartType.NUM; ++i )
			{
				HouseManager.HouseItem kItem = mHouseManager.GetItem( mUserParts[ i ] );
				if ( kItem != null )
				{
					// The item's object is cast to GameObject, so it must be one.
					SetPart( (HousePartType)i, ( (GameObject)kItem._Object ).transform, mUserParts[ i ] );
				}
				else
				{
					Debug.LogError( "ERROR: CreateUserHouse - Failed to find house item: " + mUserParts[ i ] );
				}
			}
		}
		else
		{
			Debug.LogError( "ERROR: CreateUserHouse - No house manager defined!!" );
		}
		
		return true;
	}

	/// <summary>
	/// A null obj only logs a warning. If the same resource is already placed, the method returns
	/// without change. Otherwise the old instance is destroyed and the new one is parented with
	/// identity local transform and unit scale, so it sits at the house origin.
	/// </summary>
	public void SetPart( HousePartType pt, Transform obj, string resName )
    {
        if (obj != null)
        {
			// This runs before the same-part check, so it is called even when nothing changes.
			mClickeableObj.GeometryUpdated();
            int index = (int)pt;
            if (mParts[index] != null)
            {
                if (resName == mParts[index].name)
                {
                    // part already exist
                    return;
                }
                // Destroy the existing object
                Destroy(mParts[index].gameObject);
            }
			mModified = true;
            // Make a copy of the objcet
            mParts[index] = Instantiate(obj, Vector3.zero, Quaternion.identity) as Transform;
            // parent to this object
            mParts[index].parent = gameObject.transform;
            mParts[index].localScale = new Vector3(1.0f, 1.0f, 1.0f);
            mParts[index].localPosition = Vector3.zero;
            mParts[index].localRotation = Quaternion.identity;
			// Renaming to resName is what lets the name check above recognise this part next time.
			mParts[index].name = resName;
			mUserParts[index] = resName;
        }
        else
        {
            Debug.LogWarning("House part " + pt.ToString() + " missing object");
        }
    }

} // End of MyHouse
