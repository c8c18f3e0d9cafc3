/*
 * Drives the truck along splines: one pass along the entry spline, then a switch to a looping
 * spline. Speed ramps between 2 and 18 under gas-pedal calls from other scripts.
 */
using UnityEngine;

public class TruckParade : SplineControl
{
    public Transform _EntrySplineObject;
    public Transform _LoopSplineObject;
    
    const float MIN_SPEED = 2.0f;
    const float MAX_SPEED = 18.0f;
    const float ACCEL_RATE = 4.0f;
    const float BRAKE_RATE = -1.5f;
 
    float mAcceleration = 0;
    float mSpeed = MIN_SPEED;

    public void OnEnable()
    {
        Debug.Log("TruckParade component enabled");
        
        SplineObject = _EntrySplineObject;
        
        //attach to the spline
        CurrentPos = 0;
        Looping = false;
        ResetSpline();
        
        mSpeed = MIN_SPEED;
    }
    
    public override void Update()
    {
        base.Update();
        
        // mEndReached comes from SplineControl; checking the current spline limits the switch to a
        // one-time change.
        if( mEndReached == true  )
        {
            if(SplineObject != _LoopSplineObject)
            {
                Debug.Log("End of spline reached");
                SplineObject = _LoopSplineObject;
                CurrentPos = 0;
                Looping = true;
                ResetSpline( );
            }
        }
    }
    
    public void FixedUpdate()
    {
        // Acceleration starts at 0, so speed holds at 2 until a pedal call. With the gas held,
        // speed climbs from 2 to 18 in 4 s; with it released, speed falls from 18 to 2 in about
        // 10.7 s.
        mSpeed += (mAcceleration * Time.deltaTime);
        
        if(mSpeed > MAX_SPEED)
        {
            mSpeed = MAX_SPEED;
        }
        else if(mSpeed < MIN_SPEED)
        {
            mSpeed = MIN_SPEED;
        }
        
        Speed = mSpeed;
    }
    
    //call these from another script
    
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
        return mAcceleration == ACCEL_RATE;
    }
}
