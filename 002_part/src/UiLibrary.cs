/*
 * Sets up the library screen and routes its clicks. Initialize starts a coroutine that waits for
 * the avatar status image, finds the scroll arrows, removes the load screen, and greys out books
 * past the avatar's reached level. In in-store mode it also picks the first cutscene entry
 * matching product progress. ProcessClicked loads a level per button: the picked cutscene or
 * Neighborhood on back, and StStoryBook with a stored index per book. The arrows swap pages of
 * three books, and any click that disables this interface stops tutorials.
 */
using System;
using System.Collections;
using UnityEngine;

public class UiLibrary : UiInterface
{
	//button for previous page
	private UiItem mLeftArrow;
	
	//button for next page
	private UiItem mRightArrow;


	/// <summary>
	/// A field left at -1 matches any value; _Scene is the level that back loads when the entry
	/// matches.
	/// </summary>
	[Serializable]
	public class CutSceneInfo
	{
		public int _PlayThrough = -1;
		public int _Level = -1;
		public int _Mission = -1;
		public int _Step = -1;
		public string _Scene = "";
	}
	public CutSceneInfo[] _CutSceneMap;
	
	
	/// <summary>
	/// Stays empty when no entry matches, which sends back to Neighborhood.
	/// </summary>
	private string mCutSceneName = "";

	public override void Initialize ()
	{
		base.Initialize();
		AvAvatarStatus.Init();
		StartCoroutine(SetupScene());
	}
	
	private IEnumerator SetupScene()
	{
		Debug.Log("SetupScene starting....");
		while(!AvAvatarStatus.pIsImageReady)yield return false;
		
		Debug.Log("AvAvatarStatus is image ready: "+AvAvatarStatus.pIsImageReady);
		mLeftArrow = FindItem("BtnLiScrollLt");
		mRightArrow = FindItem("BtnLiScrollRt");

		RsResourceManager.DestroyLoadScreen();

		UiItem abcBtn = FindItem("BtnLiABCBook");
		if (null != abcBtn)
		{
			abcBtn.SetInteractive(true);
			abcBtn.ClearChildItems();
		}

        	int levelCount = AvAvatarStatus.pLevelCount;
        	int lvl = AvAvatarStatus.pLevel;
        	int quest = AvAvatarStatus.pExperience;
        	// True once experience has reached the amount needed for the current level.
        	bool levelCompleted = (AvAvatarStatus.pExperience >= AvAvatarStatus.pExperienceNeeded);
        	Debug.Log("SetupScene level count: " + levelCount + " level = " + lvl + " quest = " + quest);
		//Setup the status display buttons
		for (int i = 0; i < levelCount; i++)
		{
            		//super lame..oh well..
            		if (i < lvl)
            		{
            		}
            		else if (i == lvl && levelCompleted)
            		{
            		}
           		else
	            	{
        			// Only books with i above lvl, or i equal to lvl when that level isn't
        			// complete, reach here. For example, with lvl 2 incomplete, i 0 and 1 are
        			// skipped, i 2 shows quest progress, and i 3 and up get progress 0. Names are
        			// one-based and two-digit, so i 0 gives Book01.
        			string bookName = "Book" + (i + 1).ToString("00");
	                	UiButton button = (UiButton)FindItem(bookName);
				
                		if (button != null)
				{
				        if (i == lvl)
				        {
						button.SetTexture(AvAvatarStatus.GetStatusImage(i, quest));
				        }
				        else
				        {
						button.SetTexture(AvAvatarStatus.GetStatusImage(i, 0));
						Debug.Log("XXXXXXXX" + bookName + " is grey");
				        }
				        // Each status book set here stops taking clicks.
				        button.SetInteractive(false);
				}
				else
				{
					Debug.LogError("WARNING: NO STATUS ITEM NOT FOUND: " + bookName);
				}
			}
 		}
		
		if (WiiFrameUpdate.pGameMode == GameMode.INSTORE)
		{ //check if there's a cutscene to play.
			Debug.Log("CURR PETS:" + ProductData.pInstance.UnlockedPets 
				+ ", CURR PLAY:" + ProductData.pInstance.PlayThrough
				+ ", CURR LEVEL:" + ProductData.pInstance.Level
				+ ", CURR MISSION:" + ProductData.pInstance.Mission
				+ ", CURR STEP:" + ProductData.pInstance.Step);
			CutSceneInfo[] PlaythroughCutScenes = _CutSceneMap;
			int len = PlaythroughCutScenes.Length;
			for (int i = 0; i < len; ++i)
			{
				CutSceneInfo info = PlaythroughCutScenes[i];
				// The break keeps the first match, so more specific entries have to come earlier
				// in _CutSceneMap.
				if ((info._PlayThrough == -1 || ProductData.pInstance.PlayThrough == info._PlayThrough)
					&& (info._Level == -1 || ProductData.pInstance.Level == info._Level)
					&& (info._Mission == -1 || ProductData.pInstance.Mission == info._Mission)
					&& (info._Step == -1 || ProductData.pInstance.Step == info._Step))
				{
					mCutSceneName = info._Scene;
					break;
				}
			}
		}
	}
	
	public override void ProcessClicked( UiItem item )
	{
		// Every click is ignored until avatar status is ready.
		if(! AvAvatarStatus.pIsReady)return;
		
		if( item.GetName() == "BtnLiBack" )
		{
			enabled = false;
			if (mCutSceneName.Length > 0)
			{
				Debug.Log(mCutSceneName);
				RsResourceManager.LoadLevel(mCutSceneName);				
			}
			else
			{
	            		AvAvatar.pStartLocation = "PfMarker_LibrayExit";
				RsResourceManager.LoadLevel("Neighborhood");
			}
		}
		else if( item.GetName() == "BtnLiABCBook")
		{
			enabled = false;
			RsResourceManager.LoadLevel("ABCBook");
		}
		else if( item.GetName() == "Book01") 
		{
			// Each book stores its own index under "Storybook" before StStoryBook loads; the index
			// doesn't follow the book number, for example Book02 stores 3.
			PlayerPrefs.SetInt("Storybook",0);
			enabled = false;
			RsResourceManager.LoadLevel("StStoryBook");
		}
		else if( item.GetName() == "Book02")
		{
			PlayerPrefs.SetInt("Storybook",3);
			enabled = false;
			RsResourceManager.LoadLevel("StStoryBook");
		}
		else if( item.GetName() == "Book03")
		{
			PlayerPrefs.SetInt("Storybook",2);
			enabled = false;
			RsResourceManager.LoadLevel("StStoryBook");
		}
		else if( item.GetName() == "Book04") 
		{
			PlayerPrefs.SetInt("Storybook",4);
			enabled = false;
			RsResourceManager.LoadLevel("StStoryBook");
		}
		else if( item.GetName() == "Book05") 
		{
			PlayerPrefs.SetInt("Storybook",5);
			enabled = false;
			RsResourceManager.LoadLevel("StStoryBook");
		}
		else if( item.GetName() == "Book06")
		{
			PlayerPrefs.SetInt("Storybook",1);
			enabled = false;
			RsResourceManager.LoadLevel("StStoryBook");
		}
		else if( item == mLeftArrow )
		{
			// The left arrow shows page one, books 1 to 3, and hides books 4 to 6.
			mLeftArrow.Disable();
			mRightArrow.Enable();
			
			for(int i=1;i<=3;++i)
			{
				UiItem book = FindItem("Book0" + i);
				book.SetVisibility(true);	
			}
			for(int i=4;i<=6;++i)
			{
				UiItem book = FindItem("Book0" + i);
				book.SetVisibility(false);	
			}
		}
		else if( item == mRightArrow )
		{
			mLeftArrow.Enable();
			mRightArrow.Disable();
			for(int i=1;i<=3;++i)
			{
				UiItem book = FindItem("Book0" + i);
				book.SetVisibility(false);	
			}
			for(int i=4;i<=6;++i)
			{
				UiItem book = FindItem("Book0" + i);
				book.SetVisibility(true);	
			}
		}
		base.ProcessClicked(item);
		
		// Only branches that load a level clear enabled, so tutorials stop just when leaving the
		// screen.
		if (false == enabled)
		{
			TutorialManager.StopTutorials();
		}
	}

} // end class UiLibrary
