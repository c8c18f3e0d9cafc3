using UnityEngine;

/// <summary>
/// The launched lesson, carried from the Learning House's lesson menu to the activity and back.
/// The lesson menu fills it and sets pSetByLessonMenu; an activity started on its own fills in its
/// defaults. The content manager reads the content, round and mastery settings and sets
/// pCurMastered when a round masters the lesson.
/// </summary>
public static class CmLessonData
{
    public static bool pSetByLessonMenu = false;
    public static int pActivityID;
    /// <summary>
    /// The lesson and whether it was mastered come back to the Learning House, whose load restarts the
    /// console, so they are kept as persistent values (keys "Cm_...").
    /// </summary>
    private static PersistInt mLessonID = new PersistInt("Cm_mLessonID");
    private static PersistBool mCurMastered = new PersistBool("Cm_mCurMastered", false);

    public static int pLessonID
    {
        get { return (int)mLessonID; }
        set { mLessonID.pValue = value; }
    }
    public static string pLessonDisplayName;

    /// <summary>Content XML under RS_CONTENT/, and the table of it that holds this lesson.</summary>
    public static string pContentFile;
    public static string pContentTableName;
    /// <summary>Asset bundle under RS_CONTENT/Assets/ holding the content's images and voices.</summary>
    public static string pAssetBundleName;

    public static int pMinQuestionsPerRound;
    /// <summary>Share of the round's results, in percent, that must be right to master the lesson.</summary>
    public static float pTargetMasteryPercentage = 80f;
    /// <summary>An exposure lesson is mastered by playing a round through.</summary>
    public static bool pIsExposure;
    public static bool pPlayTutorial;

    public static bool pPrevMastered;
    public static bool pCurMastered
    {
        get { return (bool)mCurMastered; }
        set { mCurMastered.pValue = value; }
    }
}
