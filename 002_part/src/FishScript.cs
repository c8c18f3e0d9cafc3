/*
 * Makes a fish jump out of its path and back on a repeating timer, and treats a click on it as an
 * answer in the catch game. Start copies jump speed, height, hang time and interval from the
 * CatchGame component on the "FishingGame" object. Once _StartJump is set, Update runs a state
 * machine of Up, Wait, Down and then None, and restarts at Up each time the local timer reaches
 * the interval. GoUp stops the SplineControl path and pitches the fish as it rises. ComeDown
 * pitches it again on the fall, then levels it and restarts the spline. OnMouseUp counts a right
 * click against CatchGame's _FlyCnt and destroys the fish, and plays wrong-answer audio for any
 * other click.
 */
using UnityEngine;

public class FishScript : MonoBehaviour {
  enum State
  {
    Up,
    Wait,
    Down,
    None
  }

  /// <summary>
  /// These are the fixed yaw and roll that every jump starts from, with pitch set to zero at the
  /// same time.
  /// </summary>
  private const float mYAngle = 300.0f;
  private const float mZAngle = 20.0f;
  private const float mTwoNinety = 15.0f;

  /// <summary>
  /// Pitch per percent of mEndPoint reached, so 100 percent gives 3.6 × 100 = 360 degrees, one full
  /// turn.
  /// </summary>
  private const float mfDegreesPerPercent = 3.6f;

  public string _RightColor;
  public string _FishColor;
  public CatchGameType _Type;

  public bool _StartJump;

  GameObject mCatchGame;
  CatchGame mCatchGameComponent;
  float mWaitTimer = 0.0f;
  State mCurState = State.None;

  float mLocalTimer;
  Vector3 mOriginalPos = new Vector3();
  Vector3 mVel = new Vector3();
  int mJumpSpeed;
  float mJumpHeight;
  int mHangTime;
  float mInterval;
  bool mFirstTime;
  float mCycleTime;
  float mEndPoint;
  float mfNetPercent, mfCumPercent;
  float mPrevRotation, mCurrentRotation, mCalculatedRotation;

  float mfNetPercentDown, mfCumPercentDown;
  float mPrevRotationDown, mCurrentRotationDown, mCalculatedRotationDown;

  /// <summary>
  /// This is static, so it is shared by every fish and never reset here: only the first wrong click
  /// on any fish plays _AudioWrong, and later wrong clicks play _AudioNo.
  /// </summary>
  static bool mbIsFirstWrongFly = true;

  void Start()
  {
    // The game the fish belongs to, and its level's jump: a fish jumps again every interval.
    mCatchGame = GameObject.Find("FishingGame");
    mCatchGameComponent = (CatchGame)mCatchGame.GetComponent("CatchGame");
    mJumpSpeed = mCatchGameComponent.pJumpSpeed;
    mJumpHeight = mCatchGameComponent.pJumpHeight;
    mHangTime = mCatchGameComponent.pHangTime;
    mInterval = mCatchGameComponent.pInterval;
    mCycleTime = mInterval;
    mFirstTime = true;
  }

  // Update is called once per frame
  void Update () {

    if (_StartJump)
    {
      mLocalTimer += Time.deltaTime;
      // Start sets mFirstTime, so the first jump takes the height the fish swims at.
      if (mFirstTime)
      {
        mOriginalPos = transform.position;
        mLocalTimer = 0;
        mCurState = State.Up;
        mFirstTime = false;
        transform.eulerAngles = new Vector3(0, mYAngle, mZAngle);
      }

      // Each time the timer reaches the interval, the jump restarts at Up with pitch reset, even
      // if the previous jump has not finished.
      if (mLocalTimer >= mCycleTime)
      {
        mLocalTimer = 0;
        mCurState = State.Up;
        transform.eulerAngles = new Vector3(0, mYAngle, mZAngle);
      }

      switch (mCurState)
      {
        case State.Up:
          // mEndPoint is the absolute top y, not the jump height, and both GoUp and ComeDown
          // measure their turn percentages against it.
          mEndPoint = mJumpHeight + mOriginalPos.y;
          GoUp();
          break;

        case State.Wait:
          Wait();
          break;

        case State.Down:
          ComeDown();
          break;

        default:
          break;
      }
    }
  }

  void OnMouseUp()
  {
    // Ignore a click that a UI element already handled in this frame.
    if (UiInterface.mClickProcessedFrame == Time.frameCount)
      return;

    // Clicks count only while the game is enabled and the fish is mid-jump; a fish back on its
    // path is in State.None and ignores them.
    if (!mCatchGameComponent._Disabled && mCurState != State.None)
    {
      if (_RightColor.Equals(_FishColor))
      {
        // Each right catch counts _FlyCnt down, and at zero or below the game is restarted through
        // OnRestart.
        mCatchGameComponent._FlyCnt--;

        GameObject particles = (GameObject)Instantiate(mCatchGameComponent._Sparks);
        particles.transform.position = gameObject.transform.position;

        // Stopping the SFX pool first cuts off any sound still playing there, so the right-answer
        // sound is heard at once.
        SnChannel.StopPool("SFX_Pool");
        string[] rightFly = { mCatchGameComponent._SoundRight };
        mCatchGameComponent.PlaySoundFiles(rightFly, "SFX_Pool");

        if (mCatchGameComponent._FlyCnt <= 0)
        {
          Debug.Log("**************************GAMEOVER************************");

          Destroy(gameObject);
          mCatchGameComponent.OnRestart();
        }

        if (gameObject != null)
        {
          Destroy(gameObject);
        }
      }
      else
      {
        string[] fileToPlay = new string[1];
        if (mbIsFirstWrongFly)
        {
          mbIsFirstWrongFly = false;
          fileToPlay[0] = mCatchGameComponent._AudioWrong;
          mCatchGameComponent.PlaySoundFiles(fileToPlay);
        }
        else
	      {
          fileToPlay[0] = mCatchGameComponent._AudioNo;
          mCatchGameComponent.PlaySoundFiles(fileToPlay);
        }

        fileToPlay[0] = mCatchGameComponent._SoundWrong;
        mCatchGameComponent.PlaySoundFiles(fileToPlay, "SFX_Pool");
      }
    }
  }

  void GoUp()
  {
    // Setting the spline speed to zero stops path movement while the fish jumps; ComeDown sets it
    // back to 1.
    SplineControl mSplineControl = (SplineControl)gameObject.GetComponent("SplineControl");
    mSplineControl.Speed = 0.0f;

    Vector3 v = transform.position;
    if (transform.position.y <= (mJumpHeight + mOriginalPos.y))
    {
      // Velocity grows by mJumpSpeed each second, so the fish speeds up as it rises.
      mVel = mVel + new Vector3(0, mJumpSpeed, 0) * Time.deltaTime;
      transform.position = transform.position + mVel * Time.deltaTime;

      // This reduces to y / mEndPoint × 100. With the fish starting at y 2 and a height of 8,
      // mEndPoint is 10, so y 5 gives 50 percent and a target pitch of 180 degrees.
      mfCumPercent = ((100.0f - (((mEndPoint - transform.position.y) / mEndPoint) * 100.0f)));
      if (mfNetPercent != 0.0f)
      {
        mfNetPercent = mfCumPercent - mfNetPercent;
      }
      else
      {
        mfNetPercent = mfCumPercent;
        mPrevRotation = 0.0f;
        mCurrentRotation = mfCumPercent * mfDegreesPerPercent;
      }

      // Rotate is relative, so each frame applies only the change since the previous frame's
      // target, which keeps the total pitch equal to the target. A frame whose target passes 360
      // adds nothing.
      mCalculatedRotation = mfCumPercent * mfDegreesPerPercent;
      mCurrentRotation = mCalculatedRotation - mPrevRotation;

      if (mCalculatedRotation <= 360.0f)
      {
        transform.Rotate(mCurrentRotation, 0, 0);
      }
      else
      {
        transform.Rotate(0, 0, 0);
      }

      mPrevRotation = mCalculatedRotation;
    }
    else
    {
      // Past the top the fish hangs in Wait, which zeroes the velocity built on the way up when it
      // ends.
      mCurState = State.Wait;
    }
  }

  void Wait()
  {
    mWaitTimer += Time.deltaTime;

    Vector3 euler = transform.eulerAngles;
    // Pitch is forced to zero on every frame so the fish hangs level.
    if (euler.x != 0)
    {
      transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, transform.eulerAngles.z);
    }
    // mHangTime is a whole number of seconds, compared against accumulated frame time.
    if (mWaitTimer > mHangTime)
    {
      mWaitTimer = 0;
      mCurState = State.Down;
      // Zero times anything is zero, so the fall starts from rest.
      mVel = new Vector3(0, 0, 0) * Time.deltaTime;
      transform.position = transform.position + mVel * Time.deltaTime;
    }
  }

  void ComeDown()
  {
    if (transform.position.y >= mOriginalPos.y)
    {
      mVel = mVel + new Vector3(0, -mJumpSpeed, 0) * Time.deltaTime;
      transform.position = transform.position + mVel * Time.deltaTime;

      // The percent is counted against mEndPoint, not the jump height. With a start at y 2 and
      // mEndPoint 10, the top (y 10) gives 100 − 80 = 20 percent, or 72 degrees, and y 2 gives 100
      // percent, or 360 degrees.
      mfCumPercentDown = (100.0f - (((transform.position.y - mOriginalPos.y) / mEndPoint) * 100.0f));
      if (mfNetPercentDown != 0.0f)
      {
        mfNetPercentDown = mfCumPercentDown - mfNetPercentDown;
      }
      else
      {
        mfNetPercentDown = mfCumPercentDown;
        mPrevRotationDown = 0.0f;
        mCurrentRotationDown = mfCumPercentDown * mfDegreesPerPercent;
      }

      mCalculatedRotationDown = mfCumPercentDown * mfDegreesPerPercent;
      mCurrentRotationDown = mCalculatedRotationDown - mPrevRotationDown;

      if (mCalculatedRotationDown <= 360.0f)
      {
        transform.Rotate(mCurrentRotationDown, 0, 0);
      }

      mPrevRotationDown = mCalculatedRotationDown;
    }
    else
    {
      // Once the fish is below its start height it is leveled, stopped and set to None, so clicks
      // are ignored, and the spline path resumes.
      Vector3 euler = transform.eulerAngles;
      if (euler.x != 0)
      {
        transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, transform.eulerAngles.z);
      }

      mVel = new Vector3(0, 0, 0) * Time.deltaTime;
      transform.position = transform.position + mVel * Time.deltaTime;
      mCurState = State.None;

      SplineControl mSplineControl = (SplineControl)gameObject.GetComponent("SplineControl");
      mSplineControl.Speed = 1.0f;
    }
  }
}
