/*
 * Drives a character's animation between a looping breathe idle, one-shot fidget idles fired by a
 * countdown, and a one-shot "Play" clip started by TapHat. Update polls flags each frame: the
 * countdown calls PlayIdle, a finished fidget goes through OnEndFidget to queue the breathe idle,
 * and a finished Play clears the tap flags and queues it too. While mPlayHatTap is set,
 * BreatheIdle and ResetFidget return early, so the countdown stays off until Play ends.
 */
using UnityEngine;

public class LhMagicBunny : MonoBehaviour {
	
	private LhLessonMenu mLhLessonMenu;
	private bool mStartBeathe = false;
	public float _FidgetInterval = 15f;
	private float mFidgetTimer = 0;
	private int mFidgetIdx = 1;
	private bool mFidgetTimerActive = false;
	private bool mPlayHatTap = false;
	private bool mPlayingAnim = false;
	private bool mPastHatTap = false;
	private bool mPlayingIdle = false;
	
	void Start () {

		mLhLessonMenu = (LhLessonMenu)GameObject.Find("PfLearningHouse").GetComponent("LhLessonMenu");	
		
		ResetFidget();
	}
	
	void Update () {

		if(mFidgetTimerActive)
		{
			mFidgetTimer -= Time.deltaTime;
			if(mFidgetTimer <= 0)
			{
				PlayIdle();
			}
		}
		
		if(mStartBeathe)
		{
			mStartBeathe = false;
			BreatheIdle();
		}
		
		if(mPlayingIdle && !animation.IsPlaying("Idle1") && 
			!animation.IsPlaying("Idle2") &&
			!animation.IsPlaying("Idle3"))
		{
			mPlayingIdle = false;
			OnEndFidget();
		}
		
		if(mPlayingAnim)
		{
			if(animation.IsPlaying("Play"))
			{
				// mPastHatTap makes the menu hear PlayHatTap only once per Play, at the first
				// frame past 1.33 seconds.
				if(!mPastHatTap && animation["Play"].time >= 1.33f)
				{
					mPastHatTap = true;
					mLhLessonMenu.SendMessage("PlayHatTap");
				}
			}
			else
			{
				mPlayingAnim = false;
				mPastHatTap = false;
				mPlayHatTap = false;
				mStartBeathe = true;
			}
		}
		
	}
	

	void OnEndFidget()
	{
		//play breathe idle after finishing another idle
		//unless we are scrolling
		if(!mPlayHatTap)
		{
			mStartBeathe = true;
		}
	}
	
	public void TapHat()
	{
		mPlayHatTap = true;
		StopFidget();
		animation.wrapMode = WrapMode.Once;
		mPlayingAnim = true;
		mPastHatTap = false;
		animation.CrossFade("Play");
	}
	
	public void BreatheIdle()
	{
		if(mPlayHatTap)
		{
			return;
		}
		ResetFidget();
		animation.wrapMode = WrapMode.Loop;
		animation.CrossFade("BreatheIdle");
	}
	
	private void PlayIdle()
	{
		mFidgetTimerActive = false;
		animation.wrapMode = WrapMode.Once;
		mPlayingIdle = true;
		animation.Play("Idle" + mFidgetIdx);
		// Fidgets cycle Idle1, Idle2, Idle3, then wrap back to Idle1.
		mFidgetIdx++;
		if(mFidgetIdx > 3)
		{
			mFidgetIdx = 1;
		}
	}
	
	public void ResetFidget()
	{
		if(mPlayHatTap)
		{
			return;
		}
		mFidgetTimerActive = true;
		mFidgetTimer = _FidgetInterval;
	}
	
	public void StopFidget()
	{
		mFidgetTimerActive = false;
	}
}
