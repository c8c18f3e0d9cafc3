/*
 * Handles clicks for the story retell screen, routing each clicked item by name to the
 * SrStoryBookAnimation on PfSrStoryBookObject. It cycles the help clips, and Back either ends the
 * CM round and shows the done dialog or leaves for the LearningHouse level.
 */
using System;
using UnityEngine;

public class UiSrStoryRetell : UiInterface
{
	private SrStoryBookAnimation mStoryBookAnim;
	private UiXsAppButtons mToolbarInterface;
	private UiXsDoneDB mDoneDB;
	
	/// <summary>
	/// Index of the next help clip, wrapping after each play, e.g. with three clips 0, 1, 2, 0.
	/// </summary>
	private int mToggleHelpVOBit;
	
	// Use this for initialization
	public override void Start()
	{	
		base.Start();
		mStoryBookAnim = (SrStoryBookAnimation)GameObject.Find("PfSrStoryBookObject").GetComponent("SrStoryBookAnimation");
		mToolbarInterface = (UiXsAppButtons)GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsAppButtons");
		mDoneDB = (UiXsDoneDB)GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsDoneDB");
		Debug.Log("mStoryBookAnim: " + mStoryBookAnim);
	}
	
	public override void ProcessClicked( UiItem item )
	{
		base.ProcessClicked(item);
		Debug.Log("clicked item name: " + item.GetName());
		String itemName = item.GetName();
		
		if (itemName == "BtnSrScrollLeft")
		{
			mStoryBookAnim.TurnPageBack();
		}
		else if (itemName == "BtnSrScrollRight" )
		{
			mStoryBookAnim.TurnPage();
		}
		else if (itemName == "BtnSrListenAgain")
		{
			mStoryBookAnim.TurnPageBackToStartFromEnd();
		}
		else if (itemName == "XsBtnSpeaker")
		{
			mStoryBookAnim.PlayPageVO();
		}
		else if (itemName == "BtnDoneDB")
		{
			Debug.Log("BtnDoneDB clicked");
			QuitGame();
		}
		else if (itemName == "XsBtnHelp")
		{
			SnChannel.Play(mStoryBookAnim._HelpVOs[mToggleHelpVOBit], "VO_Pool", true);
			mToggleHelpVOBit = (mToggleHelpVOBit + 1) % mStoryBookAnim._HelpVOs.Length;
		}
		else if (itemName == "XsBtnBack")
		{
			// Back after the story is read closes the round as complete and shows the done dialog;
			// before that it leaves without ending the round.
			if (mStoryBookAnim.mbStoryReadCompleted)
			{
				SetInteractive(false);
				mStoryBookAnim.mCM.EndRound(true);
				mDoneDB.Show(true);
			}
			else
			{
				QuitGame();
			}
		}
	}
	
	public override void EndColorBlendTo(UiItem item)
	{
		base.EndColorBlendTo(item);
		if (item.GetName() == "BtnSrListenAgain")
		{
			// Only a fade ending at full alpha, the listen-again fade-in, makes the button
			// clickable; the fade-out ends at alpha 0.
			if (item.GetBlendColor().a == 1)
			{
				item.SetInteractive(true);
			}
		}
	}
	
	private void QuitGame()
	{
		SetVisibility(false);
		mToolbarInterface.SetVisibility(false);
		RsResourceManager.LoadLevel("LearningHouse");
	}
}
