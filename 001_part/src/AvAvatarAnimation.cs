using UnityEngine;

/// <summary>
/// An animation request for the avatar: broadcast with the "Animate" message to the avatar's
/// parts, whose AvAvatarAnim scripts play it.
/// </summary>
public class AvAvatarAnimation
{
    public string   mName;                          // ANIMATION NAME
    public WrapMode mWrapMode = WrapMode.Default;   // WRAP MODE, DEFAULT KEEPS THE CLIP'S OWN
    public float    mFadeLength = 0.3f;             // CROSS FADE IN SECONDS, 0 SWITCHES AT ONCE
    public float    mStartTime = 0.0f;              // TIME IN THE CLIP TO START AT
    public float    mSpeed = 1.0f;                  // PLAYBACK SPEED

    public AvAvatarAnimation(string inName)
    {
        mName = inName;
    }
}
