using UnityEngine;

/// <summary>
/// A star in the dot-connecting game; clicks are forwarded to DtDotsMain as "DotSelected" with this
/// star's index.
/// </summary>
public class DtStar : MonoBehaviour
{
    int mIdx;
    DtDotsMain mDtMain;
    private AudioClip mRolloverVo;
    bool mSpin = false;
    bool mStopping = false;

    public Texture _DefaultTexture;
    public Texture _WrongTexture;

    float mWrongTimer = 0;
    bool mWrongTimerActive = false;

    bool mPulseActive = false;
    Vector3 mOrigScale;
    Vector3 mPulseScale = new Vector3(0.28f, 0.28f, 0.28f);
    Vector3 mCurTargetScale;

    bool mActive;

    public int pIdx
    {
        get { return mIdx; }
        set { mIdx = value; }
    }

	// Use this for initialization
    void Start()
    {
        mDtMain = (DtDotsMain)(GameObject.Find("PfDtMain").GetComponent("DtDotsMain"));
        mOrigScale = transform.localScale;
        mActive = true;
    }

    // rotate the stars as part of our sparkle effect. Spin until stopped, then settle at 0 degrees.
    void Update()
    {
        if (mSpin)
        {
            // spin = 200 degrees per sec
            transform.Rotate(Vector3.forward * Time.deltaTime * 200f);
            if (mStopping)
            {
                // Rounded so the 10-degree window can be tested on whole degrees; both 0 and 360
                // are checked because eulerAngles wraps.
                float ang = Mathf.RoundToInt(transform.eulerAngles.z);
                int targetang = 0;
                int targetang2 = 360;
                // At 200 degrees per second a frame moves a few degrees, so a 10-degree window is
                // wide enough to be hit while spinning.
                int bounds = 10;

                if (Mathf.Abs(targetang - ang) <= bounds ||
                    Mathf.Abs(targetang2 - ang) <= bounds)
                {
                    mSpin = false;
                    mStopping = false;
                    transform.eulerAngles = new Vector3(0, 0, 0);
                }
            }
        }

        // reset the star once the wrong timer runs out
        if (mWrongTimerActive)
        {
            mWrongTimer -= Time.deltaTime;
            if (mWrongTimer <= 0)
            {
                ResetStar();
            }
        }

        // handle pulsing
        if (mPulseActive)
        {
            float thresh = 0.05f;

            float x1 = mCurTargetScale.x;
            float x2 = transform.localScale.x;
            float y1 = mCurTargetScale.y;
            float y2 = transform.localScale.y;
            float z1 = mCurTargetScale.z;
            float z2 = transform.localScale.z;

            // see if we have achieved target scale and then switch
            // The two conditionals are responsible for the target moving from orig to pulse and back
            if (Mathf.Abs(x1 - x2) <= thresh &&
                Mathf.Abs(y1 - y2) <= thresh &&
                Mathf.Abs(z1 - z2) <= thresh)
            {
                // Flips the target between the pulse scale and the original scale each time the
                // current one is reached within 0.05.
                if (mCurTargetScale == mPulseScale)
                {
                    mCurTargetScale = mOrigScale;
                }
                else
                {
                    mCurTargetScale = mPulseScale;
                }
            }

            // lerp toward current target scale
            transform.localScale = Vector3.Lerp(transform.localScale, mCurTargetScale, Time.deltaTime * 2);
        }
    }

    void OnMouseUp()
    {
        if (!mActive)
        {
            return;
        }

        // Ignores a click already consumed by a UI item this frame.
        if (UiInterface.mClickProcessedFrame == Time.frameCount)
        {
            return;
        }
        mDtMain.SendMessage("DotSelected", mIdx);
    }

    public void SpinStar()
    {
        // Stars stay unclickable while spinning; mActive is not set back to true here.
        mActive = false;
        ResetStar();
        mSpin = true;
        mStopping = false;
    }

    public void StopSpin()
    {
        // drop us out of spin mode only when we reach our end position -- see Update()
        mStopping = true;
    }

	
    // show the wrong texture for a second
    public void ShowWrong()
    {
        UtUtilities.SetObjectTexture(gameObject, 0, _WrongTexture);
        mWrongTimer = 1f;
        mWrongTimerActive = true;
    }

    public void ShowNext()
    {
        // Captured before pulsing so ResetStar can restore the size the star had when it became
        // the next target.
        mOrigScale = transform.localScale;

        // start growing
        mCurTargetScale = mPulseScale;

        // start the pulsing process
        mPulseActive = true;
    }

    void ResetStar()
    {
        mWrongTimerActive = false;
        mPulseActive = false;
        // Restores the scale captured in ShowNext or Start, ending any pulse mid-growth.
        transform.localScale = mOrigScale;
        UtUtilities.SetObjectTexture(gameObject, 0, _DefaultTexture);
    }

    public void SetVO(AudioClip inVo)
    {
        mRolloverVo = inVo;
    }

    void OnMouseEnter()
    {
        if (!mActive)
            return;

        if (mRolloverVo != null)
            SnChannel.Play(mRolloverVo, "VO_Pool", -5, false, gameObject);
    }
}
