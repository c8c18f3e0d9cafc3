using UnityEngine;

/// <summary>
/// Plays the avatar's animations on one part: AvPart.Geometry.Instantiate adds it to each part
/// but the head (which gets AvAvatarBlink, one of these), and the "Animate" message that
/// AvAvatar.PlayAnim broadcasts reaches every part.
/// </summary>
public class AvAvatarAnim : MonoBehaviour
{
    /// <summary>
    /// Plays the animation on this part's Animation, if it has one.
    /// </summary>
    public void Animate(AvAvatarAnimation inAnim)
    {
        Animation anim = (Animation)GetComponent(typeof(Animation));

        if (anim == null || inAnim == null || string.IsNullOrEmpty(inAnim.mName))
        {
            return;
        }

        if (inAnim.mFadeLength > 0.0f)
        {
            anim.CrossFade(inAnim.mName, inAnim.mFadeLength);
        }
        else
        {
            anim.Play(inAnim.mName);
        }

        AnimationState state = anim[inAnim.mName];

        if (state != null)
        {
            if (inAnim.mWrapMode != WrapMode.Default)
            {
                state.wrapMode = inAnim.mWrapMode;
            }

            state.speed = inAnim.mSpeed;
            state.time = inAnim.mStartTime;
        }
    }
}
