/// <summary>
/// The avatar's sub state, kept beside AvAvatarState through AvAvatar.pSubState; each has its own
/// set of animations (AvAvatarStateAnims._State).
/// </summary>
public enum AvAvatarSubState
{
    /// <summary>
    /// NORMAL is 0, the default sub state.
    /// </summary>
    NORMAL,
    /// <summary>
    /// Standing after an engagement with an NPC.
    /// </summary>
    STANDING,
    /// <summary>
    /// Playing a quest step's reward animation.
    /// </summary>
    REWARD_ANIM,
}
