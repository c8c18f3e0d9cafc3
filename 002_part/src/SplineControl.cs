using UnityEngine;

/// <summary>
/// Moves its object along a spline at Speed units a second. The spline runs through the children
/// of SplineObject, in child order; their rotations are turned through along the way when they have
/// any. An open spline stops at its end and sets mEndReached; a looping one goes round for ever.
/// A SplineControl with no SplineObject holds a spline through its own children and stays where it
/// is: the levels keep their paths on such objects, and the movers take them by name.
/// </summary>
public class SplineControl : MonoBehaviour
{
    /// <summary>
    /// The object whose children are the spline's control points.
    /// </summary>
    public Transform SplineObject;

    /// <summary>
    /// Distance moved along the spline each second.
    /// </summary>
    public float Speed;

    public bool Looping;

    /// <summary>
    /// When set, the object faces along the spline.
    /// </summary>
    public bool AlignTangent;

    /// <summary>
    /// Read by movers that ease their rotation and offset the object off the spline.
    /// </summary>
    public bool SmoothMovement;

    /// <summary>
    /// When set, the spline is drawn in the editor's scene view.
    /// </summary>
    public bool _Draw;

    /// <summary>
    /// Distance of the object along the spline.
    /// </summary>
    public float CurrentPos;

    public bool mEndReached;
    public Vector3 mPosition;
    public Quaternion mRotation = Quaternion.identity;
    public Spline mSpline;

    private void Start()
    {
        if (mSpline == null)
        {
            ResetSpline();
        }
    }

    /// <summary>
    /// Builds the spline afresh from the control points as they stand, with the current Looping,
    /// and starts it again: mEndReached is cleared. CurrentPos is kept.
    /// </summary>
    public void ResetSpline()
    {
        Transform points = SplineObject != null ? SplineObject : transform;
        int count = points.childCount;
        Vector3[] positions = new Vector3[count];
        Quaternion[] rotations = new Quaternion[count];
        for (int i = 0; i < count; i++)
        {
            Transform point = points.GetChild(i);
            positions[i] = point.position;
            rotations[i] = point.rotation;
        }
        mSpline = new Spline(positions, rotations, Looping);
        mSpline.mAlignTangent = AlignTangent;
        mEndReached = false;
    }

    /// <summary>
    /// Puts the object at a distance along the spline; CurrentPos becomes that distance, held to
    /// the spline's length or wrapped round a looping spline.
    /// </summary>
    public virtual void SetPosOnSpline(float p)
    {
        CurrentPos = p;
        if (mSpline == null)
        {
            return;
        }
        mSpline.mAlignTangent = AlignTangent;
        CurrentPos = mSpline.GetPosQuatByDist(CurrentPos, out mPosition, out mRotation);
        transform.position = mPosition;
        if (mSpline.mHasQ || mSpline.mAlignTangent)
        {
            transform.rotation = mRotation;
        }
    }

    /// <summary>
    /// Moves the object on by Speed for this frame. At the end of an open spline the object stops
    /// there and mEndReached is set until the next ResetSpline.
    /// </summary>
    public virtual void Update()
    {
        if (mSpline == null || SplineObject == null || SplineObject == transform || mEndReached)
        {
            return;
        }
        mSpline.mAlignTangent = AlignTangent;
        float next = CurrentPos + Speed * Time.deltaTime;
        if (!mSpline.mLooping && next >= mSpline.pLength)
        {
            next = mSpline.pLength;
            mEndReached = true;
        }
        SetPosOnSpline(next);
    }

    private void OnDrawGizmos()
    {
        if (!_Draw || mSpline == null)
        {
            return;
        }
        Vector3 pos;
        Quaternion rot;
        for (float d = 0.0f; d <= mSpline.pLength; d += 0.5f)
        {
            mSpline.GetPosQuatByDist(d, out pos, out rot);
            Gizmos.DrawWireCube(pos, new Vector3(0.1f, 0.1f, 0.1f));
        }
    }
}
