using UnityEngine;

/// <summary>
/// class PetData
/// contains the web service data structure of a set of pets: the pets of the pet house, or the
/// one pet that goes with the player (the current pet)
/// </summary>
[System.Serializable]
public class PetData
{
	public PetData()
	{
	}

	[System.Xml.Serialization.XmlElement("Pet", IsNullable=true)]
	public PetDataPet[] Pet
	{
		get { return petField; }
		set { petField = value; }
	}

	private PetDataPet[] petField;

	// static interface
	private static PetData mPets = null;

	/// <summary>
	/// The pet with this model and skin, or null.
	/// </summary>
	public PetDataPet FindMatch(string inGeometry, string inTexture)
	{
		if (Pet != null)
		{
			foreach (PetDataPet pet in Pet)
			{
				if (pet != null && pet.Geometry == inGeometry && pet.Texture == inTexture)
				{
					return pet;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Hands the current pet to inMessageObject's OnCurPetDataLoaded(PetDataPet); without a
	/// current pet it gets an empty record (Geometry "").
	/// </summary>
	public static void InitCurrent(GameObject inMessageObject)
	{
		WsWebService.GetCurrentPetData(ServiceEventHandler, inMessageObject);
	}

	/// <summary>
	/// Hands the pets of the pet house to inMessageObject's OnPetDataLoaded(PetData).
	/// </summary>
	public static void InitPets(GameObject inMessageObject)
	{
		WsWebService.GetPetData(ServiceEventHandler, inMessageObject);
	}

	/// <summary>
	/// Saves the pets of the pet house as InitPets handed them out (changed in place), then calls
	/// inMessageObject's OnPetDataSaved.
	/// </summary>
	public static void SavePets(GameObject inMessageObject)
	{
		if (mPets == null)
		{
			Debug.LogError("ERROR: PetData.SavePets called before InitPets");
			return;
		}
		WsWebService.SetPetData(mPets, ServiceEventHandler, inMessageObject);
	}

	// handles the web service responses for pet data
	private static void ServiceEventHandler(WsServiceType inType, WsServiceEvent inEvent, float inProgress, object inObject, object inUserData)
	{
		GameObject messageObject = inUserData as GameObject;
		switch (inType)
		{
			case WsServiceType.GET_CURRENT_PET:
				PetData current = inObject as PetData;
				PetDataPet pet = (current != null && current.Pet != null && current.Pet.Length > 0) ? current.Pet[0] : null;
				if (pet == null)
				{
					pet = new PetDataPet();
				}
				if (messageObject != null)
				{
					messageObject.SendMessage("OnCurPetDataLoaded", pet, SendMessageOptions.DontRequireReceiver);
				}
				break;

			case WsServiceType.GET_ADOPTED_PET:
				mPets = inObject as PetData;
				if (mPets == null)
				{
					mPets = new PetData();
				}
				if (messageObject != null)
				{
					messageObject.SendMessage("OnPetDataLoaded", mPets, SendMessageOptions.DontRequireReceiver);
				}
				break;

			case WsServiceType.SET_ADOPTED_PET:
				if (messageObject != null)
				{
					messageObject.SendMessage("OnPetDataSaved", SendMessageOptions.DontRequireReceiver);
				}
				break;
		}
	}
}
