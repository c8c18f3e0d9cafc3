using UnityEngine;


//   -- What this script does: --
// This script performs gesture recognition using the Wiimote accelerometer data.

// What gestures can it recognize?
// - Slide forward:
// - Slide back
// - Vertical Circle
// - Horizontal Up Circle
// - Swing Up
// - Swing Down
// - Swing Left
// - Swing Right

// To see what each gesture should look like please refer to the reference Word document.

public class WiiSimpleGestureRecognition : MonoBehaviour 
{
	// Public constants
	public const float ACC_TRIGGER_THRESHOLD = 1.2f;
	/// <summary>
	/// Sample clamping in AddAccBuffer uses its own limit of 3.4 per axis, not this constant.
	/// </summary>
	public const float ACC_CLAMP_THRESHOLD = 3.2f;
	
	// Constants for circle gesture specifications
	public const float CIRCLE_IDLE_FILTER_THRESHOLD = 0.3f;				
	/// <summary>
	/// Direction filter keeps a sample when any axis change is at least this multiple of the
	/// average change, e.g. 1.3 x 0.2 = 0.26.
	/// </summary>
	public const float CIRCLE_DIRECTION_FILTER_THRESHOLD_MODIFIER = 1.3f;
	/// <summary>
	/// Number of leading gravity-removed samples skipped before idle filtering for button-A
	/// gestures.
	/// </summary>
	public const int CIRCLE_FILTER_START_OFFSET = 5;
	
	// Constants for swing gesture specifications
	public const float SWING_IDLE_FILTER_THRESHOLD = 0.0f;
	/// <summary>
	/// With zero threshold and modifier, swing gestures keep every sample through both filters.
	/// </summary>
	public const float SWING_DIRECTION_FILTER_THRESHOLD_MODIFIER = 0.0f;
	public const int SWING_FILTER_START_OFFSET = 0;
	
	// Constants for Z slide gesture specifications
	public const float Z_SLIDE_AXIAL_RATIO_THRESHOLD = 1.5f;
	/// <summary>
	/// Circle test needs radial spread around z more than twice the axial range, and the smallest
	/// radial magnitude above 0.2 of the largest.
	/// </summary>
	public const float Z_AXIS_CIRCLE_RAD_TO_AXIAL_RATIO_THRESHOLD = 2.0f;
	public const float Z_AXIS_CIRCLE_MIN_TO_MAX_RADIAL_RATIO_THRESHOLD = 0.2f;
	public const float MAX_X_TO_Z_SWING_RATIO_THRESHOLD = 1.5f;
	public const float Z_SLIDE_INITIAL_ACC_XZ_MAG_THRESHOLD = 1.2f;
	public const float WIIMOTE_AVERAGE_UP_THRESHOLD = 0.0f;
	
	[System.NonSerialized]
	public bool mbGestureRecognitionActive = false;
	[System.NonSerialized]
	public bool mbGestureInProgress = false;							// Flag for gesture recognition class
	
	// Constants
	private const int ACC_BUFFER_SIZE = 100;
	/// <summary>
	/// Update processes a gesture only when the raw sample count exceeds this, so at least 8
	/// samples.
	/// </summary>
	private const int VALID_GESTURE_THRESHOLD = 7;						// This constant specifies the number of samples that can be considered a "valid gesture"
																							//   If not enough samples have been recorded (e.g. - due to a misread), the gesture is considered "no gesture"
	private const int VALID_FILTERED_GESTURE_THRESHOLD = 3;

	
	// Buffers
	[System.NonSerialized]
	public Vector3[] mAccBuffer = new Vector3[ACC_BUFFER_SIZE];					// Holds the acceleration data of the input gesture data
	[System.NonSerialized]
	public int mAccBufferValidCount = 0;									// Indicates number of valid samples in the buffer
	[System.NonSerialized]
	public Vector3[] mAccWithoutGravityBuffer = new Vector3[ACC_BUFFER_SIZE];	// Holds the acceleration data of teh input gesture data with gravity removed
	[System.NonSerialized]
	public Vector3[] mFilteredAccBuffer = new Vector3[ACC_BUFFER_SIZE];		// Holds the gravity-removed acceleration data that has been filtered
	[System.NonSerialized]
	public Vector3[] mIdleFilterBuffer = new Vector3[ACC_BUFFER_SIZE];			// Holds the gravity-removed acceleration data that has been filtered to remove samples that have very small accelerations involved
	[System.NonSerialized]
	public int mFilteredAccBufferValidCount = 0;								// Indicates number of valid samples in the filtered data buffer
	[System.NonSerialized]
	public int mIdleFilterValidCount = 0;										// Indicates number of valid samples in the idle filtered data buffer
																				// - It is possible for sensor data to be set to relatively small values, which is reset to zero if
																				// these values are not above a certain threshold
	
	
	// Filter-related variables
	[System.NonSerialized]
	public float mIdleFilterThreshold;											// Threshold value for idle filter (samples are removed if they are below this threshold)
	[System.NonSerialized]
	public float mDirectionFilterThresholdModifier;								// The modifier for the threshold for direction filter (a sample is removed if the magnitude of the change in acceleration is less than this modifer found by (idle filter threshold * modifier))
	[System.NonSerialized]
	public int mFilterStartOffset;												// Offset to start filtering at. (e.g. - for a circle movement, a shake could precede and offset the data we are actually outputting)
	
	
	// Statistical variables
	[System.NonSerialized]
	public Vector3 mGravity = new Vector3();										// The average Wiimote acceleration that is non-user movement related, and describes the local axis of the Wiimote
																				// (i.e. - in what way does the Wiimote experience gravity?)
	[System.NonSerialized]
	public Vector3 mLocalWeightedAverageAcc = new Vector3();						// Weighted average acceleration where the weights can be determined by evaluating change in acceleration (delta acc)
	[System.NonSerialized]
	public Vector3 mWorldWeightedAverageAcc = new Vector3();						// Weighted average acceleration relative to the world axes
	[System.NonSerialized]
	public Vector3 mAxisDotMotionDir = new Vector3();							// Dot products of gesture movement with (x, y, z) axes
	[System.NonSerialized]
	public Vector3 mMaxRadialAccMags = new Vector3();							// Values indicating the maximum acceleration magnitude that is radial to the (x, y, z) axes
	[System.NonSerialized]
	public Vector3 mMinRadialAccMags = new Vector3();							// Values indicating the minimum acceleration magnitude that is radial to the (x, y, z) axes
	[System.NonSerialized]
	public Vector3 mMaxAxialAccMags = new Vector3();							// Values indicating the maximum acceleration magnitude that is in line with the (x, y, z) axes
	[System.NonSerialized]
	public Vector3 mMinAxialAccMags = new Vector3();							// Values indicating the minimum acceleration magnitude that is in line with the (x, y, z) axes
	[System.NonSerialized]
	public Vector3 mMaxRadToAxialRatios = new Vector3();							// Vector3 containing ratios of mMaxRadialAccMags to mMaxAxialAccMags
	[System.NonSerialized]
	public Vector3 mMinToMaxRadRatios = new Vector3();							// Vector3 containing ratios of mMinRadialAccMags to mMaxRadialAccMags
	[System.NonSerialized]
	public float mMaxXtoZRatio = 0.0f;											// Value indicating the maximum X acceleration to maximum Z acceleration ratio

	[System.NonSerialized]
	public Vector2 mWiiMoteVerticalOrientation;									// (x, y) vertical orientation of the Wiimote (for data that is constantly being read)
	[System.NonSerialized]
	public Vector2 mInitialWiiMoteVerticalOrientation;							// (x, y) vertical orientation of the Wiimote when we detected the gesture command.  Used to verify vertical movements.
	[System.NonSerialized]
	public Vector2 mFinalWiiMoteVerticalOrientation;							// (x, y) vertical orientation of the Wiimote when we detect the end of the gesture.  Used to verify vertical movements.

	// Output
	[System.NonSerialized]
	public Gestures mRecognizedGesture = Gestures.NoGestureRecognized;			// The recognized gesture
	[System.NonSerialized]
	public string[] mGestureNames = new string[]{"Slide Forward", "Slide Back",
												 "Vertical Circle", "Horizontal Up Circle",
												 "Swing Up", "Swing Down", "Swing Left", "Swing Right",
												 "Inputting Gesture", "No Gesture Recognized"}; // Names of individual Gestures, defined in enum
	[System.NonSerialized]
	public GestureInitType mGestureInitType = GestureInitType.Void;
	
	
	// Initialize accelerometer buffer
	private void InitAccBuffer()
	{
		// Initialize acceleration sample count
		mAccBufferValidCount = 0;
		mFilteredAccBufferValidCount = 0;
		mIdleFilterValidCount = 0;
		
		// Initialize statistical variables
		this.mGravity = Vector3.zero;
		this.mLocalWeightedAverageAcc = Vector3.zero;
		this.mWorldWeightedAverageAcc = Vector3.zero;
		this.mAxisDotMotionDir = Vector3.zero;
		this.mMaxRadialAccMags = Vector3.zero;
		this.mMinRadialAccMags = Vector3.zero;
		this.mMaxAxialAccMags = Vector3.zero;
		this.mMinAxialAccMags = Vector3.zero;
		this.mMaxXtoZRatio = 0.0f;
		this.mMaxRadToAxialRatios = Vector3.zero;
		this.mMinToMaxRadRatios  = Vector3.zero;
		// Captures orientation at gesture start; the final value is taken when ProcessData runs.
		this.mInitialWiiMoteVerticalOrientation = this.mWiiMoteVerticalOrientation;
		this.mFinalWiiMoteVerticalOrientation = Vector3.zero;
		
		// Initialize recognized gesture
		this.mRecognizedGesture = Gestures.InputtingGesture;
	}
	
	// Append acceleration data to buffer (uses the A button as the "beginning gesture command")
	private void AddAccBuffer(WiiRemote inWiiRemote)
	{
		// Once 100 samples are held, further samples are dropped while the gesture continues.
		if( mAccBufferValidCount >= ACC_BUFFER_SIZE )
		{
			Debug.Log("Buffer full");
			return;	
		}
		
		Vector3 inputAcceleration = inWiiRemote.acceleration;
		
		// Limit the input acceleration.  There seems to be some bugginess with the INIT_Vector3_MADE_WIRELESS_BUTTON and reports of excessively large accelerations.
		if( inputAcceleration.x > 3.4f )
			inputAcceleration.x = 3.4f;
		else if( inputAcceleration.x < -3.4f )
			inputAcceleration.x = -3.4f;

		if( inputAcceleration.y > 3.4f )
			inputAcceleration.y = 3.4f;
		else if( inputAcceleration.y < -3.4f )
			inputAcceleration.y = -3.4f;
		
		if( inputAcceleration.z > 3.4f )
			inputAcceleration.z = 3.4f;
		else if( inputAcceleration.z < -3.4f )
			inputAcceleration.z = -3.4f;
		
		// Otherwise, add the new acceleration sample to the buffer
		mAccBuffer[mAccBufferValidCount] = inputAcceleration;
		mAccBufferValidCount++;
	}
	
	// Remove "outlier" acceleration data from the control buffer
	private void FilterData()
	{
		// Verify filter settings for the correct gesture
		if(mGestureInitType == GestureInitType.ButtonA)
		{
			mIdleFilterThreshold = CIRCLE_IDLE_FILTER_THRESHOLD;
			mDirectionFilterThresholdModifier = CIRCLE_DIRECTION_FILTER_THRESHOLD_MODIFIER;
			mFilterStartOffset = CIRCLE_FILTER_START_OFFSET;
		}
		else
		{
			mIdleFilterThreshold = SWING_IDLE_FILTER_THRESHOLD;
			mDirectionFilterThresholdModifier = SWING_DIRECTION_FILTER_THRESHOLD_MODIFIER;
			mFilterStartOffset = SWING_FILTER_START_OFFSET;
		}
		
		mIdleFilterValidCount = 0;
		
		// --- Idle Filter: Remove data below threshold ---
		for( int i = mFilterStartOffset; i < mAccBufferValidCount - 1; i++ )
		{
			// Idle Filter
			if(mAccWithoutGravityBuffer[i].magnitude >= mIdleFilterThreshold)
			{
				mIdleFilterBuffer[mIdleFilterValidCount] = mAccWithoutGravityBuffer[i];
				mIdleFilterValidCount++;
			}
		}
		
		// Index 0 of the delta buffer stays zero; deltas start at 1, comparing each kept sample
		// with the one before.
		Vector3[] deltaAccBuffer = new Vector3[mIdleFilterValidCount];
		Vector3 accSum = new Vector3();
		
		for( int i = 1; i < mIdleFilterValidCount; i++ )
		{
			// Calculate dif between elements
			deltaAccBuffer[i].x = Mathf.Abs(mIdleFilterBuffer[i].x - mIdleFilterBuffer[i - 1].x);
			deltaAccBuffer[i].y = Mathf.Abs(mIdleFilterBuffer[i].y - mIdleFilterBuffer[i - 1].y);
			deltaAccBuffer[i].z = Mathf.Abs(mIdleFilterBuffer[i].z - mIdleFilterBuffer[i - 1].z);
			
			accSum += deltaAccBuffer[i];
		}
		
		// Divided by the full kept count though only count-1 deltas exist, e.g. 4 samples give 3
		// deltas over 4.
		Vector3 avgDeltaAcc = accSum/(float)mIdleFilterValidCount;
		
		// First element goes into the filtered data buffer
		mFilteredAccBufferValidCount = 1;
		mFilteredAccBuffer[0] = mIdleFilterBuffer[0];
		
		for( int i = 1; i < mIdleFilterValidCount; i++ )
		{
			// Every subsequent element goes in only if the change in acc is large enough
			if( (deltaAccBuffer[i].x >= (mDirectionFilterThresholdModifier * avgDeltaAcc.x)) ||
				(deltaAccBuffer[i].y >= (mDirectionFilterThresholdModifier * avgDeltaAcc.y)) ||
				(deltaAccBuffer[i].z >= (mDirectionFilterThresholdModifier * avgDeltaAcc.z)) )
			{
				mFilteredAccBuffer[mFilteredAccBufferValidCount] = mIdleFilterBuffer[i];
				mFilteredAccBufferValidCount++;
			}
		}
	}
	
	// Processing complete buffer of accelerometer data to:
	// 1. Remove noise
	// 2. Remove gravity
	// 3. Compute statistics on accelerations
	private void ProcessData()
	{
		// Recorded before any early return, so it is set even when no gesture is recognized.
		this.mFinalWiiMoteVerticalOrientation = this.mWiiMoteVerticalOrientation;
		
		// Find average acceleration of sensor (where we calculate this makes it independent of Wiimote's rotation in x, y, z)
		for( int i = 0; i < mAccBufferValidCount - 1; i++ )
		{
			mGravity += mAccBuffer[i];
		}
		
		// Calculate average gravity acceleration, excluding last sample
		mGravity /= mAccBufferValidCount - 1;
		
		// Normalize average gravitational acceleration
		Vector3 normalizedGravity = mGravity.normalized;
		
		// Calculate acceleration without gravity, excluding last sample
		for( int i = 0; i < mAccBufferValidCount - 1; i++ )
		{
			mAccWithoutGravityBuffer[i] = mAccBuffer[i] - mGravity;
		}
		
		// Must run after gravity removal, as both filters read mAccWithoutGravityBuffer.
		this.FilterData();

		// Check the validity of the sample data.  If no real gesture was drawn, return.
		if( mFilteredAccBufferValidCount < VALID_FILTERED_GESTURE_THRESHOLD )
		{
			Debug.Log("Not enough Valid filtered data");
			mRecognizedGesture = Gestures.NoGestureRecognized;
			return;
		}
		
		// Calculate weighted average acceleration
		Vector3 deltaAcceleration = new Vector3();
		// Iterate from first to second-last elements with the sample delta acceleration
		// (first-to-last)
		for( int i = 0; i < mFilteredAccBufferValidCount - 1; i++ )
		{
			// (last-to-first)
			deltaAcceleration = mFilteredAccBuffer[i + 1] - mFilteredAccBuffer[i];
			// Calculate vector3's magnitude, and multiply by normalized delta acceleration to yield non-normalized average vector
			mLocalWeightedAverageAcc += deltaAcceleration.magnitude * deltaAcceleration;
		}
		
		// Transform local weighted average Vector3 to the world XYZ axes.
		Matrix4x4 toWorldMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.FromToRotation(mGravity, -Vector3.up), Vector3.one);
		mWorldWeightedAverageAcc = toWorldMatrix.MultiplyVector(mLocalWeightedAverageAcc);

		// -- Find the Maximum and Minimum radial/axial projections of each filtered acceleration sample --
		ComputeAxialDistribution(Vector3.right);
		ComputeAxialDistribution(Vector3.up);
		ComputeAxialDistribution(Vector3.forward);
		
		// Compute the ratios given the axial distribution, and verify shaking motion
		ComputeDistributionRatios();
	}
	
	private void AnalyzeData()
	{
		Vector3 normalizedWorldWeightedAverageAcc = mWorldWeightedAverageAcc.normalized;
		
		// Determine which gesture we are inputting
		mRecognizedGesture = Gestures.NoGestureRecognized;
		
		// Calculate cosine similarities component-wise to the (x, y, z) axes
		this.mAxisDotMotionDir.x = Vector3.Dot(normalizedWorldWeightedAverageAcc, -Vector3.right);
		this.mAxisDotMotionDir.y = Vector3.Dot(normalizedWorldWeightedAverageAcc, Vector3.up);
		this.mAxisDotMotionDir.z = Vector3.Dot(normalizedWorldWeightedAverageAcc, Vector3.forward);
		
		float cosSimAxisThreshold = 0.5f; // value that x, y, or z must exceed to be considered "in that axis"
		
		// Check Circles first
		if( mGestureInitType == GestureInitType.ButtonA )
		{
			// Check for vertical/horizontal circles
			if( (this.mMinToMaxRadRatios.z > Z_AXIS_CIRCLE_MIN_TO_MAX_RADIAL_RATIO_THRESHOLD) &&
				(this.mMaxRadToAxialRatios.z > Z_AXIS_CIRCLE_RAD_TO_AXIAL_RATIO_THRESHOLD) )
			{
				// The sign of averaged gravity on z tells whether the remote faced up, separating
				// horizontal from vertical circles.
				if( mGravity.z < WIIMOTE_AVERAGE_UP_THRESHOLD )
				{
					mRecognizedGesture = Gestures.HorizontalUpCircle;
				}
				else
				{
					mRecognizedGesture = Gestures.VerticalCircle;
				}
			}
			else if( (this.mAxisDotMotionDir.z > cosSimAxisThreshold) && (this.mMaxRadToAxialRatios.z < Z_SLIDE_AXIAL_RATIO_THRESHOLD) )
			{
				mRecognizedGesture = Gestures.SlideForward;
			}
			// Check for Slide Back
			else if( (this.mAxisDotMotionDir.z < -cosSimAxisThreshold) && (this.mMaxRadToAxialRatios.z < Z_SLIDE_AXIAL_RATIO_THRESHOLD) )
			{
				mRecognizedGesture = Gestures.SlideBack;
			}
		}
		// Check for Swings
		else if( mGestureInitType == GestureInitType.PositiveZAxisAcc )
		{
			// Need to determine which way the dot product vector is pointing
			if( this.mAxisDotMotionDir.x > cosSimAxisThreshold )
			{
				mRecognizedGesture = Gestures.SwingRight;
			}
			else if( this.mAxisDotMotionDir.x < -cosSimAxisThreshold )
			{
				mRecognizedGesture = Gestures.SwingLeft;
			}
			else if( this.mAxisDotMotionDir.y > 0 )
			{
				mRecognizedGesture = Gestures.SwingUp;
			}
			else if( this.mAxisDotMotionDir.y <= 0 )
			{
				mRecognizedGesture = Gestures.SwingDown;
			}
		}
		// NOTE: Can add more gestures here
	}
	
	// Computes and sets the Max and Min (Radial and Axial) acceleration distributions against each axis (x, y, z)
	private void ComputeAxialDistribution(Vector3 inAxis)
	{
			float localMaxRadialMagnitude = 0.0f; // Maximum magnitude for radial acceleration sample
			// Starts at infinity so the first sample always sets the minimum.
			float localMinRadialMagnitude = float.PositiveInfinity; // Minimum magnitude for radial acceleration sample
			float localMaxAxialMagnitude = 0.0f; // Maximum magnitude for axial acceleration sample
			// Axial extremes start at zero, so the max is never negative and the min never
			// positive; their difference is the range spanning zero.
			float localMinAxialMagnitude = 0.0f; // Minimum magnitude for ecceleration sample
			
			for( int i = 0; i < mFilteredAccBufferValidCount; i++ )
			{
				// -- Compare each sample to find the max and minimum, both radial and axially --
				// Axial vector along X-axis
				Vector3 axialAccVector = Vector3.Scale(inAxis, mFilteredAccBuffer[i]);
				// Radial vector is the difference
				Vector3 radialAccVector = mFilteredAccBuffer[i] - axialAccVector;
				
				// Find magnitudes of vectors and compare with previous maximums
				
				// Maximum comparison on radial axis
				float radAccMagnitude = radialAccVector.magnitude;
				if( radAccMagnitude > localMaxRadialMagnitude )
				{
					localMaxRadialMagnitude = radAccMagnitude;
				}
				
				// Minimum comparison on radial axis
				if( radAccMagnitude < localMinRadialMagnitude )
				{
					localMinRadialMagnitude = radAccMagnitude;
				}
				
				// Maximum and Minimum comparison on axial axis (Note: must use the signed scalar, because the axial vector must point along the axis)
				float axialAccScalar = 0.0f;
				// With a unit axis only one component is nonzero, giving the signed projection,
				// e.g. -0.8 for a backward push on z.
				if(axialAccVector.x != 0.0f)
				{
					axialAccScalar = axialAccVector.x;
				}
				else if(axialAccVector.y != 0.0f)
				{
					axialAccScalar = axialAccVector.y;
				}
				if(axialAccVector.z != 0.0f)
				{
					axialAccScalar = axialAccVector.z;
				}
				
				if( axialAccScalar > localMaxAxialMagnitude )
				{
					localMaxAxialMagnitude = axialAccScalar;
				}
				
				if( axialAccScalar < localMinAxialMagnitude )
				{
					localMinAxialMagnitude = axialAccScalar;
				}
			}
 
			// Assign values to buffers
			if(inAxis.x != 0.0f)
			{
				this.mMaxRadialAccMags.x = localMaxRadialMagnitude;
				this.mMinRadialAccMags.x = localMinRadialMagnitude;
				this.mMaxAxialAccMags.x = localMaxAxialMagnitude;
				this.mMinAxialAccMags.x = localMinAxialMagnitude;
			}
			// Assign values to buffers
			else if(inAxis.y != 0.0f)
			{
				this.mMaxRadialAccMags.y = localMaxRadialMagnitude;
				this.mMinRadialAccMags.y = localMinRadialMagnitude;
				this.mMaxAxialAccMags.y = localMaxAxialMagnitude;
				this.mMinAxialAccMags.y = localMinAxialMagnitude;
			}
			// Assign values to buffers
			else if(inAxis.z != 0.0f)
			{
				this.mMaxRadialAccMags.z = localMaxRadialMagnitude;
				this.mMinRadialAccMags.z = localMinRadialMagnitude;
				this.mMaxAxialAccMags.z = localMaxAxialMagnitude;
				this.mMinAxialAccMags.z = localMinAxialMagnitude;
			}
	}
	
	// Computes ratios of acceleration distributions (assuming that the respective buffers have already been filled; otherwise divide by zero)
	private void ComputeDistributionRatios()
	{
			//This foarmula accounts for the negative acceleration.
			mMaxRadToAxialRatios.x = 2 * mMaxRadialAccMags.x/(mMaxAxialAccMags.x - mMinAxialAccMags.x);
			mMaxRadToAxialRatios.y = 2 * mMaxRadialAccMags.y/(mMaxAxialAccMags.y - mMinAxialAccMags.y);
			mMaxRadToAxialRatios.z = 2 * mMaxRadialAccMags.z/(mMaxAxialAccMags.z - mMinAxialAccMags.z);
			
			mMinToMaxRadRatios.x = mMinRadialAccMags.x/mMaxRadialAccMags.x;
			mMinToMaxRadRatios.y = mMinRadialAccMags.y/mMaxRadialAccMags.y;
			mMinToMaxRadRatios.z = mMinRadialAccMags.z/mMaxRadialAccMags.z;
			
			mMaxXtoZRatio = mMaxAxialAccMags.x / mMaxAxialAccMags.z;
	}
	
	public enum GestureInitType
	{
		ButtonA = 0,
		PositiveZAxisAcc,
		NegativeZAxisAcc,
		Void
	}
		
	public enum Gestures
	{
		SlideForward = 0,
		SlideBack,
		VerticalCircle,
		HorizontalUpCircle,
		SwingUp,
		SwingDown,
		SwingLeft,
		SwingRight,
		InputtingGesture,
		NoGestureRecognized,
		// The pet stage's names for the gestures above, one each, so each trick has its gesture.
		FigureEight = HorizontalUpCircle,
		LowRSJCustom = VerticalCircle,
		RaiseFromDeadCustom = SlideBack,
		Shake = SlideForward,
		UpSwipe = SwingUp,
		VerticalSwipe = SwingDown,
		HorizontalSwipe = SwingLeft,
		RT = SwingRight
	}
	
	void Update()
	{
		if (!this.mbGestureRecognitionActive)
		{
			return;
		}
		
		// Grab input WiiMote state
		WiiRemote inputWiimote = WiiInput.GetControllerState(0);
		// Read every frame so InitAccBuffer and ProcessData can capture start and end orientation.
		this.mWiiMoteVerticalOrientation = inputWiimote.verticalOrientation;
		
		// We are not currently in a gesture
		if(!this.mbGestureInProgress)
		{
			// Boolean check
			bool beginGesture = false;
			
			// Button A begins circle or slide gestures; otherwise a z reading above 1.2 begins a
			// swing.
			if(inputWiimote.GetButtonDown(WiiButton.A))
			{
				this.mGestureInitType = GestureInitType.ButtonA;
				beginGesture = true;
			}
			else
			{
				if(inputWiimote.acceleration.z > ACC_TRIGGER_THRESHOLD)
				{
					this.mGestureInitType = GestureInitType.PositiveZAxisAcc;
					beginGesture = true;
				}
			}
			
			// Holding button A down can begin the gesture
			if(beginGesture)
			{
				// We are now inputting a gesture
				this.mbGestureInProgress = true;
				
				// Initialize the Acceleration Buffer (i.e. - Clear it)
				this.InitAccBuffer();
				this.SendMessage("GestureStarted",SendMessageOptions.DontRequireReceiver);
				
				// Append current acceleration data to the buffer
				this.AddAccBuffer(inputWiimote);
			}
		}
		else
		{
			// Between either releasing A, or extending upwards and waiting a second,
			// we either queue or drop the gesture
			// We are currently in a gesture
			
			// Boolean check
			bool endGesture = false;
			
			// Holding button A down can begin the gesture
			if((this.mGestureInitType == GestureInitType.ButtonA) && inputWiimote.GetButtonUp(WiiButton.A))
			{
				endGesture = true;
			}
			else if((this.mGestureInitType == GestureInitType.PositiveZAxisAcc) && inputWiimote.acceleration.z <= ACC_TRIGGER_THRESHOLD)
			{
				endGesture = true;
			}
			// Still inputting gesture
			else
			{
				// Append current acceleration data to the buffer
				this.AddAccBuffer(inputWiimote);
			}
			
			if(endGesture)
			{
				// Check the validity of the sample data.  If no real gesture was drawn, return.
				if( this.mAccBufferValidCount > VALID_GESTURE_THRESHOLD )
				{
					this.ProcessData();	// Process buffer (noise removal, filtering, remove gravity, statistics)
					
					this.AnalyzeData(); // Perform gesture recognition and set this.mRecognizedGesture value
					
					// Still true here because the flag is cleared only after this block, so
					// GestureOver is sent after each processed gesture.
					if( this.mbGestureInProgress )
					{
						this.SendMessage("GestureOver",SendMessageOptions.DontRequireReceiver);
					}
				}
				// Not enough samples, just drop the gesture
				else
				{
					mRecognizedGesture = Gestures.NoGestureRecognized;
					Debug.Log("mAccBufferValidCount <= VALID_GESTURE_THRESHOLD, no valid gesture detected");
				}
				
				// Reset after any end, valid or dropped, so the next frame can start a new
				// gesture.
				this.mbGestureInProgress = false;
				
				this.mGestureInitType = GestureInitType.Void;
			}
		}
	
	}
}
