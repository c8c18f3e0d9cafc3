using UnityEngine;

//MagicHat
//handles lesson select hat positioning and interaction 
public class LhMagicHat : MonoBehaviour 
{
	//normal texture to switch back to on mouse exit
	private Texture mNormalTexture;

	//highlight texture to switch to on mouse enter
	private Texture mHighlightTexture;
	
	//alternate voice to play on mouse enter
	private AudioClip mVo;
	
	//ref to parent
	private LhLessonMenu mLhLessonMenu;
	
	//position identifier
	public int pPos;
	
	//idx for items in mLesson array
	public int pIdx;
	
	//when true: hat is moving
	private bool mMoving = false;
	
	//when true: hat is active (touch enabled, moveable, hightlight on MouseEnter)
	private bool mActive = false;
	
	//when true, set texture to highlight on MouseExit
	private bool mHighlighting = false;
	
	//when true, do not scroll, icon shows lock icon
	private bool mLocked = false;
	
	//where we are going (for moving)
	private Vector3 mDest;
	
	//something has turned this hat off (movieHouse, etc.)
	public bool pLocked
	{
		get { return mLocked; }
	}
	
	//get ref to parent, deactivate
	void Start () {
		// Needs an object named "PfLearningHouse" with LhLessonMenu, or later calls throw.
		mLhLessonMenu = (LhLessonMenu)GameObject.Find("PfLearningHouse").GetComponent("LhLessonMenu");		
		// Hats start inactive on layer 13 until a move ends in position 2.
		SetActive(false);
		
		//in case there was an error bring position is on load
		mHighlighting = false;
	}
	
	void Update () {
		if(mMoving)
		{
			//the smallest distance between two points
			float deltaPos = 0.05f;
			
			//If we are close enough to the location, stop moving
			if(Mathf.Abs(mDest.x - this.transform.position.x) <= deltaPos &&
			   Mathf.Abs(mDest.y - this.transform.position.y) <= deltaPos &&
			   Mathf.Abs(mDest.z - this.transform.position.z) <= deltaPos)
			{
				mMoving = false;
				animation.Stop();
				
				//in current from, enable touching
				if(pPos == 2)
				{
					SetActive(true);				
					// Scroll stays disabled while the intro plays; HatDoneMoving is still sent
					// either way.
					if(!mLhLessonMenu.pIntroPlaying)
					{
						mLhLessonMenu.SendMessage("EnableHatScroll");
					}
				}else
				{
					SetActive(false);
				}
				
				mLhLessonMenu.SendMessage("HatDoneMoving", this.gameObject);
			}else
			{
				this.transform.position = Vector3.Lerp(transform.position, mDest, Time.deltaTime * 3.5f);
			}
		}
	}
	
	//when clicked, set prepvious hat inactive, send scroll left message
	void OnMouseUp()
	{
		if(WiiFrameUpdate.pWiiSystemFlags == WiiSystemFlags.HELP_ACTIVE)
		{
			return;
		}
		
		if(mLhLessonMenu.pIntroPlaying)return;
		
		if(!mActive)return;
		if(mLocked)return;
		if(UiInterface.mClickProcessedFrame == Time.frameCount) return;

		
		// Cleared before messaging so a second click cannot send MouseUpHat again before the hats
		// move.
		mActive = false;
		mLhLessonMenu.SendMessage("MouseUpHat", pIdx);
	}
	
	//when mouse enters, highlight icon
	void OnMouseEnter()
	{
		if(WiiFrameUpdate.pWiiSystemFlags == WiiSystemFlags.HELP_ACTIVE)
		{
			return;
		}
		
		if(mLhLessonMenu.pIntroPlaying)
		{		
			return;
		}
		
		if(!mActive)return;
		
		mHighlighting = true;
	
		UtUtilities.SetObjectTexture(gameObject, 1, mHighlightTexture);
		
		//if alt VO, play it		
		if(mVo!=null)
		{
			//play preempt sound effect
			SnChannel.Play(mVo,"VO_Pool", -15, false, gameObject);
		}
	}
	
	//sets icon back to normal
	void OnMouseExit()
	{
		//tmp, prevent problems moving to/from char cust 
		if(mHighlighting)
		{
			mHighlighting = false;
			
			UtUtilities.SetObjectTexture(gameObject, 1, mNormalTexture);
		}
	}
	
	//set destination, enable motion
	public void MoveHat(Vector3 inDest, int pos)
	{
		// Deactivated first so a moving hat can't be clicked or highlighted.
		SetActive(false);
		pPos = pos;
		mDest = inDest;
		mMoving = true;
	}
	
	//update position, but don't start a new motion interval
	public void SetPos(int pos)
	{
		// Changes only the slot number; activation is left as is.
		pPos = pos;
	}
	
	//set/unset locked
	public void SetLocked(bool inLocked)
	{
		mLocked = inLocked;
	}
	
	//set active (clickable=layers), layer based on active state
	private void SetActive(bool active)
	{
		// Layer 0 makes the hat clickable and 13 does not; mActive and the layer always change
		// together.
		mActive = active;
		
		if(active)
		{
			UtUtilities.SetLayerRecursively(gameObject, 0);
		}else
		{
			UtUtilities.SetLayerRecursively(gameObject, 13);
		}
	}
	
	public void SetTextures(Texture inNormal, Texture inHighlight)
	{
		mNormalTexture = inNormal;
		mHighlightTexture = inHighlight;
	}
	
	//set when hats are set, used in OnMouseEnter 
	public void SetVo(AudioClip inVo)
	{
		mVo = inVo;
	}

}
