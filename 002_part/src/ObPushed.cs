/*
 * On OnPushed, spawns each particle effect prefab at this object, parented to it, and plays _Sound
 * if one is assigned.
 */
using UnityEngine;

public class ObPushed : MonoBehaviour 
{
	public AudioClip _Sound;
	
	public Transform[] _ParticleEffect;
	
	void OnPushed(GameObject go)
	{
		foreach (Transform trans in _ParticleEffect)
		{
			Transform particleSystem = (Transform)Instantiate(trans, transform.position, transform.rotation);
			particleSystem.parent = transform;
		}
		
		if(_Sound)
		{
    		SnChannel.Play(_Sound);
		}
	}
}
