/// <summary>
/// What the player's avatar is doing, set through AvAvatar.pState. The avatar's controller moves it
/// by the player's input only while it is IDLE or FREE, and along its spline while it is ONSPLINE or
/// DRIVING; every other state holds it where the game put it.
/// </summary>
public enum AvAvatarState
{
    /// <summary>
    /// NONE is 0: no state; the controller leaves the avatar to the script that moves it.
    /// </summary>
    NONE,
    /// <summary>
    /// Standing under the player's control; the player may walk or click.
    /// </summary>
    IDLE,
    /// <summary>
    /// Running free under the player's control, as a level starts it.
    /// </summary>
    FREE,
    /// <summary>
    /// Held still while a ride or a scene plays.
    /// </summary>
    FROZEN,
    SITTING,
    /// <summary>
    /// Moved along a spline by the controller, as on a dive.
    /// </summary>
    DRIVING,
    /// <summary>
    /// Moved along a spline by the controller, as on a slide.
    /// </summary>
    ONSPLINE,
    /// <summary>
    /// Paused while a level loads or a menu is up.
    /// </summary>
    PAUSED,
    WAIT,
    /// <summary>
    /// The status popup is open.
    /// </summary>
    STATUS,
    /// <summary>
    /// Standing while its interface is off, as while a quest line plays.
    /// </summary>
    IDLE_UI_INACTIVE,
    /// <summary>
    /// Playing the animation of its sub state (AvAvatar.pSubState).
    /// </summary>
    DOING_SUBSTATE,
}
