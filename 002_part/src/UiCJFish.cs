/*
 * Fishing game toolbar that forwards back, menu animation and help clicks to the CatchGame
 * component on the FishingGame object, and animates a speaker icon while that component reports
 * its speaker on.
 */
using UnityEngine;

/// <summary>
/// UiCJFish (FishingGame)
/// </summary>
public class UiCJFish : UiInterface
{
	CatchGame mCatchGameComponent;
	GameObject mCatchGame;
	
	private UiAnim2D uiSpeakerAnim;
	
	static bool mIsSpeakerPlaying;

	public override void ProcessClicked(UiItem item)
	{
		base.ProcessClicked(item);

		if(item.GetName() == "BtnCJFishBack")
		{
			
			mCatchGameComponent.OnExit();
		}
		
		if(item.GetName() == "AniCJFishMenu")
		{
			
			SnChannel.StopPool("VO_Pool");
			
			string[] voString = new string[1];
			voString[0] = mCatchGameComponent._AudioCorrect;
			
			mCatchGameComponent.PlaySoundFiles(voString);
			
			
		}
		
		if(item.GetName() == "BtnCJFishHelp")
		{
			
			string[] voString = new string[1];
			voString[0] = mCatchGameComponent._AudioHelp;
			
			mCatchGameComponent.PlaySoundFiles(voString);
			
			
		}
		
	
	}
	
	
	// Use this for initialization
	public override void Start()
	{
		mCatchGame = GameObject.Find("FishingGame");
		mCatchGameComponent = (CatchGame)mCatchGame.GetComponent(typeof(CatchGame));
		
		uiSpeakerAnim = (UiAnim2D)FindItem("AniSpeakerFX");

		mIsSpeakerPlaying = false; 
		
		// Gives CatchGame a reference back to this interface.
		mCatchGameComponent._ObjUiInterface = this;
	}

	public override void Update()
	{
		base.Update();
		
		// The flag starts the long animation only once for each speaker-on period instead of every
		// frame; it is static, so all instances share it.
		if(mCatchGameComponent.IsSpeakerTurnOn() && (!mIsSpeakerPlaying) )
		{
			mIsSpeakerPlaying = true;

			uiSpeakerAnim.Play(1, 100, 1.4f);
			
		}
		else if(mCatchGameComponent.IsSpeakerTurnOn() == false)
		{
			// While the speaker is off, the short play call runs every frame.
			uiSpeakerAnim.Play(1, 0, 0.1f);
			mIsSpeakerPlaying = false;
		}
	}
}
