using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The path finder the levels' characters walk by (mpPath over its height map).
public class PathTests : EngineTest
{
    // A 9 x 7 map of 1-unit cells whose row z = 3 is a wall with gaps at x = 1 and x = 7.
    private static void LoadWalledMap()
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter w = new BinaryWriter(stream);
        w.Write(0f); w.Write(0f); w.Write(9f); w.Write(7f); w.Write(1f);
        w.Write((ushort)9); w.Write((ushort)7);
        for (int z = 0; z < 7; z++)
        {
            for (int x = 0; x < 9; x++)
            {
                w.Write((byte)(z == 3 && x != 1 && x != 7 ? 0 : 1));
            }
        }
        stream.Position = 0;
        Assert.True(mpPath.Initialize(stream, 0f, 0f));
    }

    // The x at which each step of the path crosses the middle of the wall row.
    private static List<float> WallCrossings(List<Vector3> path)
    {
        List<float> xs = new List<float>();
        for (int i = 1; i < path.Count; i++)
        {
            Vector3 a = path[i - 1], b = path[i];
            if ((a.z < 3.5f) != (b.z < 3.5f))
            {
                xs.Add(a.x + (b.x - a.x) * (3.5f - a.z) / (b.z - a.z));
            }
        }
        return xs;
    }

    private static float Length(List<Vector3> path)
    {
        float length = 0f;
        for (int i = 1; i < path.Count; i++) length += Vector3.Distance(path[i - 1], path[i]);
        return length;
    }

    [Fact]
    public void PathTakesTheShortestWayAndNeverABlockedCell()
    {
        LoadWalledMap();
        Vector3 start = new Vector3(1.5f, 0f, 0.5f);
        Vector3 end = new Vector3(1.5f, 0f, 6.5f);

        // both gaps open: straight through the near one
        List<Vector3> path = mpPath.FindPath(start, end);
        Assert.Equal(start, path[0]);
        Assert.Equal(end, path[path.Count - 1]);
        Assert.InRange(Length(path), 5.99f, 6.01f);
        float near = Assert.Single(WallCrossings(path));
        Assert.InRange(near, 1f, 2f);

        // a character standing in the near gap blocks it: round by the far one
        int stamp = mpPath.StampMap(new Vector3(1.5f, 0f, 3.5f));
        path = mpPath.FindPath(start, end);
        float far = Assert.Single(WallCrossings(path));
        Assert.InRange(far, 7f, 8f);
        Assert.True(Length(path) > 12f);

        // both gaps blocked: no path at all; and once the character leaves, the near gap is open again
        int stamp2 = mpPath.StampMap(new Vector3(7.5f, 0f, 3.5f));
        Assert.Null(mpPath.FindPath(start, end));
        mpPath.UnStampMap(stamp);
        mpPath.UnStampMap(stamp2);
        Assert.InRange(Length(mpPath.FindPath(start, end)), 5.99f, 6.01f);
    }
}
