/*
 * Routes the catching game's UI clicks to the CatchGame component on the CatchingGame object, and
 * animates a speaker icon while that game reports its speaker on. Start links the two both ways by
 * setting _ObjUiInterface.
 */
using UnityEngine;

/// <summary>
/// Manages the UI for the catching game.
/// </summary>
public class UiEleanorCatch : UiInterface 
{	
	// Private members: --------------------------------------------------------
	CatchGame mCatchGameComponent;
	GameObject mCatchGame;
	UiAnim2D mUiSpeakerAnim;
	/// <summary>
	/// Static, so it is shared by all instances; it keeps the long speaker animation from
	/// restarting every frame.
	/// </summary>
	static bool mIsSpeakerPlaying;
	// Public methods: ---------------------------------------------------------
	public override void ProcessClicked(UiItem item)
	{
		base.ProcessClicked(item);
		
		if (item.GetName() == "BtnECatBack")
		{
			mCatchGameComponent.OnExit();
 		}
		
		if(item.GetName() == "AniECatMenu")
		{
			// Stops the VO_Pool sounds before the correct-answer audio is replayed.
			SnChannel.StopPool("VO_Pool");
			string[] lArray = {mCatchGameComponent._AudioCorrect};
			mCatchGameComponent.PlaySoundFiles(lArray);
		}
		
		if(item.GetName () == "BtnECatHelp")
		{
			string[] lArray = {mCatchGameComponent._AudioHelp};
			mCatchGameComponent.PlaySoundFiles(lArray);
		}
	}
	
	// Use this for initialization
	public override void Start ()
	{
		mCatchGame = GameObject.Find("CatchingGame");
		mCatchGameComponent = (CatchGame)mCatchGame.GetComponent("CatchGame");
		mUiSpeakerAnim = (UiAnim2D)FindItem("AniSpeakerFX");
		mIsSpeakerPlaying = false;
		mCatchGameComponent._ObjUiInterface = this;
	}
	
	// Update is called once per frame
	public override void Update () 
	{
		base.Update();
	
		if (mCatchGameComponent.IsSpeakerTurnOn() && !mIsSpeakerPlaying)
		{
			mIsSpeakerPlaying = true;
			mUiSpeakerAnim.Play(1, 100, 0.4f);
		}
		else if (!mCatchGameComponent.IsSpeakerTurnOn())
		{
			mUiSpeakerAnim.Play(1, 0, 0.1f);
			mIsSpeakerPlaying = false;
		}
	}
}
