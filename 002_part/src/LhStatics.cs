/*
 * Holds static learning house state that outlives a scene. Tables and names are plain statics,
 * while the index, flag and ID values sit in Persist objects keyed by the given strings. Their
 * properties read by explicit conversion and write through pValue. Mastery is kept as activity key
 * to lesson key to a bool.
 */
using UnityEngine;
using System.Collections.Generic;

public class LhLessonStatus : Dictionary<int, bool> {
}

public class LhActivityStatus : Dictionary<int, LhLessonStatus> {		
}

//store for persistant static vars
public class LhStatics 
{
	/// <summary>
	/// Outer key picks an activity, inner key a lesson within it.
	/// </summary>
	public static LhActivityStatus pMasteryStatus;
	public static string pSceneName;
	public static string pActivityName;
	public static string pActivityIconName;
	public static string pActivityVOName;
	public static int pRewardIndex;
	
	//persists activityID between game states
	private static PersistBool mLaunchedLesson = new PersistBool("Lh_mLaunchedLesson", false);
	private static PersistInt mLessonIndex = new PersistInt("Lh_mLessonIndex");
	private static PersistInt mCurLessonScrollIdx = new PersistInt("Lh_mCurLessonScrollIdx");
	private static PersistInt mActivityIndex = new PersistInt("Lh_mActivityIndex");
	/// <summary>
	/// Public, so the stored ID can be reached directly as well as through pActivityID.
	/// </summary>
	public static PersistInt mActivityID = new PersistInt("Lh_mActivityID");
	
	public static UtTable pActivityTable = null;
	public static UtTable pRewardsTable = null;
	
	public static Dictionary<string, UtTable> pLessonXML = null;
	public static UtTable pLessonTable = null;
	
	public static bool pLaunchedLesson
	{
		get { return (bool)mLaunchedLesson; }
		set { mLaunchedLesson.pValue = value; }
	}
	
	//pos in all lesson menus
	public static int pLessonIndex
	{
		get { return (int)mLessonIndex; }
		set { mLessonIndex.pValue = value; }
	}
	
	//pos in current lesson scrollist
	public static int pCurLessonScrollIdx
	{
		get { return (int)mCurLessonScrollIdx; }
		set { mCurLessonScrollIdx.pValue = value; }
	}
	
	public static int pActivityIndex
	{
		get { return (int)mActivityIndex; }
		set { mActivityIndex.pValue = value; }
	}
	
	//activity
	public static int pActivityID
	{
		get { return (int)mActivityID; }
		set { mActivityID.pValue = value; }
	}
	
	/// <summary>
	/// Built without a default, unlike mLaunchedLesson, so its starting value comes from
	/// PersistBool.
	/// </summary>
	public static PersistBool mReturningUser = new PersistBool("Lh_mReturningUser");
	
	public static bool pReturningUser
	{
		get { return (bool)mReturningUser; }
		set { mReturningUser.pValue = value; }
	}
}
