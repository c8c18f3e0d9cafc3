using UnityEngine;

/// <summary>
/// class HouseData
/// contains the web service data structure of the player's house: the chosen piece of each house
/// part
/// </summary>
[System.Serializable]
public class HouseData
{
	public HouseData()
	{
	}

	[System.Xml.Serialization.XmlElement("Part", IsNullable=true)]
	public HouseDataPart[] Part
	{
		get { return partField; }
		set { partField = value; }
	}

	private HouseDataPart[] partField;

	// static interface
	private static HouseData mInstance = null;

	/// <summary>
	/// Gets the house data and hands it to inMessageObject's OnHouseDataReady(HouseData).
	/// </summary>
	public static void Init(GameObject inMessageObject)
	{
		WsWebService.GetHouseData(ServiceEventHandler, inMessageObject);
	}

	// save the data structure to web service
	public static void Save()
	{
		if (mInstance != null)
		{
			WsWebService.SetHouseData(mInstance, ServiceEventHandler, null);
		}
	}

	// handles the web service response for house data
	private static void ServiceEventHandler(WsServiceType inType, WsServiceEvent inEvent, float inProgress, object inObject, object inUserData)
	{
		if (inType == WsServiceType.GET_HOUSE)
		{
			mInstance = inObject as HouseData;
			if (mInstance == null)
			{
				mInstance = new HouseData();
			}

			GameObject messageObject = inUserData as GameObject;
			if (messageObject != null)
			{
				messageObject.SendMessage("OnHouseDataReady", mInstance, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// The piece chosen for the part, or inDefault when the house has none for it.
	/// </summary>
	public string FindPart(HousePartType inPartType, string inDefault)
	{
		if (Part != null)
		{
			string partType = inPartType.ToString();
			foreach (HouseDataPart part in Part)
			{
				if (part != null && part.PartTypes == partType)
				{
					return part.PartNames;
				}
			}
		}
		return inDefault;
	}
}
