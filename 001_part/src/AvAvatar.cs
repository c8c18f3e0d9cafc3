using UnityEngine;

/// <summary>
/// The player's avatar: one object (PfAvatar), made once and kept across levels, with its state,
/// position, animations, toolbar and camera. Levels call Init in their Awake and then reach the
/// avatar through pObject.
/// </summary>
public class AvAvatar
{
    // CONSTANTS:
    public const string AVATAR_NAME = "PfAvatar";      // NAME OF THE AVATAR OBJECT AND ITS PREFAB
    public const float  NPC_DISTANCE = 2.0f;           // HOW FAR IN FRONT OF AN NPC TeleportToNPC PUTS IT

    // PRIVATE VARIABLES:
    private static GameObject       mObject;
    private static GameObject       mToolbar;
    private static GameObject       mAvatarCam;
    private static AvAvatarState    mState = AvAvatarState.NONE;
    private static AvAvatarSubState mSubState = AvAvatarSubState.NORMAL;
    private static string           mStartLocation;
    private static bool             mInputEnabled = true;

    /// <summary>
    /// The avatar object; null until Init has found or made it.
    /// </summary>
    public static GameObject pObject
    {
        get { return mObject; }
    }

    /// <summary>
    /// The level's toolbar object (UiToolbar sets it); its active flag is the avatar's interface.
    /// </summary>
    public static GameObject pToolbar
    {
        get { return mToolbar; }
        set { mToolbar = value; }
    }

    /// <summary>
    /// The camera that follows the avatar (CaAvatarCam sets it).
    /// </summary>
    public static GameObject pAvatarCam
    {
        get { return mAvatarCam; }
        set { mAvatarCam = value; }
    }

    public static AvAvatarState pState
    {
        get { return mState; }
        set { mState = value; }
    }

    public static AvAvatarSubState pSubState
    {
        get { return mSubState; }
        set { mSubState = value; }
    }

    /// <summary>
    /// The name of the marker the avatar starts at in the next level; the level clears it once used.
    /// </summary>
    public static string pStartLocation
    {
        get { return mStartLocation; }
        set { mStartLocation = value; }
    }

    /// <summary>
    /// Whether the player's input moves the avatar.
    /// </summary>
    public static bool pInputEnabled
    {
        get { return mInputEnabled; }
        set { mInputEnabled = value; }
    }

    /// <summary>
    /// The animation of the avatar's parts (the first in its tree), or null.
    /// </summary>
    public static Animation pAnimation
    {
        get
        {
            if (mObject == null)
            {
                return null;
            }

            return (Animation)mObject.GetComponentInChildren(typeof(Animation));
        }
    }

    /// <summary>
    /// Finds the avatar: the one already made, else an object named PfAvatar in the level, else a
    /// copy of the PfAvatar prefab. It is kept across level loads.
    /// </summary>
    public static void Init()
    {
        if (mObject != null)
        {
            return;
        }

        mObject = GameObject.Find(AVATAR_NAME);

        if (mObject == null)
        {
            Object prefab = Resources.Load(AVATAR_NAME);

            if (prefab == null)
            {
                Debug.LogError("ERROR: NO AVATAR OBJECT OR PREFAB NAMED " + AVATAR_NAME);
                return;
            }

            mObject = (GameObject)Object.Instantiate(prefab);
            mObject.name = AVATAR_NAME;
        }

        Object.DontDestroyOnLoad(mObject);
    }

    /// <summary>
    /// Shows or hides the avatar with all its parts.
    /// </summary>
    public static void SetActive(bool inActive)
    {
        if (mObject != null)
        {
            mObject.SetActiveRecursively(inActive);
        }
    }

    /// <summary>
    /// Turns the avatar's interface (its toolbar) on or off.
    /// </summary>
    public static void SetUIActive(bool inActive)
    {
        if (mToolbar != null)
        {
            mToolbar.active = inActive;
        }
    }

    /// <summary>
    /// Puts the avatar at a marker, turned as the marker is.
    /// </summary>
    public static void SetPosition(Transform inMarker)
    {
        if (mObject != null && inMarker != null)
        {
            mObject.transform.position = inMarker.position;
            mObject.transform.rotation = inMarker.rotation;
        }
    }

    public static void SetPosition(Vector3 inPosition)
    {
        if (mObject != null)
        {
            mObject.transform.position = inPosition;
        }
    }

    public static Vector3 GetPosition()
    {
        if (mObject != null)
        {
            return mObject.transform.position;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Moves the avatar to a point with the teleport effect where it left and where it arrives.
    /// </summary>
    public static void TeleportTo(Vector3 inPosition)
    {
        if (mObject == null)
        {
            return;
        }

        TeleportFx.PlayAt(mObject.transform.position);
        SetPosition(inPosition);
        TeleportFx.PlayAt(inPosition);
    }

    /// <summary>
    /// Moves the avatar in front of an NPC (NPC_DISTANCE along its forward axis), turned to face it
    /// if asked. False, and nothing moved, when there is no avatar or no NPC.
    /// </summary>
    public static bool TeleportToNPC(GameObject inNPC, bool inFaceNPC)
    {
        if (mObject == null || inNPC == null)
        {
            return false;
        }

        Vector3 pos = inNPC.transform.position + inNPC.transform.forward * NPC_DISTANCE;
        TeleportTo(pos);

        if (inFaceNPC)
        {
            Vector3 lookAt = inNPC.transform.position;
            lookAt.y = pos.y;
            mObject.transform.LookAt(lookAt);
        }

        return true;
    }

    /// <summary>
    /// Plays an animation on all the avatar's parts, looping.
    /// </summary>
    public static void PlayAnim(string inName)
    {
        PlayAnim(inName, WrapMode.Loop);
    }

    public static void PlayAnim(string inName, WrapMode inWrapMode)
    {
        AvAvatarAnimation anim = new AvAvatarAnimation(inName);
        anim.mWrapMode = inWrapMode;
        Animate(anim);
    }

    /// <summary>
    /// Plays an animation from a start time, faded in over inFadeLength seconds, at a speed.
    /// </summary>
    public static void PlayAnim(string inName, float inStartTime, float inFadeLength, WrapMode inWrapMode, float inSpeed)
    {
        AvAvatarAnimation anim = new AvAvatarAnimation(inName);
        anim.mStartTime = inStartTime;
        anim.mFadeLength = inFadeLength;
        anim.mWrapMode = inWrapMode;
        anim.mSpeed = inSpeed;
        Animate(anim);
    }

    // Each part's animation script (AvAvatarAnim) takes the "Animate" message.
    private static void Animate(AvAvatarAnimation inAnim)
    {
        if (mObject != null)
        {
            mObject.BroadcastMessage("Animate", inAnim, SendMessageOptions.DontRequireReceiver);
        }
    }
}
