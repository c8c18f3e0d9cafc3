using UnityEngine;

/// <summary>
/// A character of the world (NPCAvatar's base): its state, its animations with the number of times
/// each plays, and its fidgets. While it is idle and its idle animation plays, a fidget (DoFidget)
/// comes every _FidgetTime seconds unless fidgets are off; a fidget or an action that has played
/// out gives way to the idle animation again.
/// </summary>
public class ChCharacter : MonoBehaviour
{
    public string _Name = "";           // CHARACTER NAME, THE OBJECT'S NAME IF EMPTY
    public float  _FidgetTime = 8.0f;   // SECONDS OF IDLE BETWEEN FIDGETS

    protected Character_State  mState = Character_State.unknown;
    protected Character_Action mAction = Character_Action.noAction;
    protected Transform        mActionTarget;
    protected string           mCurrentAnim = "";

    private int   mLoopsLeft;           // REPEATS STILL TO PLAY, -1 FOR ENDLESS
    private float mSpeed = 1.0f;
    private bool  mFidgetOn = true;
    private float mFidgetTimer;

    /// <summary>
    /// Starts the character idle.
    /// </summary>
    public void Initialize()
    {
        SetState(Character_State.idle);
    }

    public string GetName()
    {
        return _Name != "" ? _Name : gameObject.name;
    }

    public void SetState(Character_State inState)
    {
        mState = inState;

        if (inState == Character_State.idle)
        {
            mAction = Character_Action.noAction;
            PlayIdle();
        }
    }

    /// <summary>
    /// Starts an action on a target (the character turns to face it).
    /// </summary>
    public void DoAction(Transform inTarget, Character_Action inAction)
    {
        mState = Character_State.action;
        mAction = inAction;
        mActionTarget = inTarget;

        if (inTarget != null && inTarget != transform)
        {
            Vector3 lookAt = inTarget.position;
            lookAt.y = transform.position.y;
            transform.LookAt(lookAt);
        }
    }

    /// <summary>
    /// Plays an animation inLoops more times after the first (-1: endlessly), at a speed, cross
    /// faded in when inCrossFade is not 0.
    /// </summary>
    public void PlayAnim(string inName, int inLoops, float inSpeed, int inCrossFade)
    {
        mCurrentAnim = inName;
        mLoopsLeft = inLoops;
        mSpeed = inSpeed;

        Animation anim = (Animation)GetComponent(typeof(Animation));

        if (anim == null)
        {
            return;
        }

        if (inCrossFade != 0)
        {
            anim.CrossFade(inName);
        }
        else
        {
            anim.Play(inName);
        }

        AnimationState state = anim[inName];

        if (state != null)
        {
            state.speed = inSpeed;
            state.wrapMode = inLoops < 0 ? WrapMode.Loop : WrapMode.Once;
        }
    }

    public string GetCurrentAnimation()
    {
        return mCurrentAnim;
    }

    public bool IsAnimationPlaying(string inName)
    {
        Animation anim = (Animation)GetComponent(typeof(Animation));
        return anim != null && anim.IsPlaying(inName);
    }

    public void SetFidgetOnOff(bool inOn)
    {
        mFidgetOn = inOn;
        ResetFidgetTimer();
    }

    public void ResetFidgetTimer()
    {
        mFidgetTimer = _FidgetTime;
    }

    /// <summary>
    /// The idle animation's name.
    /// </summary>
    public virtual string GetIdleAnimationName()
    {
        return "Idle";
    }

    /// <summary>
    /// Whether an animation is one of the idle ones; lookatcam tells whether the character faces
    /// the camera in it.
    /// </summary>
    public virtual bool IsAnimIdle(string aname, out bool lookatcam)
    {
        lookatcam = false;
        return aname == GetIdleAnimationName();
    }

    /// <summary>
    /// Plays one of the character's fidgets; this one has none.
    /// </summary>
    public virtual void DoFidget()
    {
    }

    protected virtual void Update()
    {
        if (mCurrentAnim == "" || IsAnimationPlaying(mCurrentAnim) || mLoopsLeft < 0)
        {
            UpdateFidget();
            return;
        }

        // The animation has played out: once more while repeats are left, else back to idle.
        if (mLoopsLeft > 0)
        {
            PlayAnim(mCurrentAnim, mLoopsLeft - 1, mSpeed, 0);
        }
        else if (mState == Character_State.idle || mState == Character_State.action)
        {
            bool lookatcam;

            if (!IsAnimIdle(mCurrentAnim, out lookatcam))
            {
                PlayIdle();
            }
            else
            {
                UpdateFidget();
            }
        }
    }

    private void UpdateFidget()
    {
        bool lookatcam;

        if (!mFidgetOn || mState != Character_State.idle || !IsAnimIdle(mCurrentAnim, out lookatcam))
        {
            return;
        }

        mFidgetTimer -= Time.deltaTime;

        if (mFidgetTimer <= 0.0f)
        {
            ResetFidgetTimer();
            DoFidget();
        }
    }

    private void PlayIdle()
    {
        ResetFidgetTimer();
        PlayAnim(GetIdleAnimationName(), -1, 1.0f, 1);
    }
}
