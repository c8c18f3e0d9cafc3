/*
 * Moves a plain GameObject as a wandering bug without being a component: the caller passes the
 * object in, calls StartBug, then calls UpdateBugLoc once per frame. Each wander leg is a random
 * turn followed by a straight walk, and the heading is flipped whenever the object is outside a
 * fixed XZ rectangle. Color, shape and ID are only stored for callers to read.
 */
using System;
using UnityEngine;

public class BuColorShapeBug
{
	/// <summary>
	/// Wander bounds on the XZ plane; UpdateBugLoc flips the heading on each call that finds the
	/// object outside them.
	/// </summary>
	private const float MIN_X =	-15.0f;
	private const float MAX_X =	2.0f;
	private const float MIN_Z =	-15.0f;
	private const float MAX_Z =	7.0f;

	int mColor;
	int mShape;
	int mBugID;
	GameObject mObject;
	
	bool mBugRotate = false;
	float mBugRotation;
	float mBugRotationCount;
	int mBugSteps;
	bool mStopped = true;
	float mBugSpeed = 0.04f;
	float mBugRotationStep = 0.3f;
	int mBugRotationDir = -1;
	float mPiDiv = (float)Math.PI / 180.0f;
	
	public BuColorShapeBug(int bugColor, int bugShape, int bugID, GameObject bugObj)
	{	
		mColor = bugColor;
		mShape = bugShape;
		mBugID = bugID;
		mObject = bugObj;
		mStopped = true;
	}
	
	public int GetColor()
	{
		return mColor;
	}
	
	public int GetShape()
	{
		return mShape;
	}
	
	public int GetID()
	{
		return mBugID;
	}
	
	public GameObject GetBugObject()
	{
		return mObject;
	}
	
	/// <summary>
	/// Picks a random ground point (y 0) in one quadrant chosen by bugID % 4: 1 low x and low z, 2
	/// high x and low z, 3 low x and high z, anything else high x and high z; the split lies 7.5
	/// past each minimum, so at x -7.5 and z -7.5.
	/// </summary>
	public static Vector3 GetStartLocation(int bugID)
	{
		Vector3 loc = new Vector3(0, 0, 0);
		
		switch (bugID % 4)
		{
			case 1:
				loc = new Vector3( UnityEngine.Random.Range(MIN_X, MIN_X + 7.5f), 0f,
									UnityEngine.Random.Range(MIN_Z, MIN_Z + 7.5f) );
				break;
			case 2:
				loc = new Vector3( UnityEngine.Random.Range(MIN_X + 7.5f, MAX_X), 0f,
									UnityEngine.Random.Range(MIN_Z, MIN_Z + 7.5f) );
				break;
			case 3:
				loc = new Vector3( UnityEngine.Random.Range(MIN_X, MIN_X + 7.5f), 0,
									UnityEngine.Random.Range(MIN_Z + 7.5f, MAX_Z) );
				break;
			default:
				loc = new Vector3( UnityEngine.Random.Range(MIN_X + 7.5f, MAX_X), 0,
									UnityEngine.Random.Range(MIN_Z + 7.5f, MAX_Z) );
				break;
		}
		
		return loc;
	}
	
	public void StartBug()
	{
		// Half the time the bug first walks 30 to 199 calls; otherwise mBugSteps of 0 makes the
		// first UpdateBugLoc choose a turn at once.
		if(UnityEngine.Random.Range(0, 2) == 1)
		{
			mBugSteps = UnityEngine.Random.Range(30, 200);
		}
		else
		{
			mBugSteps = 0;
		}
		mStopped = false;
	}
	
	public void StopBug()
	{
		mStopped = true;
	}
	
	public void UpdateBugLoc()
	{
		if(!mStopped)
		{
			float bugRotation = mObject.transform.rotation.eulerAngles.y;
			if(mBugSteps == 0)
			{
				mBugSteps = UnityEngine.Random.Range(30, 200);
				mBugRotationStep = UnityEngine.Random.Range(5.0f, 30.0f);
				mBugRotation = UnityEngine.Random.Range(0.0f, 360.0f);
				// Speed range here is 0.015 to 0.05 per call.
				mBugSpeed = UnityEngine.Random.Range(0.015f, 0.05f);
				mBugRotate = true;
				mBugRotationCount = 0.0f;
				mBugRotationDir = UnityEngine.Random.Range(-10, 10);
			}
		
			if(mBugRotate)
			{
				if(mBugRotationDir > 0)
				{
					bugRotation += mBugRotationStep;
				}
				else
				{
					bugRotation -= mBugRotationStep;
				}
			
				mBugRotationCount += mBugRotationStep;
				if(mBugRotationCount >= mBugRotation)
				{
					mBugRotate = false;
				}
			}
			else
			{
				mBugSteps--;
			}
		
			if(mObject.transform.position.x < MIN_X || mObject.transform.position.z < MIN_Z ||
				mObject.transform.position.x > MAX_X || mObject.transform.position.z > MAX_Z)
			{
				// Adds 180 to the heading; if the object is still outside on the next call,
				// another 180 is added.
				bugRotation += 180.0f;
			}
			
			if(bugRotation < 0)
			{
				if(bugRotation < -360)
				{
					bugRotation += 360;
				}
			}
			else if(bugRotation > 360)
			{
				bugRotation -= 360;
			}
		
			mObject.transform.rotation = Quaternion.Euler(0, bugRotation, 0);
			// Moves in world space against the sin and cos of the heading, so a heading of 0 steps
			// toward -z.
			mObject.transform.Translate(-mBugSpeed * (float)Math.Sin(bugRotation * mPiDiv),
											0, 
											-mBugSpeed * (float)Math.Cos(bugRotation *mPiDiv),
											Space.World);
		}
	}
}
