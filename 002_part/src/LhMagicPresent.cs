using UnityEngine;
using System;

//MagicPresent
//handles behaviour of present in mini-session present art
public class LhMagicPresent : MonoBehaviour {
	
	/// <summary>
	/// Same fly-in as LhMagicCard, but reports DoneRevealPresent and takes no clicks.
	/// </summary>
	private LhLessonMenu mLhLessonMenu;

	//target location
	private Vector3 mDest;
	
	//scale to grow to when presenting
	private Vector3 mFullScale;
	
	//when true, start showing
	private bool mReveal = false;
	
	// finds the menu, and keeps the size the level gives this present as the size it grows to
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
			
			// Done when every axis is within 0.05 of the target; scale then snaps to full size.
			if(Mathf.Abs(mDest.x - this.transform.position.x) <= deltaPos &&
				Math.Abs(mDest.y - this.transform.position.y) <= deltaPos &&
				Math.Abs(mDest.z - this.transform.position.z) <= deltaPos)
			{
				mReveal = false;
				this.transform.localScale = mFullScale;
				
				Debug.Log("present reached target location, stop moving");
				mLhLessonMenu.SendMessage("DoneRevealPresent");
				
			}else
			{
				// Eases in by deltaTime*6.5 of the remaining gap each frame.
				this.transform.position = Vector3.Lerp(this.transform.position,
					mDest,
					Time.deltaTime * 6.5f);
					
				this.transform.localScale = Vector3.Lerp(this.transform.localScale,
					mFullScale, 
					Time.deltaTime * 6.5f);
			}
		}
	}
	
	//presnt this card into view
	public void ShowPresent(Vector3 start, Vector3 dest)
	{
		mDest = dest;
		this.transform.position = start;
		// Starts at 0.1 scale and grows toward mFullScale.
		this.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		mReveal = true;		
	}
}
