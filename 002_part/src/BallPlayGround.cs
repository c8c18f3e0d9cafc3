using UnityEngine;
using System;


/// <summary>
/// BallPlayGround class, keep track of the balls and ground in a level
/// </summary>
[Serializable]
public class BallPlayGround
{

	/// <summary>
	/// Reference to gameobject transform for ground
	/// </summary>
	public Transform _Ground;

	/// <summary>
	/// Reference to gameobject transform for ball
	/// </summary>
	public Transform _Ball;

	/// <summary>
	///  Bool on if ball has been thrown and on the ground
	/// </summary>
	public bool _BallThrown;


	/// <summary>
	/// _Ball stays unset until SetBall is called.
	/// </summary>
	public BallPlayGround(Transform groundobj)
	{
		_Ground = groundobj;
	}// BallPlayGround

	/// <summary>
	/// Set the gameobject reference for the ball and reset the ball thrown flag
	/// </summary>
	public void SetBall(Transform ball)
	{
		_Ball = ball;
		// A newly set ball always starts as not thrown.
		_BallThrown = false;
	}


}//class BallPlayGround
