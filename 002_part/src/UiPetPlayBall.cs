/*
 * Runs the ball-fetch game: the avatar kicks a chosen ball and the pet chases it. Update does a
 * one-time setup on the first frame, which pauses the avatar, builds the playground and makes the
 * pet face front. On later frames it turns the avatar toward the ball and times the kick, or it
 * sends the pet toward a resting ball and enables the kick button when the avatar is close.
 * StartBallGame spawns a ball and StoptBallGame removes it and reopens the ball menu. The Back
 * button either restarts the last ball or sets mbExitGame, which the next Update handles.
 */
using UnityEngine;

public class UiPetPlayBall : UiInterface
{
    /// <summary>
    /// A kick fires when any axis of the Wii remote's acceleration exceeds this magnitude while the
    /// kick button is enabled.
    /// </summary>
    public const float _ACC_TRIGGER_THRESHOLD       = 2f;

    public TextAsset _TutorialBallTextAsset;
    public TextAsset _TutorialTextAsset;
    public AudioClip _Fetch5Times;
    public AudioClip[] _FetchFeedbacks;

    /// <summary>
    /// Set from the selected ball's data in StartBallGame.
    /// </summary>
    private AudioClip _KickBall;

    private GameObject mToolbarObj;
    private UiToolbar mToolBar;

    private GameObject _Avatar;

    public float _KickForce;

    private bool mCameraSwitched;

    public PsPet mPet;

    private Transform mBall;

    public UiMenu mBallMenu;

    public ObClickable _RackClick;

    public Transform _Ground;

    public BallPlayGround mBallPlayGround;

    private UiItem mKick;
    public UiItem mMenuBkg;

    /// <summary>
    /// Sign of the last turn step (+1 or -1, 0 before the first step), used to detect the turn
    /// direction flipping between frames.
    /// </summary>
    private float mRotateDir;
    private bool mRotation;
    private bool mDoKick;
    /// <summary>
    /// Kick wind-up: 0 means not started, a positive value counts down the 0.3 s delay, and -1
    /// marks it as used so it cannot restart.
    /// </summary>
    private float mKickAnimTimer;

    public CoIdleManager mIdleMgr;

    public Vector3 _PlayBallCamOffset;
    private Vector3 mOldOffset;

    private PetBallData mSelectedBallData;

    /// <summary>
    /// True after the rack was clicked. With a previous ball still selected, Back then restarts
    /// that ball instead of exiting.
    /// </summary>
    public bool mFromRack;

    private int mKickCounter;
    /// <summary>
    /// Kicks left until the next random feedback line.
    /// </summary>
    private int mKickFBCounter;

    /// <summary>
    /// Set by the Back button; the exit itself runs at the top of the next Update.
    /// </summary>
    private bool mbExitGame = false;

    public override void Initialize()
    {
        Debug.Log("~~~~~Initialzing pet ball UI");

        base.Initialize();

        mKick = FindItem("KickBallBtn");
        mMenuBkg = FindItem("MenuBkg");	

        GameObject rack = GameObject.Find("BallRack");
        _RackClick = (ObClickable)rack.GetComponent("ObClickable");

        mIdleMgr = (CoIdleManager) gameObject.GetComponent("CoIdleManager");
		
		
		// The toolbar is found only under PfCommonLevel; without it mToolBar stays null.
		GameObject commonLevel = GameObject.Find("PfCommonLevel");
        if (commonLevel != null)
        {
            Transform temp = commonLevel.transform.Find("PfUiToolbar");
            mToolbarObj = temp.gameObject;
            mToolBar = (UiToolbar)mToolbarObj.GetComponent("UiToolbar");
        }		
    }

    public void OnClick(GameObject obj)
    {
        // A click on the ball rack ends the current game, hides the toolbar and remembers that the
        // player came from the rack.
        if (obj == _RackClick.gameObject)
        {
            MarkInputProcessed();
            Input.ResetInputAxes();
           
            mFromRack = true;
            StoptBallGame();
            mToolBar.SetVisibility(false);
        }
    }
		
    public override void Update()
    {
        // The exit moves the avatar to the exit marker and sends the pet back to it. It also
        // removes the ball, restores global clicking and the idle avatar state, and gives the task
        // reward before disabling this object.
        if (mbExitGame)
        {
            mSelectedBallData = null;
            mCameraSwitched = false;
            mToolBar.SetVisibility(true);
            gameObject.active = false;
			GameObject ballExit = GameObject.Find("PfMarker_PetBallExit");
            AvAvatar.SetPosition(ballExit.transform);
			mPet.MoveToAvatar();
			mPet._FollowFront = false;
            mPet._IdleAnimName = "NavStand";
            mPet.SetState(Character_State.idle);
            StoptBallGame();
			
			ObClickable.pGlobalActive = true;
			
			AvAvatar.pState = AvAvatarState.IDLE;

            SnChannel.StopPool("VO_Pool");

            TaskManager.GiveTaskReward();

            mbExitGame = false;

            return;
        }

        if (!mCameraSwitched)
        {
            // The intro tutorial is tried first; if it does not start, the return tutorial is
            // tried.
            SetInteractive(true);

            if (!TutorialManager.StartTutorial(_TutorialBallTextAsset, "tnPetBallIntro", true, 8))
            {
                TutorialManager.StartTutorial(_TutorialBallTextAsset, "tnPetBallReturn", false, 8);
            }

            mCameraSwitched = true;

            mToolBar.SetVisibility(false);

		    GameObject pbMarker = GameObject.Find("PfMarker_PetBall");

            GameObject pet = GameObject.Find("Pet");

            mPet = (PsPet)pet.GetComponent("PsPet");

            _Avatar = AvAvatar.pObject;
            AvAvatar.SetPosition(pbMarker.transform);
			// The avatar is paused and world clickables are switched off for the whole game; the
			// exit path undoes both.
			AvAvatar.pState = AvAvatarState.PAUSED;
			
			mPet.MoveToAvatar();
			
            ObClickable.pGlobalActive = false;

            // A new playground is built on each entry and shared with the pet, which reads its
            // thrown flag and ball.
            mBallPlayGround = new BallPlayGround(_Ground);
            mPet.mPlayGround = mBallPlayGround;

            mPet._FollowFront = true;
            mPet._IdleAnimName = "NavPlayBallWishful";

            mPet.SetState(Character_State.idle);

            UiCursorManager.SetDefaultCursor("Arrow", true);

            MarkInputProcessed();
            Input.ResetInputAxes();
        }

        if (mBall != null)
        {
            if (mRotation)
            {
                // Both vectors are flattened to the ground plane, so the dot product measures only
                // the yaw angle between the avatar's facing and the ball.
                Vector3 dir = mBall.position - _Avatar.transform.position;
                dir.y = 0f;
                dir.Normalize();

                Vector3 ahead = _Avatar.transform.forward;
                ahead.y = 0f;
                ahead.Normalize();

                float fdot = Vector3.Dot(ahead, dir);

                // The kick animation starts once the ball is anywhere in the front half, and the
                // kick itself lands 0.3 s later.
                if (fdot > 0f && mKickAnimTimer == 0f)
                {
                    AvAvatar.PlayAnim("Kick", WrapMode.Once);
                    mKickAnimTimer = 0.3f;
                }

                // Turning stops within about 18 degrees of the ball (dot above 0.95). A ball
                // almost directly behind gets a fixed 30-degree step, because the cross product
                // gives a weak direction there.
                if (fdot > 0.95f)
                {
                    mRotation = false;
                }
                else if (fdot  < -0.9f)
                {
                    _Avatar.transform.Rotate(0f, 30f, 0f);
                }
                else
                {
                    Vector3 cross = Vector3.Cross(ahead, dir);
                    float turnSpeed = Time.deltaTime * 300f;
                    float s = 1f;

                    // The sign of the cross product's y picks the turn direction at 300 degrees
                    // per second. If the direction flips from the previous frame, the avatar snaps
                    // to face the ball with LookAt instead of turning back and forth.
                    if (cross.y < 0f)
                    {
                        s = -1f;
                        turnSpeed = -turnSpeed;
                    }

                    if (mRotateDir != 0f && mRotateDir != s)
                    {
                        _Avatar.transform.LookAt(_Avatar.transform.position + dir);
                    }
                    else
                    {
                        _Avatar.transform.Rotate(0f, turnSpeed, 0f);
                    }

                    mRotateDir = s;
                }
            }

            if (mKickAnimTimer > 0f)
            {
                mKickAnimTimer -= Time.deltaTime;
                if (mKickAnimTimer <= 0f)
                {
                    mRotation = false;
                    // Setting -1 keeps the zero check above from starting a second kick animation.
                    mKickAnimTimer = -1f;
                    mDoKick = true;
                }
            }
            else if (mDoKick)
            {
                mIdleMgr.ResetIdles();

                mKickCounter++;

                // On the fifth kick the fifth-fetch line plays and the feedback countdown is
                // skipped. Integer Random.Range excludes the upper bound, so resets give 3 and
                // StartBallGame's start value is 1: feedback plays on kicks 1, 4 and 8.
                if (mKickCounter == 5)
                {
                    SnChannel.Play(_Fetch5Times, "VO_Pool", true, null);
                }
                else
                {
                    mKickFBCounter--;

                    if (mKickFBCounter == 0)
                    {
                        mKickFBCounter = Random.Range(3, 4);

                        int randfb = Random.Range(0, _FetchFeedbacks.Length);

                        SnChannel.Play(_FetchFeedbacks[randfb], "VO_Pool", true, null);
                    }
                }

                SnChannel.Play(_KickBall, "SFX_Pool", false, null);

                mDoKick = false;

                Debug.Log("Ball Kicked");

                // Adding 1 to y tilts the kick upward; for a level forward vector this is a
                // 45-degree launch.
                Vector3 dir = _Avatar.transform.forward;
                dir.y += 1f;

                mBall.gameObject.rigidbody.AddForce(dir * _KickForce);

                // Spin is along the avatar's right axis with a random factor of 0.75 to 8 times
                // the kick force.
                mBall.gameObject.rigidbody.AddTorque(_Avatar.transform.right * _KickForce * Random.Range(0.75f, 8f));

                mBallPlayGround._BallThrown = true;

                // After the kick the pet runs after the ball and the avatar returns to idle.
                mPet.DoMoveTo(mBall, false);
				mPet.SetMoveSpeed(mPet._RunSpeed);
	
				AvAvatar.pState = AvAvatarState.IDLE;
				
				AvAvatar.PlayAnim("Idle", WrapMode.Loop);
				
			}
            else
            {
                float fdist = Vector3.Distance(mBall.position, _Avatar.transform.position);

                // The kick button is disabled every frame and re-enabled only while the pet is not
                // holding the ball, the ball has not been thrown, and the avatar is within 1.3
                // units.
                mKick.Disable();

                if (mPet.mBallObj == null)
                {
                    // A resting ball more than 2 units from the avatar makes the pet run after it.
                    if (fdist > 2f && !mBallPlayGround._BallThrown)
                    {
                        mPet.DoMoveTo(mBall, false);
                        mPet.SetMoveSpeed(mPet._RunSpeed);
                    }
                    else
                    {
                        if (!mBallPlayGround._BallThrown && fdist < 1.3f)
                        {
                            mKick.Enable();
                        }
                    }
                }
            }
        }

        if (!mKick.IsDisabled())
        {
            WiiRemote ws = WiiInput.GetControllerState(0);

            if (Mathf.Abs(ws.acceleration.x) > _ACC_TRIGGER_THRESHOLD ||
				Mathf.Abs(ws.acceleration.y) > _ACC_TRIGGER_THRESHOLD ||
				Mathf.Abs(ws.acceleration.z) > _ACC_TRIGGER_THRESHOLD)
            {
                KickBall();
            }
        }

        base.Update();
    }

    public override void ProcessClicked(UiItem item)
    {
        base.ProcessClicked(item);
        if (item.GetName() == "BackBtn")
        {
            MarkInputProcessed();
            Input.ResetInputAxes();
           
            // Back after a rack click with a ball already chosen closes the menu and restarts that
            // ball. Otherwise it stops tutorials and requests the exit.
            if (mFromRack && mSelectedBallData != null)
            {
                mBallMenu.Show(false);
                StartBallGame(mSelectedBallData);
            }
            else
            {
                SetInteractive(false);
                TutorialManager.StopTutorials();
                mbExitGame = true;
            }
        }
        else if (item == mKick)
        {
            KickBall();
        }
        else if (item.GetName() == "HelpBtn")
        {
            mIdleMgr.OnIdlePlay();
        }
    }

    /// <summary>
    /// Starts a kick: it disables the button, clears the avatar root's local rotation and arms the
    /// turn-to-ball sequence that Update runs.
    /// </summary>
    public void KickBall()
    {
        mKick.Disable();

        AvAvatarController ctrler = (AvAvatarController)AvAvatar.pObject.GetComponent("AvAvatarController");
        ctrler.pMainRoot.localEulerAngles = Vector3.zero;

        mRotation = true;
        mKickAnimTimer = 0f;
        mRotateDir = 0f;

        TaskManager.CheckForTaskCompletion("PetNurture", "PlayBall", "", "");
    }

    /// <summary>
    /// Switches between the ball menu (t true) and play (t false). The menu shows its scroll arrows
    /// and background, hides the kick button, blocks rack clicks and pauses the avatar. Both modes
    /// clear any pending kick.
    /// </summary>
    public void EnableMenuItems(bool t)
    {
        UiItem item = null;

        item = FindItem("ScrollRt");
        item.SetVisibility(t);

        item = FindItem("ScrollLt");
        item.SetVisibility(t);

        _RackClick._Active = !t;

        item = FindItem("KickBallBtn");
        item.SetVisibility(!t);

        mMenuBkg.SetVisibility(t);

        mDoKick = false;
        mRotation = false;
        mKickAnimTimer = 0f;

		if (t)
		{
			AvAvatar.pState = AvAvatarState.PAUSED;
		}
		else
		{
			AvAvatar.pState = AvAvatarState.IDLE;		
		}

    }

    //PUBLIC FUNCTIONS

    public void StartBallGame(PetBallData bd)
    {
        mToolBar.SetVisibility(true);
        mToolBar.SetPlayballMode(true);

        TutorialManager.StartTutorial(_TutorialTextAsset, "tnPetPlayBall", true, 12);

        mIdleMgr.ResetIdles();

        // Integer Random.Range(1, 2) gives 1, so the first kick that is not the fifth plays a
        // feedback line.
        mKickFBCounter = Random.Range(1, 2);
        mKickCounter = 0;

        mFromRack = false;

        mSelectedBallData = bd;

        float theta = 0f;
        Vector3 pos = new Vector3();
        // Finds a spot next to the avatar for the new ball and lifts it 0.5 units before spawning.
        UtUtilities.FindPosNextToObject(ref pos, _Avatar, 1f, 10f, ref theta, 30f, true, 10f, 0f);
        pos.y += 0.5f;
        mBall = (Transform)GameObject.Instantiate(bd._Object, pos, Quaternion.identity);
        // The ball goes on the IgnoreGroundRay layer so ground ray casts skip it.
        UtUtilities.SetLayerRecursively(mBall.gameObject, LayerMask.NameToLayer("IgnoreGroundRay"));

        mBallPlayGround.SetBall(mBall);

        _Avatar.SetActiveRecursively(true);

        _KickBall = bd._KickSound;

        Debug.Log("Ball game started with ball = " + mBall.name);
    }

    /// <summary>
    /// Does nothing without a ball. With one, it leaves toolbar play mode, destroys the ball and
    /// reopens the ball menu.
    /// </summary>
    public void StoptBallGame()
    {
        if (mBall != null)
        {
            Debug.LogError("BallGameforce stopped");
            mToolBar.SetPlayballMode(false);
            mIdleMgr.ResetIdles();
            Destroy(mBall.gameObject);
            mBall = null;
            mBallMenu.Show(true);
        }
    }
}
