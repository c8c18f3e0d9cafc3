using System;
using UnityEngine;

// This is the primary controller class for the Nintendo WiiMotes
// A Simple check whether the controller is pressed

[Serializable]
public class WiiMote
{


// GESTURE CONTROLL
	public const float ACC_PLAY_RADIUS = 0.0f;
	
    private static float mDirSpeedMax;
    private static Vector3 mDirNormal = new Vector3();
	
	public const float ACC_SENSITIVITY = 1.0f;
    public const float ACC_MAX = 3.3999f;
    public const float ACC_DAMP = 0.6f;

    private static Vector3 mNewAcc = new Vector3();
    private static Vector3 mLastAcc = new Vector3();

    private static Vector3 mDirVector = new Vector3();
    public static Vector3[] _WiiDirBuffer = new Vector3[256];

  	public const float DIR_VEC_DAMP = 0.9f;
  	public const float DIR_SPEED_MIN = 0.2f;
   	public const float DIR_SPEED_DAMP = 0.98f;
    
	// Controller Control
	private static bool mGestureRecognition = false;
	/// <summary>
	/// Bit i enables controller i. 0x1 polls only controller 0.
	/// </summary>
	private static int mControllerMask = 0x00000001;
	private static uint mNbControllers = 1;
    private static WiiRemote[] mRemote = new WiiRemote[4];
	private static WiiPadInfo[] mPadInfo = new WiiPadInfo[4];
	/////////////////////////////////////////////////////////////////////////////////////
	public static WiiRemote[] _WiiMoteBuffer = new WiiRemote[256];
    public static uint _WiiGestureCounter = 0;
	
	////////////////////
	// WiiMote Paremeters - public set get
	
    public static uint pNbControllers {
        get { return mNbControllers; }
        set { mNbControllers = value; }
    }

    public static bool pGestureRecognition {
        get {
            return mGestureRecognition;
        }
        set {
            mGestureRecognition = value;
        }
    }
	
	//WIIMOTE START BUTTON PRESSED
	public static bool WiiRemoteCheckForHomeButton()
	{
		for (int i = 0; i < 4; i++)	
		{
			if ((mControllerMask & (1 << i)) == 0) continue;
            if (mRemote[i].GetButtonDown(WiiButton.Home)) return true;	//WiiRemote
		}
		return false;
	}
	
	//////////////////////
	// WII MOTE CONTROLS
	//
	
    public static void GetWiiRemoteInput() {
        for (int i = 0; i < 4; i++) {
            if ((mControllerMask & (1 << i)) == 0) continue;
            mRemote[i] = WiiInput.GetControllerState((uint)i);
        }
		// Controller 0 is refreshed even if masked out, because GetWiiRemoteValues falls back to
		// slot 0.
		mRemote[0] = WiiInput.GetControllerState(0);
    }

    private static void WiiMoteInitSampler() {
        mDirNormal.x = 1.0f;
        mDirNormal.z = 0.0f;
        mDirNormal.y = 0.0f;
        mDirVector.z = 0.0f;
        mDirVector.y = 0.0f;
        mDirVector.x = 0.0f;
    }


    private static void WiiMoteProcessBuffer() {
        float f1;
        Vector3 accDelta = new Vector3();

        // Walks the buffer backwards, from index _WiiGestureCounter down to 1.
        for (int i = 0; i < _WiiGestureCounter; i++) {
            // Get Data
            mNewAcc = _WiiMoteBuffer[_WiiGestureCounter - i].acceleration;
            // normalize values so , they are not too small
            if ((mNewAcc.x < -ACC_MAX) || (mNewAcc.x > ACC_MAX))
                mNewAcc.x = (accDelta.x *= ACC_DAMP) + mLastAcc.x;
            else accDelta.x = mNewAcc.x - mLastAcc.x;

            // As for x, a reading beyond ±ACC_MAX is replaced by the last value plus the previous
            // delta times ACC_DAMP. For example, a delta of 0.5 becomes 0.3. In range, the delta
            // is recomputed.
            if ((mNewAcc.y < -ACC_MAX) || (mNewAcc.y > ACC_MAX))
                mNewAcc.y = (accDelta.y *= ACC_DAMP) + mLastAcc.y;
            else accDelta.y = mNewAcc.y - mLastAcc.y;

            if ((mNewAcc.z < -ACC_MAX) || (mNewAcc.z > ACC_MAX))
                mNewAcc.z = (accDelta.z *= ACC_DAMP) + mLastAcc.z;
            else accDelta.z = mNewAcc.z - mLastAcc.z;

            // Stored after substitution, so the next delta is taken from the replaced value.
            mLastAcc = mNewAcc;
			// The vector direction is slowly reduced
            mDirVector.x *= DIR_VEC_DAMP;
            mDirVector.y *= DIR_VEC_DAMP;
            mDirVector.z *= DIR_VEC_DAMP;
            // The direction is reduced if movement happens in z-direction
            f1 = accDelta.z;
            if (f1 < 0) f1 = -f1;
            // The weight is 1 - dz². A dz of 0.5 gives 0.75, and |dz| >= 1 adds nothing to x and
            // y.
            f1 = 1 - f1 * f1;
            if (f1 > 0) {
                mDirVector.x += f1 * accDelta.x;
                mDirVector.y += f1 * accDelta.y;
            }
            // z is held at 0, so the direction lies in the x/y plane only.
            mDirVector.z = 0.0f;
            // the speed record is damped, so that slow acceleration can take over.
            mDirSpeedMax *= DIR_SPEED_DAMP;
            // new calculation of directional speed with square distance
            f1 = Mathf.Sqrt(mDirVector.x * mDirVector.x + mDirVector.y * mDirVector.y + mDirVector.z * mDirVector.z);
            // The normal updates only if the length reaches DIR_SPEED_MIN and beats the decaying
            // max. At 0.98 per sample, a max of 1.0 falls to about 0.49 after 35 samples.
            if ((f1 >= DIR_SPEED_MIN) && (f1 >= mDirSpeedMax)) {
                mDirSpeedMax = f1;
                // The length is at least DIR_SPEED_MIN here, so this never divides by zero.
                f1 = 1 / f1;
                // Vector normalization
                mDirNormal.x = f1 * mDirVector.x;
                mDirNormal.y = f1 * mDirVector.y;
                mDirNormal.z = f1 * mDirVector.z;

                Debug.Log("Vector Normal f1 = " + f1);
                Debug.Log("acceleration.ToString() = " + _WiiMoteBuffer[_WiiGestureCounter - i].acceleration.ToString());
                f1 = _WiiMoteBuffer[_WiiGestureCounter - i].accelerationSpeed;
                Debug.Log("accelerationSpeed.ToString() = " + f1.ToString());
                Debug.Log("accelerationMagnitude.ToString() = " + _WiiMoteBuffer[_WiiGestureCounter - i].accelerationMagnitude.ToString());
                Debug.Log("Direction Vector = " + mDirVector.ToString());
                Debug.Log("Swing Direction = " + mDirNormal.ToString());
            }
        }
    }
	
    public static WiiRemote GetWiiRemoteValues(int nbcontroller) {
        if ((mControllerMask & (1 << nbcontroller)) == 0) {
            // A controller outside the mask gets controller 0's state.
            return mRemote[0];
        } 
		return mRemote[nbcontroller];
    }

    // Gives back the WiiMote DataFormat

    public static WiiDataFormat GetWiiRemoteDataFormat(int nbcontroller) {
        if ((mControllerMask & (1 << nbcontroller)) == 0)
            return WiiDataFormat.noData;
        return mRemote[nbcontroller].dataFormat;
    }
	
	// if two players play this is the mouse button assignment to the player
	public static void SetWiiMouseButtons(WiiButton butleft, WiiButton butright) {
		// Mapping 0 is the left button, mapping 1 the right.
		WiiInput.SetMouseButtonMapping(0,butleft);
		WiiInput.SetMouseButtonMapping(1,butright);
	}

	// Stops all playabcks of the WiiController function
	public static void StopWiiContollersFunctions() {
		for (int i = 0; i < 4; i++)	
		{
			if ((mControllerMask & (1 << i)) == 0) continue;
			WiiInput.StopRumbleMotorPlayback(i);
			WiiInput.StopRemoteAudio(i);
		}
	}

	// Returns if there was an error in the connection of one of the controllers.
	public static uint GetWiiContollersStatus() {
		// The last flag found sets i*256 plus a code from 1 to 5. Codes: 1 low battery, 2 sound buffer
		// near empty, 3 disconnected, 4 communication error, 5 slow data.
		uint contstat = 0;
		for (uint i = 0; i < mNbControllers; i++) {
			if (WiiInput.IsPadInfoReady(i)) {
				mPadInfo[(int)i] = WiiInput.GetPadInfo(i);
				// Battery and sound flags are read only when pad info is ready and both results
				// are zero.
				if ((mPadInfo[(int)i].result == 0) && (mPadInfo[(int)i].asyncResult == 0)) {
					// Check low Battery
					if (mPadInfo[(int)i].lowBattery)
						contstat = i*256+1;
					//Check sound buffer near empty
					if (mPadInfo[(int)i].soundBufferNearEmpty)
						contstat = i*256+2;
				}
			}
			// This uses mRemote as filled by the last GetWiiRemoteInput call.
			if (mRemote[(int)i].error != WiiErrorStatus.noError) {
				if ((int)mRemote[(int)i].error == (int)WiiErrorStatus.controllerDisconnected)
					contstat = i*256+3;
				//Check if error in communication with the remote
				if ((int)mRemote[(int)i].error == (int)WiiErrorStatus.communicationError) 
					contstat = i*256+4;
				//Check if data reception too slow
				if ((int)mRemote[(int)i].error == (int)WiiErrorStatus.dataReceptionError) 
					contstat = i*256+5;
			}
		}
        return (contstat);
	}
}
