using UnityEngine;

/// <summary>
/// A smooth path through a row of control points (a Catmull-Rom curve: it passes through every
/// point). Positions are asked for by distance along the path, so an object moved at a steady
/// distance per second moves at a steady speed whatever the spacing of the points. A looping spline
/// closes from its last point back to its first; an open one ends at its last point.
/// </summary>
public class Spline
{
    /// <summary>
    /// Samples taken on each segment to measure its length.
    /// </summary>
    private const int SAMPLES = 16;

    /// <summary>
    /// True when the control points carry rotations of their own, turned through along the path.
    /// </summary>
    public bool mHasQ;

    /// <summary>
    /// True when the rotation given out faces along the path.
    /// </summary>
    public bool mAlignTangent;

    public bool mLooping;

    private Vector3[] mPoints;
    private Quaternion[] mRotations;
    private int mSegments;
    /// <summary>
    /// Path length at each sample, SAMPLES + 1 a segment: mLengths[s * (SAMPLES + 1) + k] is the
    /// length from the start to sample k of segment s.
    /// </summary>
    private float[] mLengths;
    private float mLength;

    public Spline(Vector3[] points, Quaternion[] rotations, bool looping)
    {
        mPoints = points;
        mRotations = rotations;
        mLooping = looping && points.Length > 2;
        mHasQ = false;
        for (int i = 0; i < rotations.Length; i++)
        {
            Quaternion q = rotations[i];
            if (Mathf.Abs(q.x) + Mathf.Abs(q.y) + Mathf.Abs(q.z) > 0.00001f)
            {
                mHasQ = true;
            }
        }

        mSegments = mPoints.Length < 2 ? 0 : (mLooping ? mPoints.Length : mPoints.Length - 1);
        mLengths = new float[mSegments * (SAMPLES + 1)];
        float total = 0.0f;
        for (int s = 0; s < mSegments; s++)
        {
            Vector3 last = GetPoint(s, 0.0f);
            for (int k = 0; k <= SAMPLES; k++)
            {
                Vector3 p = GetPoint(s, (float)k / SAMPLES);
                total += Vector3.Distance(last, p);
                mLengths[s * (SAMPLES + 1) + k] = total;
                last = p;
            }
        }
        mLength = total;
    }

    /// <summary>
    /// The length of the path from its first point to its last (back to the first when looping).
    /// </summary>
    public float pLength
    {
        get { return mLength; }
    }

    /// <summary>
    /// The position and rotation at a distance along the path. Returns the distance used: held
    /// between 0 and the length on an open spline, wrapped round on a looping one.
    /// </summary>
    public float GetPosQuatByDist(float dist, out Vector3 pos, out Quaternion rot)
    {
        if (mSegments == 0)
        {
            pos = mPoints.Length > 0 ? mPoints[0] : Vector3.zero;
            rot = mRotations.Length > 0 ? mRotations[0] : Quaternion.identity;
            return 0.0f;
        }

        if (mLooping && mLength > 0.0f)
        {
            dist = dist % mLength;
            if (dist < 0.0f)
            {
                dist += mLength;
            }
        }
        else
        {
            dist = Mathf.Clamp(dist, 0.0f, mLength);
        }

        // The first sample at or past the distance; the segment and its parameter come from the
        // two samples around it.
        int lo = 0;
        int hi = mLengths.Length - 1;
        while (lo < hi)
        {
            int mid = (lo + hi) / 2;
            if (mLengths[mid] < dist)
            {
                lo = mid + 1;
            }
            else
            {
                hi = mid;
            }
        }
        int segment = lo / (SAMPLES + 1);
        int k = lo % (SAMPLES + 1);
        float t = (float)k / SAMPLES;
        if (k > 0)
        {
            float before = mLengths[lo - 1];
            float span = mLengths[lo] - before;
            float frac = span > 0.0f ? (dist - before) / span : 1.0f;
            t = (k - 1 + frac) / SAMPLES;
        }

        pos = GetPoint(segment, t);

        Quaternion turn = Quaternion.identity;
        if (mHasQ)
        {
            turn = Quaternion.Slerp(mRotations[segment], mRotations[(segment + 1) % mPoints.Length], t);
        }
        rot = turn;
        if (mAlignTangent)
        {
            Vector3 tangent = GetTangent(segment, t);
            if (tangent.sqrMagnitude > 0.0f)
            {
                rot = Quaternion.LookRotation(tangent, turn * Vector3.up);
            }
        }
        return dist;
    }

    /// <summary>
    /// Control point i; an open spline is extended past its ends by mirroring the end segments.
    /// </summary>
    private Vector3 ControlPoint(int i)
    {
        int n = mPoints.Length;
        if (mLooping)
        {
            return mPoints[((i % n) + n) % n];
        }
        if (i < 0)
        {
            return mPoints[0] * 2.0f - mPoints[1];
        }
        if (i >= n)
        {
            return mPoints[n - 1] * 2.0f - mPoints[n - 2];
        }
        return mPoints[i];
    }

    /// <summary>
    /// The point at parameter t (0 to 1) of the segment from control point s to s + 1.
    /// </summary>
    private Vector3 GetPoint(int s, float t)
    {
        Vector3 p0 = ControlPoint(s - 1);
        Vector3 p1 = ControlPoint(s);
        Vector3 p2 = ControlPoint(s + 1);
        Vector3 p3 = ControlPoint(s + 2);
        float t2 = t * t;
        float t3 = t2 * t;
        return 0.5f * ((2.0f * p1) + (p2 - p0) * t + (2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3) * t2
            + (3.0f * p1 - p0 - 3.0f * p2 + p3) * t3);
    }

    private Vector3 GetTangent(int s, float t)
    {
        Vector3 p0 = ControlPoint(s - 1);
        Vector3 p1 = ControlPoint(s);
        Vector3 p2 = ControlPoint(s + 1);
        Vector3 p3 = ControlPoint(s + 2);
        float t2 = t * t;
        return 0.5f * ((p2 - p0) + 2.0f * (2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3) * t
            + 3.0f * (3.0f * p1 - p0 - 3.0f * p2 + p3) * t2);
    }
}
