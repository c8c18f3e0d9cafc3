/*
 * Defines XML-serializable data classes exchanged with a web service for avatar parts and their
 * offsets, house furniture parts, inventory items, lesson mastery and a present shelf index.
 * InventoryData and PresentData also act as static singletons. The first read of pInstance starts
 * one asynchronous GET request through WsWebService, and a static handler stores the returned
 * object, or builds a default on error or on an empty result. InventoryData also copies the
 * received items into a static dictionary of lists keyed by a category read from CoGlobalListing.
 * Its add, remove and find methods edit those lists, and Save flattens them back into the Item
 * array before sending.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// class AvatarDataPart
/// contains the web service data structure for a part of the avatar
/// </summary>
[System.Serializable]
public class AvatarDataPart 
{
	public AvatarDataPart() 
	{
	}
	
	/// <summary>
	/// Starts Geometries and Textures with one "__EMPTY__" entry each and leaves Offsets null, so a
	/// new part serializes with one Geometry and one Texture element.
	/// </summary>
	public AvatarDataPart( string inPartType ) 
	{
		Geometries = new string[ 1 ];
		Geometries[ 0 ] = "__EMPTY__";
		Textures = new string[ 1 ];
		Textures[ 0 ] = "__EMPTY__";
		
		PartType = inPartType;
	}
	
	[System.Xml.Serialization.XmlElement("PartType", IsNullable=true)]
	public string PartType 
	{
		get { return partTypeField; }
		set { partTypeField = value; }
	}
	
    /// <summary>
    /// XmlElement on an array makes XmlSerializer write each entry as a repeated Offset element
    /// with no wrapping element; Geometries and Textures below work the same way.
    /// </summary>
    [System.Xml.Serialization.XmlElement("Offset", IsNullable=true)]
	public AvatarDataPartOffset[] Offsets 
	{
		get { return offsetsField; }
		set { offsetsField = value; }
	}
	
    [System.Xml.Serialization.XmlElement("Geometry", IsNullable=true)]
	public string[] Geometries 
	{
		get { return geometriesField; }
		set { geometriesField = value; }
	}
	
    [System.Xml.Serialization.XmlElement("Texture", IsNullable=true)]
	public string[] Textures 
	{
		get { return texturesField; }
		set { texturesField = value; }
	}
	
	private string partTypeField;
    private AvatarDataPartOffset[] offsetsField;
    private string[] geometriesField;
    private string[] texturesField;
}

/// <summary>
/// class AvatarDataPartOffset
/// contains the web service data structure for a part offsets
/// </summary>
[System.Serializable]
public class AvatarDataPartOffset 
{
	public AvatarDataPartOffset() 
	{
	}
	
	/// <summary>
	/// X, Y and Z are written as attributes of each Offset element rather than as child elements.
	/// </summary>
	[System.Xml.Serialization.XmlAttribute()]
	public float X 
	{
		get { return xField; }
		set { xField = value; }
	}
	
	[System.Xml.Serialization.XmlAttribute()]
	public float Y 
	{
		get { return yField; }
		set { yField = value; }
	}
	
	[System.Xml.Serialization.XmlAttribute()]
	public float Z 
	{
		get { return zField; }
		set { zField = value; }
	}
	
	private float xField;
	private float yField;
	private float zField;
}

/// <summary>
/// class HouseDataPart
/// contains the web service data structure for house furniture piece
/// </summary>
[System.Serializable]
public class HouseDataPart
{
	public HouseDataPart() 
	{
	}

	/// <summary>
	/// Both properties hold a single string, so each maps to exactly one PartType or Part element.
	/// </summary>
	[System.Xml.Serialization.XmlElement("PartType", IsNullable=true)]
	public string PartTypes 
	{
		get { return partTypesField; }
		set { partTypesField = value; }
	}
	
	[System.Xml.Serialization.XmlElement("Part", IsNullable=true)]
	public string PartNames 
	{
		get { return partNamesField; }
		set { partNamesField = value; }
	}

	private string partTypesField;
    private string partNamesField;
}



/// <summary>
/// class InventoryData
/// contains the web service data structure and access to inventory items
/// </summary>
[System.Serializable]
public class InventoryData 
{
	public InventoryData() 
	{
	}
	
	// static interface
	private static InventoryData mInstance = null;
	/// <summary>
	/// Set on the first Init and never reset, so at most one GET request is sent even if it fails;
	/// InitDefault then supplies the instance.
	/// </summary>
	private static bool mInitialized = false;
	
	// inventory item dictionary, keyed by item category
	private static Dictionary<int, List<InventoryDataItem>> mInventory = new Dictionary<int, List<InventoryDataItem>>();
	
	/// <summary>
	/// Only the wire form: after a load the items are copied into the static dictionary, edits go
	/// there, and this array is refreshed only by Save.
	/// </summary>
	[System.Xml.Serialization.XmlElement("InventoryDataItem", IsNullable=true)]
	public InventoryDataItem[] Item 
	{
		get { return itemField; }
		set { itemField = value; }
	}
	
	// singleton data structure accessor with init
	public static InventoryData pInstance 
	{
		get 
		{ 
			// Only starts the request and returns whatever mInstance holds now, which is null
			// until the handler has run.
			if( !pIsReady )
			{
				Init(); 
			}
			return mInstance;
		}
	}
	
	public static bool pIsReady 
	{
		// True once an instance exists, whether it came from the service or from InitDefault.
		get { return( (mInstance != null) ); } 
	}
	
	// called to initialize the data structure
	public static void Init()
	{
		if( !mInitialized )
		{
			mInitialized = true;
			// The same handler receives the responses to both GET and SET calls, but it only
			// processes GET_INVENTORY.
			WsWebService.GetInventoryData( ServiceEventHandler, null );	
		}
	}
	
	// create a default data structure
	public static void InitDefault()
	{
		// Leaves the category dictionary untouched.
		mInstance = new InventoryData();
		mInstance.Item = null;
	}
	
	// save the data structure to web service
	public static void Save()
	{
		// Before an instance exists nothing is sent, so edits made to the dictionary before the
		// load completes are not saved here.
		if ( pIsReady )
		{
			List<InventoryDataItem> items = new List<InventoryDataItem>();
			
			// gather items from all categories
			foreach ( List<InventoryDataItem> cat in mInventory.Values )
			{
				// Items are gathered category by category in dictionary enumeration order, and
				// within each category in list order.
				items.AddRange( cat );	
			}
			
			// convert to array
			mInstance.Item = items.ToArray();
			
			// The response to this SET call also reaches ServiceEventHandler, where it is ignored
			// because its type is not GET_INVENTORY.
			WsWebService.SetInventoryData( mInstance, ServiceEventHandler, null );
		}
	}
	
	// handles the web service response for inventory data and sorts the items by category
	private static void ServiceEventHandler( WsServiceType inType, WsServiceEvent inEvent, float inProgress, object inObject, object inUserData )
	{
		Debug.Log(":::::::::::::::::::::::: INVENTORY DATA WEB SERVICE CALL RESPONSE TYPE: " + inType.ToString() + ", EVENT: " + inEvent.ToString() );

		if ( inType == WsServiceType.GET_INVENTORY )
		{
			switch( inEvent )
			{
				case WsServiceEvent.COMPLETE:
					
					mInstance = (InventoryData)inObject;
				
					if ( mInstance != null )
					{
						if ( mInstance.Item != null )
						{
							// sort inventory items by category
							for ( int i = 0; i < mInstance.Item.Length; ++i )
							{
								// Received items are appended to any lists already in the
								// dictionary without clearing them. Two entries with the same name
								// stay separate, and FindItem only ever sees the first one.
								int category = GetCategory( mInstance.Item[i].Name );
								
								List<InventoryDataItem> list;
								
								if ( mInventory.ContainsKey( category ) )
								{
									list = mInventory[category];
								}
								else
								{
									list = new List<InventoryDataItem>();
									mInventory[category] = list;
								}
								
								list.Add( mInstance.Item[i] );
							}
						}
					}
					else 
					{
						Debug.Log("WEB SERVICE CALL GetInventoryData RETURNED NO DATA!!!");
						// With no data the instance has a null Item array, so the inventory stays
						// as it was.
						InitDefault();
					}
					break;
				
				case WsServiceEvent.ERROR:
					Debug.LogError("WEB SERVICE CALL GetInventoryData FAILED!!!");
					InitDefault();
					break;
			}
		}
	}

	// get items by category
	public static InventoryDataItem[] GetItems( int category )
	{
		if ( mInventory.ContainsKey( category ) )
		{
			List<InventoryDataItem> list = mInventory[category];
			// ToArray returns a new array, so resizing it does not change the inventory, but the
			// item objects are shared. An unknown category returns null rather than an empty
			// array.
			return list.ToArray();
		}
		
		return null;
	}
	
	public static int GetQuantity( string itemName )
	{
		List<InventoryDataItem> list;
		int idx = FindItem( itemName, out list );
		if ( idx != -1 )
		{
			return list[idx].Quantity;
		}
		
		return 0;
	}
	
	public static int GetCategory( string itemName )
	{
		// The category is the tfCategoryID value of the item's entry in the tsInventory listing.
		// An unknown name logs an error and returns 0, so all unknown items share category 0.
		UtData valData = CoGlobalListing.GetValueByObjectNsName<UtData>( "tsInventory", itemName );
		if ( valData != null )
		{
			return (int)valData.GetValue<uint>( null, "tfCategoryID", 0 );
		}
		else
		{
			Debug.LogError( "ERROR: ITEM DATA NOT FOUND FOR: " + itemName );		
		}
		return 0;
	}
	
	public static int GetSubCategory( string itemName )
	{
		UtData valData = CoGlobalListing.GetValueByObjectNsName<UtData>( "tsInventory", itemName );
		if ( valData != null )
		{
			return (int)valData.GetValue<uint>( null, "tfSubCategoryID", 0 );
		}
		else
		{
			Debug.LogError( "ERROR: ITEM DATA NOT FOUND FOR: " + itemName );		
		}
		return 0;
	}
	
	public static string GetIcon( string itemName )
	{
		UtData valData = CoGlobalListing.GetValueByObjectNsName<UtData>( "tsInventory", itemName );
		// Falls back to the item name when there is no listing entry or no icon value.
		string icon = (valData != null)? valData.GetValue<string>( null, "tfInvIcon", 0 ) : null;
		return (icon != null)? icon : itemName;
	}
	
	public static string GetDragObject( string itemName )
	{
		// A null or empty result also falls back to the item name.
		string dragObj = CoGlobalListing.GetValueByObjectNsName<string>( "tfDragObjectNsName", itemName );
		return (dragObj != null && dragObj != "")? dragObj : itemName;
	}
	
	public static string GetMusicName( string itemName )
	{
		UtData valData = CoGlobalListing.GetValueByObjectNsName<UtData>( "tsMusic", itemName );
		return valData.GetValue<string>( null, "tfMusicNsName", 0 );
	}
	
	public static int AddItem( string itemName )
	{
		return AddItemAt( itemName, 0 );
	}
	
	/// <summary>
	/// Places the item at position idx of its category list. For an existing item the quantity goes
	/// up by one, it moves to idx, and idx is returned. For a new item an entry with quantity 1 is
	/// inserted at idx and -1 is returned. Example: [A(2), B(1)] with AddItemAt("B", 0) gives
	/// [B(2), A(2)] and returns 0; AddItemAt("C", 0) then gives [C(1), B(2), A(2)] and returns -1.
	/// </summary>
	public static int AddItemAt( string itemName, int idx )
	{
		List<InventoryDataItem> list;
		int itemIdx = FindItem( itemName, out list );
		
		if ( itemIdx != -1 )
		{
			list[itemIdx].Quantity += 1;
			if ( itemIdx != idx )
			{
				// move item to the requested position
				InventoryDataItem item = list[itemIdx];
				// Removing first shortens the list, so for a move idx must be at most Count - 1 of
				// the original list, or Insert throws ArgumentOutOfRangeException.
				list.RemoveAt( itemIdx );
				list.Insert( idx, item );
			}
			return idx;
		}
		else
		{
			int category = GetCategory( itemName );
			
			if ( mInventory.ContainsKey( category ) )
			{
				list = mInventory[category];
			}
			else
			{
				list = new List<InventoryDataItem>();
				mInventory[category] = list;
			}
			
			InventoryDataItem item = new InventoryDataItem();
			item.Name = itemName;
			item.Quantity = 1;
			
			list.Insert( idx, item );
		}
		return itemIdx;
	}
	
	public static int RemoveItem( string itemName )
	{
		List<InventoryDataItem> list;
		int idx = FindItem( itemName, out list );
		if ( idx != -1 )
		{
			// Returns the quantity left after taking one, and removes the entry at zero or below.
			// Example: a quantity of 1 returns 0 and the entry is gone; -1 means the item was not
			// found.
			int qty = --list[idx].Quantity;
			if ( list[idx].Quantity <= 0 )
			{
				list.RemoveAt( idx );
			}
			return qty;
		}
		return -1;
	}
	
	public static int FindItem( string itemName )
	{
		List<InventoryDataItem> list;
		return FindItem( itemName, out list );
	}
	
	/// <summary>
	/// list is set to the category's list whenever that category exists, even when the name is
	/// absent; it is null only when the category has no list. The search is a linear, exact-name
	/// match that returns the first hit.
	/// </summary>
	public static int FindItem( string itemName, out List<InventoryDataItem> list )
	{
		List<InventoryDataItem> myList = null;
		list = null;

		int category = GetCategory( itemName );
		
		if ( mInventory.ContainsKey( category ) )
		{
			list = myList = mInventory[category];
			for ( int i = 0; i < myList.Count; ++i )
			{
				if ( myList[i].Name == itemName )
				{
					return i;
				}
			}
		}
	
		return -1;
	}
	
	public static void Clear()
	{
		// Only the dictionary is replaced. mInstance, its Item array and mInitialized are kept, so
		// pInstance will not request the data again.
		mInventory = new Dictionary<int, List<InventoryDataItem>>();
	}

	private InventoryDataItem[] itemField;
}

/// <summary>
/// class InventoryDataItem
/// contains the web service data structure for a piece of inventory
/// </summary>
[System.Serializable]
public class InventoryDataItem 
{
	public InventoryDataItem() 
	{
	}
	
	[System.Xml.Serialization.XmlElement("Name", IsNullable=true)]
	public string Name 
	{
		get { return nameField; }
		set { nameField = value; }
	}
	
	/// <summary>
	/// A non-nullable int, so an item without a Quantity element reads as 0.
	/// </summary>
	[System.Xml.Serialization.XmlElement("Quantity", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
	public int Quantity 
	{
		get { return quantityField; }
		set { quantityField = value; }
	}
	
	private string nameField;
	private int quantityField;
}

/// <summary>
/// class MasteryDataLesson
/// contains the web service data structure for lesson mastery completion
/// </summary>
[System.Serializable]
public class MasteryDataLesson 
{
	public MasteryDataLesson() 
	{
	}
	
	/// <summary>
	/// Unqualified elements named after the property, ActivityId and LessonId.
	/// </summary>
	[System.Xml.Serialization.XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
	public int ActivityId {
		get { return activityIdField; }
		set { activityIdField = value; }
	}
	
	[System.Xml.Serialization.XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
	public int LessonId {
		get { return lessonIdField; }
		set { lessonIdField = value; }
	}

	private int activityIdField;
	private int lessonIdField;
}

/// <summary>
/// class PresentData
/// contains the web service data structure for present shelf index
/// </summary>
[System.Serializable]
public class PresentData 
{
	public PresentData() 
	{
	}
	
	[System.Xml.Serialization.XmlElement("PresentIndex", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
	public int Index 
	{
		get { return indexField; }
		set { indexField = value; }
	}
	
	/// <summary>
	/// The static members below follow the same one-request singleton pattern as InventoryData, but
	/// InitDefault is private.
	/// </summary>
	private int indexField;
	
	// static interface
	private static PresentData mInstance = null;
	private static bool mInitialized = false;
	
	// singleton data structure accessor with init
	public static PresentData pInstance 
	{
		get 
		{ 
			if( !pIsReady )
			{
				Init(); 
			}
			return mInstance;
		}
	}

	public static bool pIsReady 
	{
		get { return( (mInstance != null) ); } 
	}
	
	// called to initialize the data structure
	public static void Init()
	{
		if( !mInitialized )
		{
			mInitialized = true;
			WsWebService.GetPresentData( ServiceEventHandler, null );	
		}
	}

	// create a default data structure
	private static void InitDefault()
	{
		mInstance = new PresentData();
		// The default shelf index is 0.
		mInstance.Index = 0;
	}
	
	// save the data structure to web service
	public static void Save()
	{
		if ( pIsReady )
		{
			// Sends mInstance itself. Its response is ignored by the handler, which only acts on
			// GET_PRESENT_INDEX.
			WsWebService.SetPresentData( mInstance, ServiceEventHandler, null );
		}
	}
	
	// handles the web service response for present data
	private static void ServiceEventHandler( WsServiceType inType, WsServiceEvent inEvent, float inProgress, object inObject, object inUserData )
	{
		Debug.Log(":::::::::::::::::::::::: PRESENT DATA WEB SERVICE CALL RESPONSE TYPE: " + inType.ToString() + ", EVENT: " + inEvent.ToString() );

		if ( inType == WsServiceType.GET_PRESENT_INDEX )
		{
			switch( inEvent )
			{
				case WsServiceEvent.COMPLETE:
					
					// The received object becomes the instance as is; no copying or sorting is
					// needed here.
					mInstance = (PresentData)inObject;
				
					if ( mInstance == null )
					{
						Debug.Log("WEB SERVICE CALL GetPresentData RETURNED NO DATA!!!");
						InitDefault();
					}
					break;
				
				case WsServiceEvent.ERROR:
					Debug.LogError("WEB SERVICE CALL GetPresentData FAILED!!!");
					InitDefault();
					break;
			}
		}
	}
}
