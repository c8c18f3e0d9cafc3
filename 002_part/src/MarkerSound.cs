using UnityEngine;

// Plays a looping sound while the canoe is near a marker on the route.

public class MarkerSound : MonoBehaviour 
{
	public GameObject 		_PfCanoe;
	public AudioClip		_SoundClip;		

	// Distance when the sound start and stop playing, might have to take in a variable for how big the marker area is.
	private int 		m_nDistance = 30;
	
	// state of each marker sound
	private MarkerSoundState 		m_eMarkerSoundState = MarkerSoundState.Finished;
	private CanoePosInMarker 		m_eCanoePosState = CanoePosInMarker.BorderOut;

	private enum CanoePosInMarker
	{
		BorderIn = 0,
		BorderOut
	}

	private enum MarkerSoundState
	{
		Start = 0,
		Playing,
		Finished
	}

	// Use this for initialization
	void Start () 
	{
		// the loaded object can't be reached by SetActiveRecursively, so find it by name
		_PfCanoe = GameObject.Find( "PfCanoe" );
	}

	
	// Update is called once per frame
	void Update () 
	{
		// If the canoe is within this range play the loop file
		if ( _PfCanoe.transform.position.z < this.gameObject.transform.position.z + m_nDistance && _PfCanoe.transform.position.z > this.gameObject.transform.position.z - m_nDistance  )
		{
			// The state pair makes the clip start once per entry into the ±30 z window, not on
			// every frame.
			if(m_eCanoePosState == CanoePosInMarker.BorderOut && m_eMarkerSoundState == MarkerSoundState.Finished)
			{
				Debug.Log("_SoundClip Name is " + _SoundClip.name);
				// An empty pool name here stops every channel, including the music and voice
				// lines.
				SnChannel.StopPool(""); // this will stop all sn channel 
				m_eCanoePosState = CanoePosInMarker.BorderIn;
				m_eMarkerSoundState = MarkerSoundState.Start;
				SnChannel.Play( _SoundClip, "", 0, false,gameObject );
				m_eMarkerSoundState = MarkerSoundState.Playing;
			}
		}
		// shutoff
		if ( _PfCanoe.transform.position.z < this.gameObject.transform.position.z - m_nDistance && m_eCanoePosState == CanoePosInMarker.BorderIn)
		{
            m_eCanoePosState = CanoePosInMarker.BorderOut;  
            SnChannel.StopPool(""); // this will stop all sn channel 
            m_eMarkerSoundState = MarkerSoundState.Finished;
        }
	}
	
	public void OnSnEnd( SnEvent snEvent )
	{
		// The clip is restarted when it ends, but only while the canoe is inside, which makes it a
		// loop.
		if ( snEvent.mClip.name == _SoundClip.name && m_eCanoePosState == CanoePosInMarker.BorderIn)
		{
			SnChannel.Play( _SoundClip, "", 0, false, gameObject );
		}
	}
}
