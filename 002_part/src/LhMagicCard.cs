using UnityEngine;
using System;

//MagicCard
//handles behaviour of cards that hold present art
public class LhMagicCard : MonoBehaviour 
{
	
	/// <summary>
	/// Found by name in the scene; both cards and presents expect one "PfLearningHouse" object with
	/// LhLessonMenu.
	/// </summary>
	private LhLessonMenu mLhLessonMenu;

	// which lesson this card holds
	private int mLessonIdx;
	
	//target location
	private Vector3 mDest;
	
	//scale to grow to when presenting
	private Vector3 mFullScale;
	
	//when true, start showing
	private bool mReveal = false;
	
	// finds the menu, and keeps the size the level gives this card as the size it grows to
	void Awake () {
		mLhLessonMenu = (LhLessonMenu)GameObject.Find("PfLearningHouse").GetComponent("LhLessonMenu");
		mFullScale = transform.localScale;
	}
	
	// Update is called once per frame
	void Update () {

		//move and scale this card into view	
		if(mReveal)
		{
			float deltaPos = 0.05f;
			
			// Lerp only nears the target, so arrival is any axis within 0.05 units; then scale
			// snaps to full.
			if(Mathf.Abs(mDest.x - this.transform.position.x) <= deltaPos &&
				Math.Abs(mDest.y - this.transform.position.y) <= deltaPos &&
				Math.Abs(mDest.z - this.transform.position.z) <= deltaPos)
			{
				mReveal = false;
				this.transform.localScale = mFullScale;
				
				mLhLessonMenu.SendMessage("DoneRevealCard");
				
			}else
			{
				// Moves a share of the remaining distance each frame (deltaTime*6.5), so motion
				// slows as it closes in.
				this.transform.position = Vector3.Lerp(this.transform.position,
					mDest,
					Time.deltaTime * 6.5f);
					
				this.transform.localScale = Vector3.Lerp(this.transform.localScale,
					mFullScale, 
					Time.deltaTime * 6.5f);
			}
		}
	}
	
	//when card is clicked, go to that lesson selector
	void OnMouseUp()
	{
		if(WiiFrameUpdate.pWiiSystemFlags == WiiSystemFlags.HELP_ACTIVE)
		{
			return;
		}
		// Skips a click the UI already handled this frame, so one click does not also select a
		// card.
		if(UiInterface.mClickProcessedFrame == Time.frameCount) return;

		mLhLessonMenu.SendMessage("CardSelected", mLessonIdx);
	}
	
	//init variables
	public void InitCard(int idx)
	{
		mLessonIdx = idx;
		mReveal = false;
	}
	
	//fly this card into view
	public void ShowCard(Vector3 start, Vector3 dest)
	{
		mDest = dest;
		this.transform.position = start;
		// Cards always start at a tenth of unit scale and grow toward mFullScale.
		this.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		mReveal = true;		
	}
}
