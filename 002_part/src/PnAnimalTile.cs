/*
 * Runs one tile of the UiPnAnimal game through a timed pop-up cycle. Once activated, a random
 * delay plays the indicator animation and sound. When that animation ends, the tile takes a
 * content texture and voice clip and starts the reveal timer, then rises and becomes interactive.
 * A random hide delay sends it back down, where EndMoveTo releases the texture and, if the tile is
 * still active, restarts the cycle. The cycle advances only through Update, EndMoveTo and
 * OnAnimEnd.
 */
using UnityEngine;

public class PnAnimalTile
{
	
	// PRIVATE MEMBERS

	// timer in seconds for how soon the indicator should pop up after reveal
	private const float	MAX_INDICATOR_TIME	= 3.0f;
	private float		mIndicatorTimer		= MAX_INDICATOR_TIME;
	// timer for how long it is revealed before getting hid
	private const float	MIN_REVEAL_TIME		= 0.25f;
	private const float MAX_REVEAL_TIME		= 0.5f;
	private float		mRevealTimer		= MIN_REVEAL_TIME;
	// timer for how long to hide it for (before starting game logic again)
	private float		mHideTimer			= MAX_REVEAL_TIME;
	
	private UiPnAnimal	mGameApp		= null;
	private UiAnim2D	mTileItem		= null;
	private UiItem		mTileContentItem= null;
	private UiAnim2D	mIndicatorItem	= null;
	private float		mMoveDir		= 0.0f;
	private float		mHideYPos		= 0.0f;
	private float		mRevealedYPos	= 0.0f;
	private float		mMoveToRevealTime	= 0;
	private float		mMoveToHideTime		= 0;
	private float		mMinHideTime		= 0;
	private float		mMaxHideTime		= 0;
	
	private bool		mIndicatorTimerActive		= false;
	private bool		mRevealTimerActive			= false;
	private bool		mHideTimerActive			= false;
	
	/// <summary>
	/// Deactivate clears this and stops the indicator and reveal timers, but a running hide timer
	/// still sends the tile down.
	/// </summary>
	private bool		mbActivated					= false;
	/// <summary>
	/// Consumed in EndMoveTo, so NextQuestion fires once, when this tile next lands in its hidden
	/// position.
	/// </summary>
	private bool		mbNotifyNextQuestionStarting= false;
	
	
	// PUBLIC METHODS
	
	public PnAnimalTile(UiPnAnimal gameApp, UiAnim2D tileItem, UiItem tileContentItem, UiAnim2D indicatorItem, float moveDir,
		float moveToRevealTime, float moveToHideTime, float moveToHideFastTime, 
		float minHideTime, float maxHideTime)
	{
		mGameApp 	= gameApp;
		mTileItem 	= tileItem;	
		mTileContentItem = tileContentItem;
		mIndicatorItem = indicatorItem;
		mTileItem.SetInteractive(false);
		mTileContentItem.SetInteractive(false);
		
		Vector2 itemPos = mTileItem.GetPosition();
		mMoveDir 		= moveDir;
		// The tile's y at construction becomes its hidden position, so it must be built while
		// hidden.
		mHideYPos 		= itemPos.y;
		mMoveToRevealTime 	= moveToRevealTime;
		mMoveToHideTime 	= moveToHideTime;
		// Hide times arrive in milliseconds and are stored in seconds, e.g. 1500 becomes 1.5.
		mMinHideTime 		= minHideTime / 1000.0f;
		mMaxHideTime 		= maxHideTime / 1000.0f;
	}
	
	public void Activate()
	{
		mbActivated 			= true;
		// The 0 converts to float, so this picks a float delay between 0 and 3 seconds.
		mIndicatorTimer 		= Random.Range(0, MAX_INDICATOR_TIME);
		mIndicatorTimerActive 	= true;
	}
	
	public void Deactivate()
	{
		mbActivated 		= false;
		mIndicatorTimerActive 	= false;
		if (mRevealTimerActive)
		{
			// The tile will not move, so return the content texture drawn for this reveal now.
			mGameApp.ReleaseContentTexture( mTileContentItem.GetTexture() );
		}
		mRevealTimerActive	 	= false;
	}
	
	public void Update()
	{
		UpdateIndicatorTimer();
		UpdateRevealTimer();
		UpdateHideTimer();
	}
	
	public void SetNotifyNextQuestionStarting()
	{
		mbNotifyNextQuestionStarting = true;
	}
	
	public void SetInteractive( bool bInteractive )
	{
		mTileItem.SetInteractive(bInteractive);
	}
	
	public void SetVisibility( bool bVisible )
	{
		mTileItem.SetVisibility(bVisible);
	}
	
	public void StopMoveTo()
	{
		mTileItem.StopMoveTo();
	}
	
	public void EndMoveTo()
	{
		// Which move just finished is judged by whether the tile's y exactly equals mRevealedYPos.
		if (IsInRevealedPosition())
		{
			// Arrived at the top: it stays up for a random time between the min and max hide
			// times.
			mHideTimer = Random.Range(mMinHideTime, mMaxHideTime);
			mHideTimerActive = true;
		}
		else
		{
			mGameApp.ReleaseContentTexture( mTileContentItem.GetTexture() );
			if (mbActivated)
			{
				mIndicatorTimer = Random.Range(0, MAX_INDICATOR_TIME);
				mIndicatorTimerActive = true;
			}
			else
			{
				mHideTimerActive = false;
			}
			
			if (mbNotifyNextQuestionStarting)
			{
				mbNotifyNextQuestionStarting = false;
				mGameApp.NextQuestion();
			}
			
			// turn off interactive at the end of a question
			SetInteractive(false);
		}
	}
	
	
	
	public void OnAnimEnd(UiAnim2D item, int aidx)
	{
		// Only the end of animation 1 on this tile's indicator, which OnIndicatorTimerEnd starts,
		// moves the cycle on, and only while the tile is activated.
		if (item.GetName() == this.mIndicatorItem.GetName() &&
			aidx == 1 &&
			mbActivated)
		{
			// The tile is still hidden here; it rises when this 0.25 to 0.5 second timer runs out.
			mRevealTimer 		= Random.Range( MIN_REVEAL_TIME, MAX_REVEAL_TIME );
			mRevealTimerActive 	= true;
			this.mTileItem.Stop();
			// This texture is held until EndMoveTo releases it at the hidden position, or until
			// Deactivate releases it if the tile never rises.
			PnAnimalContentAsset texAsset = mGameApp.GetContentTexture();
			this.mTileContentItem.SetTexture(texAsset.tex);
			mTileItem.SetToolTipSound(texAsset.voClip, "VO_Pool", -10);
		}
	}
	
	
	
	// PRIVATE METHODS
	
	private void UpdateIndicatorTimer()
	{
		if (mIndicatorTimerActive)
		{
			mIndicatorTimer -= Time.deltaTime;
			if (mIndicatorTimer <= 0)
			{
				OnIndicatorTimerEnd();
			}
		}
	}
	
	private void UpdateRevealTimer()
	{
		if (mRevealTimerActive)
		{
			mRevealTimer -= Time.deltaTime;
			if (mRevealTimer <= 0)
			{
				OnRevealTimerEnd();
			}
		}		
	}
	
	private void UpdateHideTimer()
	{
		if (mHideTimerActive)
		{
			mHideTimer -= Time.deltaTime;
			if (mHideTimer <= 0)
			{
				OnHideTimerEnd();
			}
		}
	}

	private void OnIndicatorTimerEnd()
	{
		mIndicatorTimerActive = false; 
		mIndicatorItem.Play(1, 0, 1.0f);
		SnChannel.Play(mGameApp._IndicatorSFX);
	}
	
	private void OnRevealTimerEnd()
	{
		if (!IsInHidePosition())
		{
			Debug.LogError("Reveal Timer went off when not hidden! " + mTileItem.GetName());
		}
		
		mRevealTimerActive = false;
		
		// if we're here, we're hidden...move us back to revealed position
		if (mbActivated)
		{
			// put the tile interactive back on so the sweep can trigger the gameplay to start again
			mTileItem.SetInteractive(true);
			// at the end of the revealed timer, we move back to the reveal position
			MoveToRevealPosition();
			SnChannel.Play(mGameApp._RevealSFX);
			SetInteractive(true);
		}
	}
	
	private void OnHideTimerEnd()
	{
		if (!IsInRevealedPosition())
		{
			Debug.LogError("Hide Timer went off when not revealed! " + mTileItem.GetName());
		}
		
		mHideTimerActive = false;
		MoveToHidePosition(mMoveToHideTime);
	}	
	
	public void StopHideTimer()
	{
		// Keeps the tile up until some other call moves it; EndMoveTo re-arms this timer on the
		// next arrival at the top.
		mHideTimerActive = false;
	}
	
	public void MoveToRevealPosition()
	{
		Vector2 itemPos = mTileItem.GetPosition();
		// Recomputed on each reveal from the current move distance: hide y 300, direction 1 and
		// distance 80 give a revealed y of 220.
		mRevealedYPos = mHideYPos - (mMoveDir * mGameApp.GetMoveDistance() );
		mTileItem.MoveTo( new Vector3(itemPos.x, mRevealedYPos, 0), mMoveToRevealTime );
	}
	
	public void MoveToHidePosition(float moveToHideTime)
	{
		Vector2 itemPos = mTileItem.GetPosition();
		mTileItem.MoveTo( new Vector3(itemPos.x, mHideYPos, 0), moveToHideTime );
	}
	
	public bool IsInHidePosition()
	{
		Vector2 itemPos = mTileItem.GetPosition();
		return itemPos.y == mHideYPos;
	}
	
	public bool IsInRevealedPosition()
	{
		Vector2 itemPos = mTileItem.GetPosition();
		return itemPos.y == mRevealedYPos;
	}
}
