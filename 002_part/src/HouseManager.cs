/*
 * Keeps an inspector-filled list of house items, each with a name, an icon texture and an object,
 * and finds an item by matching a string against one of those three fields. Awake stores the
 * owning GameObject in a static field, and the static MakeItem depends on it. MakeItem clones the
 * items in turn at the avatar's position and wraps back to the first item after the last.
 */
using UnityEngine;

public class HouseManager : MonoBehaviour 
{
	public HouseItem[] _ItemList;
	/// <summary>
	/// Set by Awake, so the last HouseManager to wake wins. MakeItem does nothing until this is
	/// set.
	/// </summary>
	private static GameObject mInstance;
	/// <summary>
	/// Index of the item the next MakeItem call will clone. After each call it is back inside
	/// 0..Length-1.
	/// </summary>
	private int mCurrentItem;

	public enum SearchType
	{
		NAME,
		ICON,
		OBJECT
	}

    [System.Serializable]
	public class HouseItem
	{
		public string _Name;
		public Texture _Icon;
		public Object _Object;
    }

    private void Awake()
	{
		mInstance = gameObject;
	}

    public HouseItem GetItem( string inName )
	{
		return GetItemByMember( inName, SearchType.NAME );
	}

    /// <summary>
    /// Returns the first match in list order, or null when nothing matches. ICON and OBJECT compare
    /// against the asset's name, and entries whose icon or object is null are skipped.
    /// </summary>
    public HouseItem GetItemByMember( string inName, SearchType inSearchType )
	{
		switch ( inSearchType )
		{
			case SearchType.NAME:
				foreach ( HouseItem kItem in _ItemList )
				{
					if ( kItem != null && kItem._Name == inName )
					{
						return kItem;
					}
				}
				break;
			case SearchType.ICON:
				foreach ( HouseItem kItem in _ItemList )
				{
					if ( kItem != null && kItem._Icon != null && kItem._Icon.name == inName )
					{
						return kItem;
					}
				}
				break;
			case SearchType.OBJECT:
				foreach ( HouseItem kItem in _ItemList )
				{
					if ( kItem != null && kItem._Object != null && kItem._Object.name == inName )
					{
						return kItem;
					}
				}
				break;
		}
			return null;
    }

    /// <summary>
    /// With three items, successive calls clone item 0, 1, 2, 0 and so on. A null slot, or one
    /// without an object, is skipped but still uses up its turn.
    /// </summary>
    public static void MakeItem()
	{
		if ( mInstance != null && AvAvatar.pObject != null )
		{
			HouseManager kManager = mInstance.GetComponent( typeof( HouseManager ) ) as HouseManager;
			if ( kManager != null && kManager._ItemList.Length > 0 )
			{
				if ( kManager._ItemList[ kManager.mCurrentItem ] != null &&
				     kManager._ItemList[ kManager.mCurrentItem ]._Object != null )
				{
					Instantiate( 
						kManager._ItemList[ kManager.mCurrentItem ]._Object, 
						AvAvatar.pObject.transform.position, 
						AvAvatar.pObject.transform.rotation
						);
				}
				
				// The index moves on even when nothing was cloned, so one empty slot cannot stall
				// the cycle.
				++kManager.mCurrentItem;
				if ( kManager.mCurrentItem >= kManager._ItemList.Length )
				{
                    kManager.mCurrentItem = 0;
                }
			}
		}
	}


} // End of HouseManager
