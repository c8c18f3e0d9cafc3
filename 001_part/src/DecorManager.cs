using UnityEngine;

public class DecorManager : MonoBehaviour
{
	#region MEMBER VARIABLES

	/// <summary>
	/// This variable contains a list of items added to the world.
	/// </summary>
	public DecorItem[] _ItemList;
	/// <summary>
	/// Holds the GameObject rather than the component, so MakeItem looks up the component on each
	/// call. If several managers exist, the last one to wake wins.
	/// </summary>
	private static GameObject mInstance;
	private int mCurrentItem = 0;

	#endregion

	#region UNITY STANDARD METHODS

	/// <summary>
	/// Unity standard method. Called on Awake.
	/// This initializes the instance reference.
	/// </summary>
	private void	Awake()
	{
		mInstance				= this.gameObject;
	}

	#endregion

	#region PUBLIC METHODS

	/// <summary>
	/// Finds an item by comparing a specified string to all the item names.
	/// </summary>
	public DecorItem	GetItem(string inName)
	{
		return GetItemByMember(inName, SearchType.NAME);
	}

	/// <summary>
	/// Finds an item, using the specified member name and searchtype.
	/// </summary>
	public DecorItem	GetItemByMember(string inName, SearchType inSearchType)
	{
		switch(inSearchType)
		{
		case SearchType.NAME:
			foreach(DecorItem lItem in _ItemList)
			{
				if (lItem != null)
					if (lItem._Name == inName)
						return lItem;
			}
			break;
		case SearchType.ICON:
			foreach(DecorItem lItem in _ItemList)
			{
				if (lItem != null)
					if (lItem._Icon != null)
						if (lItem._Icon.name == inName)
							return lItem;
			}
			break;
		case SearchType.OBJECT:
			foreach(DecorItem lItem in _ItemList)
			{
				if (lItem != null)
					if (lItem._Object != null)
						if (lItem._Object.name == inName)
							return lItem;
			}
			break;
		case SearchType.SOUND:
			foreach(DecorItem lItem in _ItemList)
			{
				if (lItem != null)
					if (lItem._Sound != null)
						if (lItem._Sound.name == inName)
							return lItem;
			}
			break;
		}
		return null;
	}

	/// <summary>
	/// Instantiates the current item in the list of items at the player's position.
	/// </summary>
	public static void MakeItem()
	{
		// Does nothing until a manager has woken and the avatar exists.
		if (mInstance != null && AvAvatar.pObject != null)
		{
			DecorManager lMgr = (mInstance.GetComponent(typeof(DecorManager)) as DecorManager);
			if (lMgr != null)
			{
				// On an empty list, nothing is made and the index is left unchanged.
				if (lMgr._ItemList.Length > 0)
				{
					if (lMgr._ItemList[lMgr.mCurrentItem] != null)
					{
						if (lMgr._ItemList[lMgr.mCurrentItem]._Object != null)
						{
							// Create decor item at player's position.
							Instantiate(lMgr._ItemList[lMgr.mCurrentItem]._Object, AvAvatar.pObject.transform.position, AvAvatar.pObject.transform.rotation);
						}
					}

					// Increment the item.
					lMgr.mCurrentItem++;
					if (lMgr.mCurrentItem >= lMgr._ItemList.Length)
					{
						lMgr.mCurrentItem = 0;
					}
				}
			}		
		}
	}

	#endregion

	#region NESTED STRUCTURES AND ENUMERATORS

	/// <summary>
	/// Decor Item Enumerators. Used to specify the search criteria in GetItemByMember.
	/// </summary>
	public enum SearchType
	{
		NAME,
		ICON,
		OBJECT,
		SOUND,
	}

	/// <summary>
	/// Decor Item class. Contains basic information about an item being added to the world.
	/// </summary>
	[System.Serializable]
	public class DecorItem
	{
		public string _Name;		// Name, used for GetItem
		public Texture _Icon;		// Icon (might not be needed)
		public Object _Object;		// Prefab / Object to instantiate
		public AudioClip _Sound;	// Sound to play (might not be needed)
	}

	#endregion

}
