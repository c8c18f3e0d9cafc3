/*
 * Drives one bug in a sorting game: it wanders at random inside a fixed rectangle of the XZ plane,
 * is picked up by a mouse release on its body, follows the cursor while carried, and on the next
 * release is handed to UiBuMain either back into play or into the box area. The static mClickedBug
 * and mDragItem are shared by all bugs, so one release is handled by a single bug and at most one
 * bug is carried at a time. The bug only wanders after StartBug has been called.
 */
using System;
using UnityEngine;

/// <summary>
/// Represents a bug in the game.
/// </summary>
public class BuBugBehavior : MonoBehaviour 
{
	/// <summary>
	/// Play area bounds on the XZ plane; mPlayArea is built from these, and the wander code turns a
	/// bug back when it leaves them.
	/// </summary>
	private const float PLAY_AREA_MIN_X =	-16.0f;
	private const float PLAY_AREA_MAX_X =	6.0f;
	private const float PLAY_AREA_MIN_Z =	-16.0f;
	private const float PLAY_AREA_MAX_Z =	9.0f;
	
	/// <summary>
	/// Per-frame distance range for the world-space step, chosen anew each time the bug picks a new
	/// turn.
	/// </summary>
	private const float BUG_SPEED_MIN =			0.01f;
	private const float BUG_SPEED_MAX =			0.07f;
	
	// Public members
	public float BugMinHeight;
	public float BugMaxHeight;
	/// <summary>
	/// The bug being carried, shared by all bugs; a bug can only be picked up while this is null.
	/// </summary>
	public static BuBugBehavior mDragItem;
	
	// Private members
	static Rect mBoxRect = new Rect(-12.5f, 0f, 6f, 6f);
	static Rect mPlayArea = new Rect(PLAY_AREA_MIN_X, PLAY_AREA_MIN_Z, 
									 PLAY_AREA_MAX_X - PLAY_AREA_MIN_X, PLAY_AREA_MAX_Z - PLAY_AREA_MIN_Z);
	/// <summary>
	/// Set by the bug that handled a mouse release; while it is non-null no other bug reacts, and
	/// the owner clears it on its next Update that handles no release.
	/// </summary>
	static BuBugBehavior mClickedBug;
	
	int mColor;
	int mShape;
	int mBugID;
	bool mDragging;
	
	bool mBugRotate = false;
	float mBugRotation;
	float mBugRotationCount;
	/// <summary>
	/// Frames left to walk straight before a new turn is chosen; not counted down while turning.
	/// </summary>
	int mBugSteps;
	bool mStopped = true;
	float mBugSpeed = 0.04f;
	float mBugRotationStep = 0.3f;
	int mBugRotationDir = -1;
	/// <summary>
	/// Degrees-to-radians factor for the Math.Sin and Math.Cos calls in the movement step.
	/// </summary>
	float mPiDiv = (float)Math.PI / 180.0f;
	
	int mSlotID;
	protected UiBuMain mBuMain;
	GameObject mMainRoot;
	
	// Methods:
	
	public virtual void Awake()
	{

	}
	
	// Use this for initialization
	public virtual void Start () 
	{		
		// Needs an object named PfUiBuMain with a UiBuMain component, since mBuMain is used on
		// every Update.
		mBuMain = (UiBuMain)GameObject.Find("PfUiBuMain").GetComponent("UiBuMain");
		
		// Finds a child named MainRoot under a root object with this bug's name; its renderer
		// bounds are the pick area, and SetMainRoot can replace it.
		string mainRootString = "/" + gameObject.name + "/MainRoot";
		mMainRoot = GameObject.Find(mainRootString); // remember the main body parent
	}
	
	/// <summary>
	/// Picks a spawn point on one edge chosen by bugID % 4: 1 is the min-x edge, 2 the min-z edge,
	/// 3 the max-x edge, anything else (0 or a negative remainder) the max-z edge. For example
	/// bugID 6 gives 2, so z is -16 and x falls between -8 and 6; height is random from 1 to 3.
	/// </summary>
	public static Vector3 GetStartLocation(int bugID)
	{
		Vector3 loc = new Vector3(0, 0, 0);
		float height = UnityEngine.Random.Range(1.0f, 3.0f);
		
		switch (bugID % 4)
		{
			case 1:
				loc = new Vector3( PLAY_AREA_MIN_X, height,
									UnityEngine.Random.Range(PLAY_AREA_MIN_Z, PLAY_AREA_MIN_Z + 8) );
				break;
			case 2:
				loc = new Vector3( UnityEngine.Random.Range(PLAY_AREA_MIN_X + 8, PLAY_AREA_MAX_X), height,
									PLAY_AREA_MIN_Z );
				break;
			case 3:
				loc = new Vector3( PLAY_AREA_MAX_X, height, 
									UnityEngine.Random.Range(PLAY_AREA_MIN_Z + 8, PLAY_AREA_MAX_Z) );
				break;
			default:
				loc = new Vector3( UnityEngine.Random.Range(PLAY_AREA_MIN_X + 8, PLAY_AREA_MAX_X), height,
									PLAY_AREA_MAX_Z );
				break;
		}
		
		return loc;
	}
	
	public void SetBugProperties(int bugColor, int bugShape, int bugID)
	{
		mColor = bugColor;
		mShape = bugShape;
		mBugID = bugID;
	}
	
	public void SetMainRoot(GameObject mainRoot)
	{
		mMainRoot = mainRoot;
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
	
	public int GetSlotID()
	{
		return mSlotID;
	}
	
	public void SetSlotID(int slotID)
	{
		mSlotID = slotID;
	}
	
	public void StartBug()
	{
		// Integer Range excludes the maximum, so the bug walks 30 to 199 frames before its first
		// turn.
		mBugSteps = UnityEngine.Random.Range(30, 200);
		mStopped = false;
	}
	
	public void StopBug()
	{
		mStopped = true;
		// Resets to no rotation so a stopped bug sits level and unturned.
		gameObject.transform.rotation = Quaternion.Euler(0, 0, 0);
	}
	
	void Update()
	{	
		// Only a release the UI has not used this frame, with no click shield up and no bug
		// holding the claim, is considered.
		if(Input.GetMouseButtonUp(0) && mClickedBug == null && !mBuMain.IsClickShieldEnabled() &&
			UiInterface.mClickProcessedFrame != Time.frameCount)
		{
			// Only x and z of this point are used, to match the play area and box rectangles.
			Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Vector2 clickPos = new Vector2(pos.x, pos.z);
			
			// A dropped bug goes back into play inside the play area but outside the box, which lies
			// within it; in the box it stays dragged if AddBugToBox refuses it.
			if(mDragging)
			{
				if(mPlayArea.Contains(clickPos) && !mBoxRect.Contains(clickPos))
				{
					mClickedBug = this;
					mDragging = false;
					mDragItem = null;
					mBuMain.AddBugToPlay(this);
					// Height is chosen again between 1 and 3, since carrying holds the bug at 10.
					gameObject.transform.position = new Vector3(pos.x, 
											UnityEngine.Random.Range(1.0f, 3.0f), pos.z);
					gameObject.animation.Play();
					StartBug();
				}
				else if(mBoxRect.Contains(clickPos))
				{					
					mClickedBug = this;
					mDragging = false;
					mDragItem = null;
					if(mBuMain.AddBugToBox(this, clickPos))
					{
						gameObject.animation.Stop();
						StopBug();						
					}
					else
					{
						// Refused: restores the drag state cleared above so the bug keeps
						// following the cursor.
						mDragging = true;
						mDragItem = this;
					}
				}
			}
			else if(mMainRoot)
			{
				// The pick area is the MainRoot renderer's world bounds flattened onto the XZ
				// plane.
				float minX = mMainRoot.renderer.bounds.min.x;
				Rect bRect = new Rect(minX, mMainRoot.renderer.bounds.min.z, 
										mMainRoot.renderer.bounds.size.x, 
										mMainRoot.renderer.bounds.size.z);
				// Picking up removes the bug from play through RemoveBug and starts its wander
				// state so it animates while carried.
				if(bRect.Contains(clickPos) && mDragItem == null)
				{
					mClickedBug = this;
					mDragItem = this;
					mDragging = true;
					StartBug();
					mBuMain.RemoveBug(this);
					if(!gameObject.animation.isPlaying)
					{
						gameObject.animation.Play();
					}
				}
			}
		}
		else if(mClickedBug == this)
		{
			// Drops the shared claim one frame after the release was handled, and lets UiBuMain
			// take clicks again.
			mClickedBug = null;
			mBuMain.pIgnoreClick = false;
		}
		
		if(mDragging)
		{
			Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// A carried bug hovers at height 10 under the cursor.
			gameObject.transform.position = new Vector3(mousePos.x, 10.0f, mousePos.z);
		}
		
		if(!mStopped)
		{
			float bugRotation = gameObject.transform.rotation.eulerAngles.y;
			// New leg: turn a random total of 0 to 360 degrees at 5 to 30 degrees per frame, then
			// walk 30 to 199 frames at a new speed.
			if(mBugSteps == 0)
			{
				mBugSteps = UnityEngine.Random.Range(30, 200);
				mBugRotationStep = UnityEngine.Random.Range(5.0f, 30.0f);
				mBugRotation = UnityEngine.Random.Range(0.0f, 360.0f);
				mBugSpeed = UnityEngine.Random.Range(BUG_SPEED_MIN, BUG_SPEED_MAX);
				mBugRotate = true;
				mBugRotationCount = 0.0f;
				// Integer range gives -10 to 9; values 1 to 9 turn with rising yaw, -10 to 0 with
				// falling yaw.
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
				// The count can overshoot: with a step of 10 and a target of 95, the turn ends
				// after ten frames and 100 degrees.
				if(mBugRotationCount >= mBugRotation)
				{
					mBugRotate = false;
				}
			}
			else
			{
				mBugSteps--;
			}
		
			Vector2 pos = new Vector2(gameObject.transform.position.x, gameObject.transform.position.z);
						
			// Outside the area the heading is replaced by one aimed back inside, based on the edge
			// crossed; with the movement formula below, 10 to 170 degrees moves x down, 170 to 350
			// moves x up, 280 to 440 moves z down and 100 to 260 moves z up.
			if(!mPlayArea.Contains(pos) && !mDragging)
			{
				if(gameObject.transform.position.x > PLAY_AREA_MAX_X)
				{
					bugRotation = UnityEngine.Random.Range(10.0f, 170.0f);
				}
				else if(gameObject.transform.position.x < PLAY_AREA_MIN_X)
				{
					bugRotation = UnityEngine.Random.Range(170.0f, 350.0f);
				}
				else if(gameObject.transform.position.z > PLAY_AREA_MAX_Z)
				{
					bugRotation = UnityEngine.Random.Range(280.0f, 440.0f);
				}
				else
				{
					bugRotation = UnityEngine.Random.Range(100.0f, 260.0f);
				}
				
				mBugRotate = false;
				mBugSteps = UnityEngine.Random.Range(30, 200);
			}
			
			// Keeps the angle within about one turn either way; 440 from the max-z case becomes
			// 80.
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
			
			gameObject.transform.rotation = Quaternion.Euler(0, bugRotation, 0);
			
			if(!mDragging)
			{
				// The bug moves opposite to its sin/cos heading, in world space, so the step follows
				// the heading once only.
				gameObject.transform.Translate(-mBugSpeed * (float)Math.Sin(bugRotation * mPiDiv),
											0, 
											-mBugSpeed * (float)Math.Cos(bugRotation * mPiDiv),
											Space.World);
			}
		}
	}
}
