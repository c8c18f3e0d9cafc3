/*
 * Turns on the scene's global fog with this component's color, density and ambient light, first
 * saving the previous render settings so Restore can put them back.
 */
using UnityEngine;

public class GrFog : MonoBehaviour
{
	public Color _fogColor;
	public float _fogDensity;
	public Color _ambientLight;
	
	private bool old_fog;
	private Color old_fogColor;
	private float old_fogDensity;
	private Color old_ambientLight;
		
	public void Activate()
	{
		// Call Activate before Restore; each Activate overwrites the saved values.
		old_fog = RenderSettings.fog;
		old_fogColor = RenderSettings.fogColor;
		old_fogDensity = RenderSettings.fogDensity;
		old_ambientLight = RenderSettings.ambientLight;
		
		RenderSettings.fog = true;
		RenderSettings.fogColor = _fogColor;
		RenderSettings.fogDensity = _fogDensity;
		RenderSettings.ambientLight = _ambientLight;
	}

    public void Restore()
	{
		RenderSettings.fog = old_fog;
		RenderSettings.fogColor = old_fogColor;
		RenderSettings.fogDensity = old_fogDensity;
		RenderSettings.ambientLight = old_ambientLight;
	}
}
