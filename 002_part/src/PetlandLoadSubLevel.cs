/*
 * Loads the named sublevel through RsResourceManager each time this object is enabled.
 */
using UnityEngine;

public class PetlandLoadSubLevel : MonoBehaviour 
{
	public string 		_Sublevel;

	public void OnEnable()
	{
		Debug.Log("Load PetStage sublevel: " + _Sublevel);
		Debug.Log("gameObject.name: " + gameObject.name);
		RsResourceManager.LoadLevel(_Sublevel);
	}
}
