/*
 * Relays between scenes. A caller sets mNextLevel, and optionally mWaitForButton, then loads this
 * transition scene. Awake frees the assets of the level loaded last time and of its numbered
 * extension levels. Start or Update then loads the next level, either at once, after the loading
 * screen's transition phase, or when A is released. mLastLevel keeps the loaded name across
 * visits.
 */
using UnityEngine;

public class WiiLoadTransition : MonoBehaviour
{
	public const string TRANSITION_LEVEL = "LoadTransition";
	
	public static string mNextLevel = "";	// This var should be set before loading the transition level
	public static bool mWaitForButton = false;
	
	
	private static string mLastLevel = "";
	
	void Awake() 
	{
Debug.Log("TRANSITION FROM: " + mLastLevel + ", TO: " + mNextLevel);
		if (mLastLevel != "") 
		{
			Application.UnloadLevelAssets(mLastLevel, true);
			int extLevels = ProductConfig.GetAdditiveLevelCount(mLastLevel);
			// Extension levels are numbered from 1; for "Town" with a count of 2 this unloads
			// "Town_Ext1" and "Town_Ext2".
			for (int i = 0; i < extLevels; ++i) Application.UnloadLevelAssets(mLastLevel + "_Ext" + (i+1), true);
		}
		mLastLevel = "";
	}
	
	// Use this for initialization
	void Start ()
	{
		if (!mWaitForButton && !WiiLoadingScreen.pActive)
			LoadNextLevel();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (WiiLoadingScreen.pActive && !WiiLoadingScreen.pTransitionPhaseComplete)
			return;
		
		if (mWaitForButton)
		{
			// The keyboard "a" key stands in for the remote's A button only when running in the
			// editor.
			if (WiiInput.GetControllerState(0).GetButtonUp(WiiButton.A) || (Application.isEditor && Input.GetKeyUp("a")))
				LoadNextLevel();
		}
		else
			LoadNextLevel();
	}

	void LoadNextLevel()
	{
		GameObject pfTracker = GameObject.Find("PfObjectTracker");
			
		if (pfTracker != null)
		{
			pfTracker.SendMessage("OnMem1TransUpdate",(int)WiiPerf.GetLargestFreeBlock(1), SendMessageOptions.DontRequireReceiver);
			pfTracker.SendMessage("OnMem2TransUpdate",(int)WiiPerf.GetLargestFreeBlock(2), SendMessageOptions.DontRequireReceiver) ;
		}
				
		// Keeping the loaded name lets the next visit's Awake unload this level's assets.
		mLastLevel = mNextLevel;
		mNextLevel = "";
		
		if (mLastLevel != "")
			Application.LoadLevel(mLastLevel);
		else
			Debug.LogError("ERROR: NEXT LEVEL NOT SPECIFIED IN TRANSITION LEVEL!!");		
	}
}
