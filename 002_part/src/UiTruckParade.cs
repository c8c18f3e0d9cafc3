/*
 * Routes button input to a truck parade: clicks cycle cameras, play a random horn or stop the
 * parade, pressing the gas button holds the pedal down, and each frame a left mouse release lets
 * it up. Both non-serialized references must be assigned in code before these handlers run.
 */
using UnityEngine;

public class UiTruckParade : UiInterface
{
	public AudioClip[]		_HornSounds;
	public AudioClip 		_GasSound;

	[System.NonSerialized]
	public TruckParadeManager mTruckManager;
	[System.NonSerialized]
	public TruckParade mTruckParadeComponent;
	

    public override void ProcessClicked(UiItem item)
    {
        base.ProcessClicked(item);

        Debug.Log("item name: " + item.GetName());

        string itemName = item.GetName();

		switch ( itemName )
		{
			case "CamerasBtn": 
				mTruckManager.CycleCameras();
				break;

			case "HornBtn":
				// The integer Random.Range excludes its upper bound, so with three clips the index
				// is 0, 1 or 2.
				int randomSoundIdx = Random.Range(0, _HornSounds.Length);
				SnChannel.Play(_HornSounds[randomSoundIdx], "SFX_Pool", true);
				break;

			case "StopBtn":
				mTruckManager.StopParade();
				break;
		}     
    }
	
	
	public override void ProcessMouseDown(UiItem item)
	{
        base.ProcessMouseDown(item);
		
    	string itemName = item.GetName();

        switch (itemName)
        {
			case "GasBtn": 
				mTruckParadeComponent.GasPedalDown();

				SnIChannel channel = SnChannel.FindChannel("SFX_Pool", "SFXChannel");
				// Starts the gas sound only when the looked-up channel is idle, so repeated
				// presses don't restart it.
				if ( channel.pIsPlaying == false )
				{
					SnChannel.Play(_GasSound, "SFX_Pool", true);
				}
				break;
        }
	}
	
	
	public override void Update()
	{
		base.Update();
		
		// Checks the mouse release globally rather than per item, so the pedal comes up wherever
		// the pointer is released.
		if ( Input.GetMouseButtonUp(0) && mTruckParadeComponent != null &&
			 mTruckParadeComponent.IsGasPedalDown() )
		{
			mTruckParadeComponent.GasPedalUp();
		}
    }
}
