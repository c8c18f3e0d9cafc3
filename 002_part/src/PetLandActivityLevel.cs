/*
 * Holds an activity back until the current pet is ready. Start calls PetData.InitCurrent with this
 * object. When OnCurPetDataLoaded receives data with geometry it sets up PsPet; otherwise it
 * records that no pet exists. Update then enables _ActivityPrefabObject once, when the pet reports
 * ready or there is no pet.
 */
using UnityEngine;

public class PetLandActivityLevel : MonoBehaviour
{
	public GameObject			_ActivityPrefabObject;
	public Transform			_PetMarkerPrefab;
	public Pet_Bundle_Type		_Pet_Bundle_Type;

	private bool				mInitialized = false;
    private    bool             mbPetExists = true;

	void Start() 
	{
		PetData.InitCurrent(gameObject);
		SnChannel.SetGlobalVolumeReduction("VO_Pool","VOChannel", 0.8f);
	}

	public void OnCurPetDataLoaded(PetDataPet pd)
	{
        if (pd.Geometry.Length > 0)
        {
            PsPet.SetGlobalBundleType(_Pet_Bundle_Type);
            PsPet.Init(_PetMarkerPrefab, pd);
        }
        else
        {
            mbPetExists = false;
        }
	}

    void Update() 
	{
		if(!mInitialized)
		{
            if (!mbPetExists || PsPet.mIsReady)
			{
				mInitialized = true;
				_ActivityPrefabObject.active = true;
			}
		}
	}
}
