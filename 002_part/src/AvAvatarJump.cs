using UnityEngine;

[System.Serializable]
public class AvAvatarJump
{
	/// <summary>
	/// Being off the ground longer than this counts as a jump start.
	/// </summary>
	public float _TimeSinceOnGround;		// time indicates jump start if off ground greater than time
	public float _MinJumpHeight;			// height of tap jump
	public float _MaxJumpHeight;			// height of full jump
	/// <summary>
	/// Holding jump this long reaches the maximum height; shorter holds land between minimum and
	/// maximum.
	/// </summary>
	public float _MaxJumpTime;				// time to hold down jump until jump is full height
}
