/*
 * Plays one cut-scene animation key on an actor. For the avatar, the named animation is played
 * through AvAvatar. Other actors cross-fade over 0.5 seconds to the assigned clip if there is one,
 * otherwise to the named state.
 */
using UnityEngine;

[System.Serializable]
public class CsCutSceneAnimation
{
	public string _Name = "";
	public AnimationClip _Clip = null;
	public WrapMode _WrapMode;
	public float _Speed = 1.0f;
	
	public void CopyTo(CsCutSceneAnimation dst)
	{
		dst._Clip = _Clip;
		dst._Name = _Name;
		dst._WrapMode = _WrapMode;
		dst._Speed = _Speed;
	}
	
	public void Execute(CsCutSceneActor actor, int idx)
	{
		if (actor.mIsAvatar)
		{
			AvAvatar.PlayAnim(_Name);
			return;
		}
		
		if (actor._Actor.animation == null)
			return;
		
		Debug.Log("animation executed index = "+idx);
		
		// if clip is not null, use clip instead of named animation
		if (actor._Actor.animation != null)
		{
			// With no clip and an empty name, nothing plays.
			if (_Clip == null)
			{
				if (_Name.Length > 0)
				{
					actor._Actor.animation.wrapMode = _WrapMode;
					if (actor._Actor.animation[_Name] == null)
					{
						Debug.LogError("Animation ["+_Name+"] not found on object "+actor._Actor.name);
					}
					else
					{
						// A speed of zero or less leaves the state's current speed unchanged.
						if (_Speed > 0.0f)
							actor._Actor.animation[_Name].speed = _Speed;
						actor._Actor.animation.CrossFade( _Name, 0.5f );
					}
				}
			}
			else
			{
				actor._Actor.animation.wrapMode = _WrapMode;
				actor._Actor.animation.clip = _Clip;
				if (_Speed > 0.0f)
					actor._Actor.animation[_Clip.name].speed = _Speed;
				actor._Actor.animation.CrossFade( _Clip.name, 0.5f );
			}
		}
	}

}
