/*
 * Checks the spline code and the objects that ride a spline. SplineObject builds a holder whose
 * children, in order, are the control points. The tests then let a SplineControl, TruckParade,
 * SubParade or CanoeMovement build its spline while PlayerLoop runs frames, and check positions
 * sampled by distance or the rider's transform. Near compares positions within 0.01 units.
 */
using UnityEngine;
using Xunit;

// Splines and the things that ride them: the truck and submarine parades (jobs 26, 27) and the canoe (job 28).
public class SplineTests : EngineTest
{
    // A level's spline object: its children are the control points.
    private static GameObject SplineObject(string name, params Vector3[] points)
    {
        // The children are created in the order of the points, so child order gives the order of
        // the control points.
        GameObject spline = new GameObject(name);
        for (int i = 0; i < points.Length; i++)
        {
            GameObject point = new GameObject(name + "Point" + i);
            point.transform.parent = spline.transform;
            point.transform.position = points[i];
        }
        return spline;
    }

    private static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + ", was " + actual);
    }

    [Fact]
    public void SplinePassesThroughItsPointsAndHoldsOrWrapsAtItsEnd()
    {
        Vector3[] points = { new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(4, 0, 4), new Vector3(8, 1, 4) };
        GameObject holder = SplineObject("PfSpline", points);
        SplineControl control = holder.AddComponent<SplineControl>();
        // The spline is built during frames, so mSpline is read only after two of them have run.
        PlayerLoop.RunFrames(2);
        Spline spline = control.mSpline;
        Vector3 pos;
        Quaternion rot;

        // every control point lies on the curve, the ends at distances 0 and the length
        foreach (Vector3 p in points)
        {
            float best = float.MaxValue;
            // The curve is sampled every 0.005 units, and the nearest sample must lie within 0.02
            // of each control point.
            for (float d = 0f; d <= spline.pLength; d += 0.005f)
            {
                spline.GetPosQuatByDist(d, out pos, out rot);
                best = Mathf.Min(best, Vector3.Distance(p, pos));
            }
            Assert.True(best < 0.02f, p + " is " + best + " off the spline");
        }
        spline.GetPosQuatByDist(0f, out pos, out rot);
        Near(points[0], pos);
        // A distance past the end is clamped: the call returns pLength, and the position is the
        // last point.
        Assert.Equal(spline.pLength, spline.GetPosQuatByDist(spline.pLength + 5f, out pos, out rot));
        Near(points[3], pos);
        // A curve through these points is at least as long as the straight segments 4 + 4 +
        // sqrt(17) ≈ 12.12.
        Assert.True(spline.pLength > 12f);
        // the holder of a spline stays where it is
        Near(Vector3.zero, holder.transform.position);

        // looping: back to the first point at the full length, then round again
        control.Looping = true;
        // Looping takes effect only once the spline is rebuilt.
        control.ResetSpline();
        Spline loop = control.mSpline;
        Vector3 again;
        // On the loop a distance of length + 1 wraps to 1, and the position there matches the one
        // sampled at distance 1.
        Assert.Equal(1f, loop.GetPosQuatByDist(loop.pLength + 1f, out again, out rot), 3);
        loop.GetPosQuatByDist(1f, out pos, out rot);
        Near(pos, again);
        loop.GetPosQuatByDist(loop.pLength, out pos, out rot);
        Near(points[0], pos);
    }

    [Fact]
    public void TruckParadeRidesItsEntryToTheEndThenGoesRoundItsLoop()
    {
        GameObject entry = SplineObject("PfTruckEntry", new Vector3(0, 0, 0), new Vector3(0, 0, 5), new Vector3(2, 0, 10));
        GameObject loop = SplineObject("PfTruckLoop", new Vector3(2, 0, 10), new Vector3(12, 0, 10), new Vector3(12, 0, 20), new Vector3(2, 0, 20));
        GameObject truck = new GameObject("PfTruck");
        // Inactive while its fields are set, so the parade finds both spline objects when it
        // wakes.
        truck.active = false;
        TruckParade parade = truck.AddComponent<TruckParade>();
        parade._EntrySplineObject = entry.transform;
        parade._LoopSplineObject = loop.transform;
        truck.active = true;
        parade.GasPedalDown();

        Assert.True(PlayerLoop.RunUntil(() => parade.SplineObject == loop.transform, 300));
        // The loop's first point is the entry's last, so the truck is at (2, 0, 10) when it
        // switches.
        Near(new Vector3(2, 0, 10), truck.transform.position);
        Assert.True(parade.Looping);

        // round the loop for good, at no more than the top speed
        PlayerLoop.RunFrames(200);
        Assert.False(parade.mEndReached);
        Assert.Equal(18f, parade.Speed);
        Assert.InRange(parade.CurrentPos, 0f, parade.mSpline.pLength);
        // The loop's points span x 2 to 12 and z 10 to 20; each bound allows two units of curve
        // beyond them.
        Assert.InRange(truck.transform.position.x, 0f, 14f);
        Assert.InRange(truck.transform.position.z, 8f, 22f);
    }

    [Fact]
    public void SubParadeRidesItsSplineToTheEndAndStops()
    {
        GameObject path = SplineObject("PfSubSpline", new Vector3(0, -2, 0), new Vector3(3, -2, 3), new Vector3(6, -3, 3));
        GameObject sub = new GameObject("PfSub");
        sub.active = false;
        SubParade parade = sub.AddComponent<SubParade>();
        parade.SplineObject = path.transform;
        sub.active = true;

        Assert.True(PlayerLoop.RunUntil(() => parade.mEndReached, 300));
        Near(new Vector3(6, -3, 3), sub.transform.position);
        PlayerLoop.RunFrames(10);
        // Ten more frames leave the sub where it is, so reaching the end stops it rather than
        // wrapping.
        Near(new Vector3(6, -3, 3), sub.transform.position);
    }

    [Fact]
    public void CanoeFollowsItsSplineAndSteersTowardThePointer()
    {
        // the camera looks down the river, which runs along -z
        GameObject cam = new GameObject("PfCameraFollow", typeof(Camera));
        // The camera is rotated 180 degrees to face -z, so its right is world -x and the left of
        // the screen lies toward +x.
        cam.transform.position = new Vector3(0, 3, 8);
        cam.transform.rotation = Quaternion.Euler(0, 180, 0);
        GameObject river = SplineObject("PfKishaSpline01", new Vector3(0, 0, 0), new Vector3(0, 0, -20), new Vector3(0, 0, -40));
        GameObject canoe = new GameObject("PfCanoe");
        CanoeMovement movement = canoe.AddComponent<CanoeMovement>();
        movement.SmoothMovement = true;
        movement.SplineObject = river.transform;
        // The spline is rebuilt here because SplineObject was set after the component was added.
        movement.ResetSpline();
        movement.Speed = 3f;

        Play("pointer 40 300\nwait 30");
        // At speed 3 the canoe is expected about three units down the river after the wait.
        Assert.InRange(canoe.transform.position.z, -4f, -2f);
        float left = canoe.transform.position.x;
        // Pointer x 40 is on the screen's left, which with this camera is world +x.
        Assert.True(left > 0f, "steered " + left);

        // Pointer x 600 is on the right, so the canoe is expected to steer back toward -x.
        Play("pointer 600 300\nwait 60");
        Assert.True(canoe.transform.position.x < left);
        Assert.False(movement.mEndReached);
    }
}
