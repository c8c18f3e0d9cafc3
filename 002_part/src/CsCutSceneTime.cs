using UnityEngine;

/// <summary>
/// One keyframe on an actor's track. In order, it applies the sound action, transform, on/off
/// state, animation, camera and light.
/// </summary>
[System.Serializable]
public class CsCutSceneTime
{
	public float _Time = 0.0f;						// numbers are relative to zero
	public CsCutSceneAction _Action;
	public CsCutSceneAnimation _Animation = null;			// track of character(s) active animation
	public CsCutSceneTransform _Transform = null; 			// ultimatly correlates to track
	public CsCutSceneLight _LightSettings = null;			// activle light settings to to a light object
	public AudioClip _Sound = null;							// active sound at start time
	public SnSettings _SoundSettings = null;				// sound settings at start

	public CsCutSceneTime()
	{
		// nothing
	}
	
	/// <summary>
	/// Deep copy: animation, transform, light and sound settings become new objects, while clips
	/// are shared.
	/// </summary>
	public CsCutSceneTime(CsCutSceneTime src)
	{
		src.CopyTo(this);
	}

	public void CopyTo(CsCutSceneTime dst)
	{
		dst._Time = _Time;
		dst._Action = _Action;
		
		// Every sub-object of the source must be non-null, or the copy throws.
		dst._Animation = new CsCutSceneAnimation();
		_Animation.CopyTo(dst._Animation);
		
		dst._Transform = new CsCutSceneTransform();
		_Transform.CopyTo(dst._Transform);
		
		dst._LightSettings = new CsCutSceneLight();
		_LightSettings.CopyTo(dst._LightSettings);
		
		dst._Sound = _Sound;
		// SnSettings is copied field by field, so a field added to SnSettings needs a line here
		// too.
		dst._SoundSettings = new SnSettings();
		dst._SoundSettings._Channel = _SoundSettings._Channel;
		dst._SoundSettings._Pool = _SoundSettings._Pool;
		dst._SoundSettings._Priority = _SoundSettings._Priority;
		dst._SoundSettings._Volume = _SoundSettings._Volume;
		dst._SoundSettings._Pitch = _SoundSettings._Pitch;
		dst._SoundSettings._MinVolume = _SoundSettings._MinVolume;
		dst._SoundSettings._MaxVolume = _SoundSettings._MaxVolume;
		dst._SoundSettings._RolloffFactor = _SoundSettings._RolloffFactor;
		dst._SoundSettings._RolloffBegin = _SoundSettings._RolloffBegin;
		dst._SoundSettings._RolloffEnd = _SoundSettings._RolloffEnd;
		dst._SoundSettings._UseRolloffDistance = _SoundSettings._UseRolloffDistance;
		dst._SoundSettings._Loop = _SoundSettings._Loop;
		dst._SoundSettings._ReleaseOnStop = _SoundSettings._ReleaseOnStop;
		dst._SoundSettings._FollowListener = _SoundSettings._FollowListener;
		dst._SoundSettings._EventTarget = _SoundSettings._EventTarget;
	}
	
	public void Execute(CsCutSceneActor actor, int index)
	{
		Debug.Log("time executed index = "+index);
		
		// set sound stuff if there is a sound
		if (_Sound != null)
		{
			// if atime is on, add sound
			if (_Action == CsCutSceneAction.ON)
			{
				actor._SndChannel = SnChannel.Play(_Sound, _SoundSettings, true);
			}
			else if (_Action == CsCutSceneAction.OFF)
			{
				if (actor._SndChannel != null)
				{
					actor._SndChannel.Stop();
					actor._SndChannel = null;
				}
			}
			else if (_Action == CsCutSceneAction.PAUSE)
			{
				if (actor._SndChannel != null)
				{
					actor._SndChannel.Pause();
				}
			}
			else if (_Action == CsCutSceneAction.RESUME)
			{
				if (actor._SndChannel != null)
				{
					actor._SndChannel.Play();
				}
			}
		}
		
		// make sure there is an actor object to control
		if (actor._Actor == null)
			return;

		// The transform is set before an ON action switches the object on.
		_Transform.Execute(actor, index);		// set the xform
	
		// this should only set the actors on/off combined with the sounds on/off also
		if (_Action == CsCutSceneAction.ON)
		{
			actor._Actor.SetActiveRecursively(true);
		}
		else if (_Action == CsCutSceneAction.OFF)
		{
			actor._Actor.SetActiveRecursively(false);
		}
		
		// Animation runs after the on/off change.
		_Animation.Execute(actor, index);		// set the anim

		// if object is a camera- tell the cutscene to set new camera during playing
		if (actor._Actor.camera != null)
		{
			Debug.Log(" actor is camera name = "+actor._Actor.name);
			
			if (actor.mCutScene == null)
				Debug.LogWarning("Starting cuscene iis null for actor "+actor._Actor.name);
					
			// ON makes this camera actor the cutscene camera, and OFF clears it.
			else if (_Action == CsCutSceneAction.ON)
			{
				actor.mCutScene.SetCamera(actor._Actor);			// set camera
			}
			else if (_Action == CsCutSceneAction.OFF)
			{
				actor.mCutScene.SetCamera(null);					// clear camera
			}
		}
		
		// Light runs last and does nothing for actors without a Light.
		_LightSettings.Execute(actor, index);	// set the light
	}
}
