using UnityEngine;

/// <summary>
/// Moves the player's avatar (on the PfAvatar object). While AvAvatar.pState is IDLE or FREE and
/// input is enabled, the "Horizontal" and "Vertical" axes walk it (seen from the avatar camera when
/// there is one), and a clicked object (the "OnClick" message an ObClickable sends) makes it walk
/// there and then sends "OnActivate" to the object. While the state is ONSPLINE or DRIVING it rides
/// the spline SetSpline gave it at Speed; at the spline's end it is IDLE again with input and
/// interface back on. The "OnActivate" message (EngagementMgr's, around a conversation) takes the
/// avatar's input and the world's clicks away and gives them back; "OnRotate" (the toolbars' turn
/// buttons) turns it.
/// </summary>
public class AvAvatarController : MonoBehaviour
{
    public float     _MaxForwardSpeed = 4.0f;   // WALKING SPEED, UNITS PER SECOND
    public float     _TurnStep = 45.0f;         // DEGREES A PRESS OF A TURN BUTTON TURNS IT
    public Transform _MainRoot;                 // ROOT OF THE AVATAR'S MODEL, THIS OBJECT IF NOT SET
    public AvAvatarStateAnims[] _StateAnims;    // IDLE AND WALK ANIMATIONS OF EACH SUB STATE

    public float Speed;                         // CURRENT SPEED ALONG THE SPLINE OR THE WALK

    private Spline     mSpline;
    private float      mSplineDist;
    private GameObject mWalkTarget;
    private bool       mWalking;

    /// <summary>
    /// The root of the avatar's model, turned relative to this controller.
    /// </summary>
    public Transform pMainRoot
    {
        get { return _MainRoot != null ? _MainRoot : transform; }
    }

    /// <summary>
    /// Starts a ride along the spline from its start; Speed sets the pace.
    /// </summary>
    public void SetSpline(Spline inSpline)
    {
        mSpline = inSpline;
        mSplineDist = 0.0f;
        mWalkTarget = null;
    }

    /// <summary>
    /// A clicked object: the avatar walks to it and activates it.
    /// </summary>
    public void OnClick(GameObject inObject)
    {
        mWalkTarget = inObject;
    }

    /// <summary>
    /// With false the avatar takes no input and the world's clickables take no clicks (a
    /// conversation has taken the avatar over); with true both come back.
    /// </summary>
    public void OnActivate(bool inActive)
    {
        AvAvatar.pInputEnabled = inActive;
        ObClickable.pGlobalActive = inActive;
    }

    /// <summary>
    /// A press of a turn button: -1 turns the avatar left and 1 right, by _TurnStep degrees, while
    /// it takes input (IDLE or FREE, input enabled), as for a walk.
    /// </summary>
    public void OnRotate(double inDirection)
    {
        if ((AvAvatar.pState == AvAvatarState.IDLE || AvAvatar.pState == AvAvatarState.FREE) && AvAvatar.pInputEnabled)
        {
            transform.Rotate(0.0f, (float)inDirection * _TurnStep, 0.0f);
        }
    }

    void Update()
    {
        switch (AvAvatar.pState)
        {
            case AvAvatarState.ONSPLINE:
            case AvAvatarState.DRIVING:
                RideSpline();
                break;

            case AvAvatarState.IDLE:
            case AvAvatarState.FREE:
                if (AvAvatar.pInputEnabled)
                {
                    Walk();
                }
                break;
        }
    }

    private void RideSpline()
    {
        if (mSpline == null)
        {
            return;
        }

        mSplineDist += Speed * Time.deltaTime;

        Vector3 pos;
        Quaternion rot;
        float dist = mSpline.GetPosQuatByDist(mSplineDist, out pos, out rot);

        transform.position = pos;
        transform.rotation = rot;

        // The spline hands back a shorter distance once the ride has passed its end.
        if (dist < mSplineDist)
        {
            mSpline = null;
            Speed = 0.0f;
            AvAvatar.pState = AvAvatarState.IDLE;
            AvAvatar.pInputEnabled = true;
            AvAvatar.SetUIActive(true);
        }
    }

    private void Walk()
    {
        Vector3 move = new Vector3(Input.GetAxis("Horizontal"), 0.0f, Input.GetAxis("Vertical"));

        if (move.sqrMagnitude > 0.0f)
        {
            // The stick takes over from a walk to a clicked object.
            mWalkTarget = null;

            if (AvAvatar.pAvatarCam != null)
            {
                move = AvAvatar.pAvatarCam.transform.TransformDirection(move);
                move.y = 0.0f;
            }

            StepTowards(transform.position + move, Mathf.Min(move.magnitude, 1.0f) * _MaxForwardSpeed);
            return;
        }

        if (mWalkTarget == null)
        {
            SetWalking(false);
            return;
        }

        ObClickable clickable = (ObClickable)mWalkTarget.GetComponent(typeof(ObClickable));
        Vector3 goal = mWalkTarget.transform.position;
        float range = 0.0f;

        if (clickable != null)
        {
            goal = mWalkTarget.transform.TransformPoint(clickable._Offset);
            range = clickable._Range;
        }

        Vector3 toGoal = goal - transform.position;
        toGoal.y = 0.0f;

        if (toGoal.magnitude <= range + 0.01f)
        {
            GameObject target = mWalkTarget;
            mWalkTarget = null;
            SetWalking(false);
            target.SendMessage("OnActivate", SendMessageOptions.DontRequireReceiver);
            return;
        }

        StepTowards(transform.position + toGoal, _MaxForwardSpeed, toGoal.magnitude - range);
    }

    private void StepTowards(Vector3 inPoint, float inSpeed)
    {
        StepTowards(inPoint, inSpeed, float.MaxValue);
    }

    // Turns the avatar to the point and moves it at the speed, no further than inMaxStep.
    private void StepTowards(Vector3 inPoint, float inSpeed, float inMaxStep)
    {
        Vector3 dir = inPoint - transform.position;
        dir.y = 0.0f;

        if (dir.sqrMagnitude <= 0.0f)
        {
            return;
        }

        Speed = inSpeed;
        float step = Mathf.Min(inSpeed * Time.deltaTime, inMaxStep);
        transform.position += dir.normalized * step;
        transform.LookAt(transform.position + dir);
        SetWalking(true);
    }

    private void SetWalking(bool inWalking)
    {
        if (inWalking == mWalking)
        {
            return;
        }

        mWalking = inWalking;

        if (!inWalking)
        {
            Speed = 0.0f;
        }

        AvAvatar.PlayAnim(GetAnimName(inWalking), WrapMode.Loop);
    }

    /// <summary>
    /// The walk or idle animation of the avatar's sub state, from its _StateAnims entry; "Walk" or
    /// "Idle" when it has none.
    /// </summary>
    private string GetAnimName(bool inWalking)
    {
        if (_StateAnims != null)
        {
            foreach (AvAvatarStateAnims anims in _StateAnims)
            {
                string name = (anims == null || anims._State != AvAvatar.pSubState) ? null : (inWalking ? anims._Walk : anims._Idle);
                if (!string.IsNullOrEmpty(name))
                {
                    return name;
                }
            }
        }

        return inWalking ? "Walk" : "Idle";
    }
}
