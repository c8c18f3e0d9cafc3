/*
 * Drives WiiSimpleGestureRecognition with scripted remote input and checks which gesture it
 * records and how many start and end messages reach its object. Recognizer builds the recognizer
 * and a counting listener on one object. Swing and WithA write the input scripts that Play runs,
 * using samples from Circle and Slide. A test reuses one recognizer across several Play calls, so
 * each check reads the gesture left by the latest script.
 */
using System.Text;
using UnityEngine;
using Xunit;

// Job 7: gesture recognition from the remote's acceleration (WiiSimpleGestureRecognition, as UiPetStage uses it).
public class GestureTests : EngineTest
{
    /// <summary>
    /// Shares the recognizer's object and counts the GestureStarted and GestureOver messages it
    /// receives. The tests compare these counts: a dropped gesture leaves one start and no end.
    /// </summary>
    private class GestureListener : MonoBehaviour
    {
        public int mStarted;
        public int mOver;

        private void GestureStarted()
        {
            mStarted++;
        }

        private void GestureOver()
        {
            mOver++;
        }
    }

    private static WiiSimpleGestureRecognition Recognizer(out GestureListener listener)
    {
        GameObject go = new GameObject("PetStage");
        // The recognizer is added by type name and cast. The listener goes on the same object so
        // messages sent there reach its counters, and recognition is switched on before any input
        // arrives.
        WiiSimpleGestureRecognition wsgr = (WiiSimpleGestureRecognition)go.AddComponent("WiiSimpleGestureRecognition");
        listener = go.AddComponent<GestureListener>();
        wsgr.mbGestureRecognitionActive = true;
        return wsgr;
    }

    // a swing: the remote pushed forward (z above the trigger) while it moves along x, then let rest
    private static string Swing(float fromX, float toX)
    {
        StringBuilder s = new StringBuilder("accel 0 -1 0\nwait 2\n");
        // Eleven samples, with i running from 0 to 10, so both ends are included: Swing(1.5, -1.5)
        // steps x by -0.3 from 1.5 down to -1.5.
        for (int i = 0; i <= 10; i++)
        {
            float x = fromX + (toX - fromX) * i / 10f;
            s.Append("accel ").Append(x.ToString(System.Globalization.CultureInfo.InvariantCulture)).Append(" -1 2\nwait 1\n");
        }
        s.Append("accel 0 -1 0\nwait 2\n");
        return s.ToString();
    }

    // a gesture drawn while A is held: samples given as x y z triples
    private static string WithA(params float[][] samples)
    {
        StringBuilder s = new StringBuilder("accel 0 -1 0\npress A\nwait 1\n");
        foreach (float[] a in samples)
        {
            s.Append("accel ").Append(F(a[0])).Append(' ').Append(F(a[1])).Append(' ').Append(F(a[2])).Append("\nwait 1\n");
        }
        s.Append("accel 0 -1 0\nrelease A\nwait 2\n");
        return s.ToString();
    }

    private static string F(float f)
    {
        return f.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    private static float[][] Circle(int n)
    {
        float[][] r = new float[n][];
        for (int i = 0; i < n; i++)
        {
            // The angle advances a twelfth of a turn per sample whatever n is, so Circle(24) goes
            // round twice. For i = 3, a = π/2, giving the sample (0, 0, 0.2); z alternates between
            // 0 and 0.2.
            double a = 2 * System.Math.PI * i / 12;
            r[i] = new float[] { (float)System.Math.Cos(a), -1f + (float)System.Math.Sin(a), 0.2f * (i % 2) };
        }
        return r;
    }

    private static float[][] Slide(float dz, int n)
    {
        float[][] r = new float[n][];
        // z grows with the square of i: with dz 1, i = 3 gives 0.45 and i = 11 gives 6.05. x
        // alternates between 0 and 0.05, and y stays at -1.
        for (int i = 0; i < n; i++) r[i] = new float[] { 0.05f * (i % 2), -1f, dz * i * i * 0.05f };
        return r;
    }

    [Fact]
    public void GesturesDrawnWithATellCirclesFromSlides()
    {
        GestureListener listener;
        WiiSimpleGestureRecognition wsgr = Recognizer(out listener);

        Play(WithA(Circle(24)));
        Assert.Equal(WiiSimpleGestureRecognition.Gestures.VerticalCircle, wsgr.mRecognizedGesture);
        Play(WithA(Slide(1f, 12)));
        Assert.Equal(WiiSimpleGestureRecognition.Gestures.SlideForward, wsgr.mRecognizedGesture);
        Play(WithA(Slide(-1f, 12)));
        Assert.Equal(WiiSimpleGestureRecognition.Gestures.SlideBack, wsgr.mRecognizedGesture);
    }

    [Fact]
    public void TooShortGestureIsDroppedWithoutGestureOver()
    {
        GestureListener listener;
        WiiSimpleGestureRecognition wsgr = Recognizer(out listener);

        // Four samples reach only z = 0.45. The gesture starts, but no gesture is kept, no
        // GestureOver is sent and nothing stays in progress.
        Play(WithA(Slide(1f, 4)));

        Assert.Equal(WiiSimpleGestureRecognition.Gestures.NoGestureRecognized, wsgr.mRecognizedGesture);
        Assert.Equal(1, listener.mStarted);
        Assert.Equal(0, listener.mOver);
        Assert.False(wsgr.mbGestureInProgress);
    }

    [Fact]
    public void SwingIsRecognisedAndReported()
    {
        GestureListener listener;
        WiiSimpleGestureRecognition wsgr = Recognizer(out listener);

        // Moving from +x to -x records SwingRight, and the reverse records SwingLeft. The
        // listener's counts add up over both swings.
        Play(Swing(1.5f, -1.5f));
        Assert.Equal(WiiSimpleGestureRecognition.Gestures.SwingRight, wsgr.mRecognizedGesture);
        Play(Swing(-1.5f, 1.5f));
        Assert.Equal(WiiSimpleGestureRecognition.Gestures.SwingLeft, wsgr.mRecognizedGesture);
        Assert.Equal(2, listener.mStarted);
        Assert.Equal(2, listener.mOver);
    }
}
