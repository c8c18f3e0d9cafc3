/*
 * Applies a cut-scene light key to an actor's light, handling color and intensity separately. A
 * snapped value is set at once and both actor indexes are cleared to -1; otherwise this key's
 * index is stored for later lookup.
 */
using UnityEngine;

[System.Serializable]
public class CsCutSceneLight
{
	public bool _Snap = false;
	public bool _UseColor = false;
	public Color _Color = Color.white;
	public bool _UseIntensity = false;
	public float _Intensity = 1.0f;
	
	public void CopyTo(CsCutSceneLight dst)
	{
		dst._Snap = _Snap;
		dst._UseColor = _UseColor;
		dst._Color = _Color;
		dst._UseIntensity = _UseIntensity;
		dst._Intensity = _Intensity;
	}
	
	public void Execute(CsCutSceneActor actor, int idx)
	{
		// Actors without a Light component ignore light keys entirely.
		if (actor._Actor.light == null)
			return;
		
		Debug.Log("light executed index = "+idx);
		
		if (_UseColor == true)
		{
			// Snap overwrites the color immediately and drops any blend toward a stored key.
			if (_Snap == true)
			{
				actor.mLightColIdx = -1;
				actor._Actor.light.color = _Color;
				actor.mNextLightColIdx = -1;
			}
			else
			{
				actor.mLightColIdx = idx;
				actor.mNextLightColIdx = -2;	// go by idx, looked up in time list
			}
		}

		if (_UseIntensity == true)
		{
			if (_Snap == true)
			{
				actor._Actor.light.intensity = _Intensity;
				actor.mLightIntIdx = -1;
				actor.mNextLightIntIdx = -1;
			}
			else
			{
				actor.mLightIntIdx = idx;
				actor.mNextLightIntIdx = -2;	// go by idx, looked up in time list
			}
		}
	}	
}
