using UnityEngine;

/// <summary>
/// Frame rate display: while _Display is on (the console's FrameRate command), the frames per
/// second of the last half second show in the screen's top left corner.
/// </summary>
public class GrFPS : MonoBehaviour
{
    public static bool _Display = false;

    public float _UpdateInterval = 0.5f;

    private float  mTime;
    private int    mFrames;
    private string mText = "";

    void Update()
    {
        mTime += Time.deltaTime;
        mFrames++;

        if (mTime >= _UpdateInterval)
        {
            mText = "FPS: " + (mFrames / mTime).ToString("F1");
            mTime = 0.0f;
            mFrames = 0;
        }
    }

    void OnGUI()
    {
        if (_Display)
        {
            GUI.Label(new Rect(10, 10, 150, 20), mText);
        }
    }
}
