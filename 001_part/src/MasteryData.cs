using UnityEngine;

/// <summary>
/// class MasteryData
/// contains the web service data structure of the lessons the player has mastered, by activity
/// and lesson
/// </summary>
[System.Serializable]
public class MasteryData
{
	public MasteryData()
	{
	}

	[System.Xml.Serialization.XmlElement("Lesson", IsNullable=true)]
	public MasteryDataLesson[] Lesson
	{
		get { return lessonField; }
		set { lessonField = value; }
	}

	private MasteryDataLesson[] lessonField;

	// static interface
	private static MasteryData mInstance = null;

	public static bool pIsReady
	{
		get { return (mInstance != null); }
	}

	// called to initialize the data structure
	public static void Init()
	{
		WsWebService.GetMasteryData(ServiceEventHandler, null);
	}

	// save the data structure to web service
	public static void Save()
	{
		if (pIsReady)
		{
			WsWebService.SetMasteryData(mInstance, ServiceEventHandler, null);
		}
	}

	// handles the web service response for mastery data
	private static void ServiceEventHandler(WsServiceType inType, WsServiceEvent inEvent, float inProgress, object inObject, object inUserData)
	{
		if (inType == WsServiceType.GET_LESSON_MASTERY)
		{
			mInstance = inObject as MasteryData;
			if (mInstance == null)
			{
				mInstance = new MasteryData();
			}
		}
	}

	public static bool IsMastered(int inActivityID, int inLessonID)
	{
		if (pIsReady && mInstance.Lesson != null)
		{
			foreach (MasteryDataLesson lesson in mInstance.Lesson)
			{
				if (lesson.ActivityId == inActivityID && lesson.LessonId == inLessonID)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Records the lesson as mastered, once; Save stores it.
	/// </summary>
	public static void AddLesson(int inActivityID, int inLessonID)
	{
		if (!pIsReady || IsMastered(inActivityID, inLessonID))
		{
			return;
		}

		MasteryDataLesson lesson = new MasteryDataLesson();
		lesson.ActivityId = inActivityID;
		lesson.LessonId = inLessonID;

		MasteryDataLesson[] lessons = new MasteryDataLesson[(mInstance.Lesson != null) ? mInstance.Lesson.Length + 1 : 1];
		if (mInstance.Lesson != null)
		{
			mInstance.Lesson.CopyTo(lessons, 0);
		}
		lessons[lessons.Length - 1] = lesson;
		mInstance.Lesson = lessons;
	}
}
