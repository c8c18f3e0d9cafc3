using UnityEngine;

/// <summary>
/// The head part's animation script: it plays the avatar's animations like every part and blinks,
/// swapping the eyes texture of the head's renderer (AvPart.SHADER_PROP_EYES) to _EyesClosed for
/// _BlinkLength seconds every _BlinkInterval seconds. The eyes menu sets both textures.
/// </summary>
public class AvAvatarBlink : AvAvatarAnim
{
    public Texture _EyesOpen;
    public Texture _EyesClosed;
    public float   _BlinkInterval = 4.0f;
    public float   _BlinkLength = 0.15f;

    private float mNextBlink;
    private bool  mClosed;

    void Start()
    {
        mNextBlink = Time.time + _BlinkInterval;
    }

    void Update()
    {
        if (_EyesOpen == null || _EyesClosed == null)
        {
            return;
        }

        if (!mClosed && Time.time >= mNextBlink)
        {
            mClosed = SetEyes(_EyesClosed);
            mNextBlink = Time.time + _BlinkLength;
        }
        else if (mClosed && Time.time >= mNextBlink)
        {
            SetEyes(_EyesOpen);
            mClosed = false;
            mNextBlink = Time.time + _BlinkInterval;
        }
    }

    private bool SetEyes(Texture inEyes)
    {
        Renderer renderer = AvPart.Geometry.FindRenderer(transform);

        if (renderer == null)
        {
            return false;
        }

        renderer.material.SetTexture(AvPart.SHADER_PROP_EYES, inEyes);
        return true;
    }
}
