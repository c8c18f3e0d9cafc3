/*
 * Spline speed controller. The gas pedal methods set the acceleration to +4 or -1.5. FixedUpdate
 * adds the acceleration over time, clamps the result to 2 to 18 and writes it to the inherited
 * Speed. For example, holding the gas takes the speed from 2 to 18 in 4 seconds, while easing off
 * from 18 back to 2 takes about 10.7 seconds.
 */
using UnityEngine;

public class SubParade : SplineControl
{
	const float MIN_SPEED = 2; //m/s
	const float MAX_SPEED = 18;
	const float ACCEL_RATE = 4; //m/s
	const float BRAKE_RATE = -1.5f;
	
	float mSpeed = MIN_SPEED;
	/// <summary>
	/// Starts at 0, so the speed holds at MIN_SPEED until a pedal method is called.
	/// </summary>
	float mAcceleration;
	
	public void OnEnable()
	{
		Debug.Log ("SubParade component enabled");
		CurrentPos = 0f;
		mSpeed = MIN_SPEED;
	}
	
	public void FixedUpdate()
	{
		mSpeed += mAcceleration * Time.deltaTime;
		
		if(mSpeed > MAX_SPEED) mSpeed = MAX_SPEED;
		else if(mSpeed < MIN_SPEED) mSpeed = MIN_SPEED;
		
		Speed = mSpeed;
	}
	
	public void GasPedalDown()
	{
		mAcceleration = ACCEL_RATE;
	}
	
	public void GasPedalUp()
	{
		mAcceleration = BRAKE_RATE;
	}
	
	public bool IsGasPedalDown()
	{
		// An exact comparison works here because only the two constants are ever assigned.
		return (mAcceleration == ACCEL_RATE);
	}
}
