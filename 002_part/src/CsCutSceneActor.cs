/*
 * Drives one actor through a cut scene's timeline of keyframes. StartCutScene finds the actor by
 * name when none is assigned and a name is given, resets all tracking indices and executes the
 * first key. The owner then calls Update each frame with the elapsed time. Update executes each
 * key whose time has been reached and blends position, rotation, scale and light values between
 * the current and next key of each kind. Update returns false once the last key is reached, and
 * Uninitialize drops an actor reference that was found by name.
 */
using UnityEngine;
using System;

[Serializable]
public class CsCutSceneActor {
    public GameObject _Actor                    = null;
	public AudioClip _Sound						= null;
    public string _ActorName                    = "";
    public CsCutSceneTime[] _Times              = null;

    /// <summary>
    /// Each current/next pair holds _Times indices of the key a channel blends from and to. A
    /// current index of -1 means no key of that kind is active, so Update leaves that property
    /// alone. A next index of -2 makes Update recompute it by scanning forward.
    /// </summary>
    [NonSerialized]
    public int mPosTransformIdx         = -1;
    [NonSerialized]
    public int mNextPosTransformIdx         = -1;
    [NonSerialized]
    public int mRotTransformIdx         = -1;
    [NonSerialized]
    public int mNextRotTransformIdx         = -1;
    [NonSerialized]
    public int mSclTransformIdx         = -1;
    [NonSerialized]
    public int mNextSclTransformIdx         = -1;
    [NonSerialized]
    public int mLightIntIdx             = -1;
    [NonSerialized]
    public int mNextLightIntIdx         = -1;
    [NonSerialized]
    public int mLightColIdx             = -1;
    [NonSerialized]
    public int mNextLightColIdx         = -1;

    /// <summary>
    /// Set by StartCutScene when the actor name matches the avatar object's name.
    /// </summary>
    public bool mIsAvatar								= false;

    [NonSerialized]
	public SnIChannel _SndChannel						= null;

    /// <summary>
    /// Index of the last key executed; keys run strictly in array order.
    /// </summary>
    int mCurIndex                                       = 0;
    /// <summary>
    /// True when the actor was looked up by name, so Uninitialize clears it and the next start
    /// looks it up again.
    /// </summary>
    bool mReleaseActor                                  = false;

	[NonSerialized]
	public CsCutScene mCutScene							= null;

    /// <summary>
    /// Finds the next key after mPosTransformIdx that sets a position. If none remains, the next
    /// index equals the current one and Update holds the position fixed instead of blending. The
    /// rotation, scale and light methods below run the same scan against their own flag.
    /// </summary>
    public void UpdatePosTransformIndex() {
        mNextPosTransformIdx = mPosTransformIdx;
        for (int i = mPosTransformIdx + 1; i < _Times.Length; i++) {
            if (_Times[i]._Transform._UsePosition) {
                mNextPosTransformIdx = i;
                Debug.Log("Pos between " + mPosTransformIdx + " and " + mNextPosTransformIdx);
                break;
            }
        }
    }

    public void UpdateRotTransformIndex() {
        mNextRotTransformIdx = mRotTransformIdx;
        for (int i = mRotTransformIdx + 1; i < _Times.Length; i++) {
            if (_Times[i]._Transform._UseRotation) {
                mNextRotTransformIdx = i;
                break;
            }
        }
    }

    public void UpdateSclTransformIndex() {
        mNextSclTransformIdx = mSclTransformIdx;
        for (int i = mSclTransformIdx + 1; i < _Times.Length; i++) {
            if (_Times[i]._Transform._UseScale) {
                mNextSclTransformIdx = i;
                Debug.Log("Scale between " + mSclTransformIdx + " and " + mNextSclTransformIdx);
                break;
            }
        }
    }

    public void UpdateLightIntIndex() {
        mNextLightIntIdx = mLightIntIdx;
        for (int i = mLightIntIdx + 1; i < _Times.Length; i++) {
            if (_Times[i]._LightSettings._UseIntensity) {
                mNextLightIntIdx = i;
                Debug.Log("Light Intensity between " + mLightIntIdx + " and " + mNextLightIntIdx);
                break;
            }
        }
    }

    public void UpdateLightColIndex() {
        mNextLightColIdx = mLightColIdx;
        for (int i = mLightColIdx + 1; i < _Times.Length; i++) {
            if (_Times[i]._LightSettings._UseColor) {
                mNextLightColIdx = i;
                Debug.Log("Light Color between " + mLightColIdx + " and " + mNextLightColIdx);
                break;
            }
        }
    }

	/// <summary>
	/// Requires a non-empty _Times, since key 0 is executed unconditionally at the end.
	/// </summary>
	public void StartCutScene( CsCutScene cutScene ) {

        mReleaseActor = false;
		mCutScene = cutScene;
		
        mIsAvatar = false;

        // Resolves the actor only when none was assigned. A name matching the avatar object
        // activates the avatar and uses it; any other name is searched for in the scene.
        if(_Actor == null && _ActorName.Length > 0) {
            if(AvAvatar.pObject != null
               && _ActorName == AvAvatar.pObject.name) {

                AvAvatar.SetActive(true);
                _Actor = AvAvatar.pObject;
                mIsAvatar = true;
            } else {
                _Actor = GameObject.Find(_ActorName);
            }
            mReleaseActor = true;

            if(_Actor == null) {
                Debug.LogError("Actor [" + _ActorName + "] not found");
            } else {
                Debug.Log("Actor [" + _ActorName + "] located.");
            }
        }

		if( mCutScene == null ) {
			Debug.LogWarning( "Starting cuscene iis null for actor " + _Actor.name );
		}

        // Clears state left from an earlier run before key 0 is executed.
        mCurIndex               = 0;

        mPosTransformIdx        = -1;
        mNextPosTransformIdx    = -1;
        mRotTransformIdx        = -1;
        mNextRotTransformIdx    = -1;
        mSclTransformIdx        = -1;
        mNextSclTransformIdx    = -1;
        mLightIntIdx             = -1;
        mNextLightIntIdx         = -1;
        mLightColIdx             = -1;
        mNextLightColIdx         = -1;

        _Times[mCurIndex].Execute(this, mCurIndex);
    }

    public bool Update(float curTime)
    {
        // Already at the last key, so nothing is left to play; the end message was sent on the
        // call that reached it. A one-key timeline returns here on its first call and never sends
        // that message.
        if(mCurIndex == _Times.Length - 1)
            return false;

        // Executes every key whose time has passed, in order, so a large time step still runs each
        // key it skipped over.
        while(mCurIndex < _Times.Length - 1
              && curTime >= _Times[mCurIndex + 1]._Time)
        {
            mCurIndex++;
            _Times[mCurIndex].Execute(this, mCurIndex);
        }

        if(_Actor != null)
        {
            // A next index is recomputed only when it is flagged with -2, which keeps the forward
            // scan off the per-frame path.
            if (mNextPosTransformIdx == -2) {
                UpdatePosTransformIndex();
            }
            if (mNextRotTransformIdx == -2) {
                UpdateRotTransformIndex();
            }
            if (mNextSclTransformIdx == -2) {
                UpdateSclTransformIndex();
            }
            if (mNextLightIntIdx == -2) {
                UpdateLightIntIndex();
            }
            if (mNextLightColIdx == -2) {
                UpdateLightColIndex();
            }
            if (mPosTransformIdx != -1) {

                if (mPosTransformIdx == mNextPosTransformIdx) {
                    _Actor.transform.position = _Times[mPosTransformIdx]._Transform._Position;
                } else {
                    // The blend factor is the time elapsed since the from-key divided by the gap
                    // between the two keys. Keys at 2s and 6s with curTime 3 give (3-2)/(6-2) =
                    // 0.25. Vector3.Lerp clamps the factor to 0..1.
                    Vector3 fromPos = _Times[mPosTransformIdx]._Transform._Position;
                    Vector3 toPos = _Times[mNextPosTransformIdx]._Transform._Position;
                    float delta = (_Times[mNextPosTransformIdx]._Time - _Times[mPosTransformIdx]._Time);
                    delta = (curTime - _Times[mPosTransformIdx]._Time) / delta;

                    _Actor.transform.position = Vector3.Lerp(fromPos, toPos, delta);
                }
            }

            if (mSclTransformIdx != -1) {
                if (mSclTransformIdx == mNextSclTransformIdx) {
                    _Actor.transform.localScale = _Times[mSclTransformIdx]._Transform._Scale;
                } else {
                    Vector3 fromScl = _Times[mSclTransformIdx]._Transform._Scale;
                    Vector3 toScl = _Times[mNextSclTransformIdx]._Transform._Scale;
                    float delta = (_Times[mNextSclTransformIdx]._Time - _Times[mSclTransformIdx]._Time);
                    delta = (curTime - _Times[mSclTransformIdx]._Time) / delta;

                    _Actor.transform.localScale = Vector3.Lerp(fromScl, toScl, delta);
                    Debug.LogError("scale is " + _Actor.transform.localScale);
                }
            }

            if (mRotTransformIdx != -1) {
                // Euler angles are converted to quaternions and slerped, so the turn follows the
                // shortest arc instead of blending each angle on its own.
                Quaternion quat = Quaternion.identity;
                if (mRotTransformIdx == mNextRotTransformIdx) {
                    quat.eulerAngles = _Times[mRotTransformIdx]._Transform._Rotation;
                    _Actor.transform.rotation = quat;
                } else {
                    Vector3 fromRot = _Times[mRotTransformIdx]._Transform._Rotation;
                    Vector3 toRot = _Times[mNextRotTransformIdx]._Transform._Rotation;

                    quat.eulerAngles = fromRot;
                    Quaternion endQuat = Quaternion.identity;
                    endQuat.eulerAngles = toRot;

                    float delta = _Times[mNextRotTransformIdx]._Time - _Times[mRotTransformIdx]._Time;
                    delta = (curTime - _Times[mRotTransformIdx]._Time) / delta;

                    _Actor.transform.rotation = Quaternion.Slerp(quat, endQuat, delta);
                }
            }

            if (mLightIntIdx != -1) {

                if (mLightIntIdx == mNextLightIntIdx) {
                    // Drives the actor's Light component through the legacy light property.
                    _Actor.light.intensity = _Times[mLightIntIdx]._LightSettings._Intensity;
                } else {
                    float fromIntensity = _Times[mLightIntIdx]._LightSettings._Intensity;
                    float toIntensity = _Times[mNextLightIntIdx]._LightSettings._Intensity;
                    float delta = (_Times[mNextLightIntIdx]._Time - _Times[mLightIntIdx]._Time);
                    delta = (curTime - _Times[mLightIntIdx]._Time) / delta;
                    // The intensity blend is written out by hand rather than with a clamping Lerp,
                    // so the factor is capped at 1 here to stop at the target value.
                    if(delta > 1.0f) {
                        delta = 1.0f;
                    }

                    _Actor.light.intensity = fromIntensity * (1.0f - delta) + toIntensity * delta;
                }
            }

            if (mLightColIdx != -1) {

                if (mLightColIdx == mNextLightColIdx) {
                    _Actor.light.color = _Times[mLightColIdx]._LightSettings._Color;
                } else {
                    Color fromColor = _Times[mLightColIdx]._LightSettings._Color;
                    Color toColor = _Times[mNextLightColIdx]._LightSettings._Color;
                    float delta = (_Times[mNextLightColIdx]._Time - _Times[mLightColIdx]._Time);
                    delta = (curTime - _Times[mLightColIdx]._Time) / delta;
                    if (delta > 1.0f) {
                        delta = 1.0f;
                    }

                    _Actor.light.color = Color.Lerp(fromColor, toColor, delta);
                }
            }

        }

        // The final key was reached on this call. This notifies the cut scene's message object
        // with an ACTOR_END event carrying the actor's name, which happens once, and reports the
        // actor as done.
        if(mCurIndex == _Times.Length - 1) {
			
			if( _Actor != null ) {
                Debug.Log("actor ended, name = " + _Actor.name);

				if( mCutScene._MessageObject != null ) {
                            mCutScene._MessageObject.SendMessage("OnCutSceneMessage",
                                                       new CsCutSceneEvent(CsCutSceneEventType.ACTOR_END,
                                                                           _Actor.name),
                                             SendMessageOptions.DontRequireReceiver);
				}
			}

            return false;
		}
		
		return true;
    }

    /// <summary>
    /// Forgets only actors resolved by name in StartCutScene. The GameObject itself stays in the
    /// scene, and actors assigned in the inspector are kept.
    /// </summary>
    public void Uninitialize() {
        if(mReleaseActor) {
            if(_Actor) {
                _Actor = null;
            }
        }
    }

}
