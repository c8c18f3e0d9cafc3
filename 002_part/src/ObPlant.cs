/*
 * Drives a plant's animation once. If "Grow" is already playing on the first frame, it waits for
 * it to finish, plays "Bloom", then loops "Idle"; otherwise it goes straight to looping "Idle".
 * Once idle it does nothing more.
 */
using UnityEngine;


public class ObPlant : MonoBehaviour 
{
	private PlantState mPlantState = PlantState.NONE;
	
	void Update()
	{
		switch (mPlantState)
		{
		case PlantState.NONE :
			if (animation.IsPlaying("Grow"))
			{
				mPlantState = PlantState.GROW;
			}
			else
			{
				animation.Play("Idle");
				animation.wrapMode = WrapMode.Loop;
				mPlantState = PlantState.IDLE;
			}
			break;
		case PlantState.GROW :
			if (!animation.IsPlaying("Grow"))
			{
				animation.Play("Bloom");
				mPlantState = PlantState.BLOOM;
			}
			break;
		case PlantState.BLOOM :
			if (!animation.IsPlaying("Bloom"))
			{
				animation.Play("Idle");
				animation.wrapMode = WrapMode.Loop;
				mPlantState = PlantState.IDLE;
			}
			break;
		default :
			break;
		}
		
	}
}
