/*
 * Opens a gate with an animation when the player's avatar comes within _Distance while the toolbar
 * is active, and plays it backwards to close once the avatar leaves. A four-state machine (closed,
 * opening, open, closing) advances each frame. A reversal mid-animation only flips the playback
 * speed, so the gate turns back from its current position. The collider is a trigger from the
 * start of opening until fully closed, letting the avatar pass through.
 */
using UnityEngine;

public class ObAvatarGate : MonoBehaviour {	
	
	public AudioClip _Sound;
	
	private GateState	mState;
	
	public float _Distance = 4.5f;
	
	void Awake()
	{
		mState = GateState.CLOSED;
	}
	
	void Update()
	{
		if ((AvAvatar.pObject != null) && (AvAvatar.pToolbar != null)) 
		{
		    Vector3 diff = AvAvatar.pObject.transform.position - transform.position;
			if (diff.magnitude <= _Distance)
			{
				// Avatar is close enought to open the door
				if (mState == GateState.CLOSED && AvAvatar.pToolbar.active)
				{	
					// Play opening animation
					animation.Play("Open");
					animation["Open"].speed = 1.0f;
					animation["Open"].wrapMode = WrapMode.ClampForever;
					mState = GateState.OPENING;

                    if (_Sound)
                    {					
					    SnIChannel ch = SnChannel.Play(_Sound);		
					    ch.pTransform.position = transform.position;
                    }

                    if (collider)
                        collider.isTrigger = true;
				}
				else if (mState == GateState.CLOSING)
				{
					// Play opening animation
					animation["Open"].speed = 1.0f;
					animation["Open"].wrapMode = WrapMode.ClampForever;
					mState = GateState.OPENING;
				}
				else if (mState == GateState.OPENING)
				{
					// normalizedTime can pass 1 only because ClampForever keeps the clip time
					// advancing past its end.
					if (animation["Open"].normalizedTime > 1.0f)
						mState = GateState.OPEN;
				}
			}
			else
			{
				// Avatar is outside range, so close the door
				if (mState == GateState.OPEN)
				{					
					// Reverse the play head
					animation["Open"].speed = -1.0f;
					// Rewinding to the end before playing at speed -1 makes the clip run from
					// fully open back to closed.
					animation["Open"].normalizedTime = 1.0f;
					animation["Open"].wrapMode = WrapMode.Once;
					animation.Play("Open");
					
					mState = GateState.CLOSING;
				}
				else if (mState == GateState.OPENING)
				{
					// Play closing animation
					animation["Open"].wrapMode = WrapMode.Once;
					animation["Open"].speed = -1.0f;
					mState = GateState.CLOSING;
				}
				else if (mState == GateState.CLOSING)
				{
					// Find end of animation
					if (animation["Open"].normalizedTime < 0.0f)
					{
						mState = GateState.CLOSED;
						animation.Play("Still");
                        if (collider)
                            collider.isTrigger = false;
					}
				}	
			}
		}
	}

}
