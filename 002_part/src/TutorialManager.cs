using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the levels' tutorials. A tutorial is a table of a tutorial table file (a TextAsset such as
/// a level's _TutorialTextAsset), one record a step, whose tfVO field names the step's voice-over
/// in Resources; the steps play one after the other. Each tutorial plays once: it is recorded in
/// the player's completed tutorials (ProductData) as it starts, and a later StartTutorial of it
/// does nothing unless mIgnoreCompletedCheck is set. When the last step ends (or a click ends a
/// tutorial started with inClickToExit) "OnTutorialDone" goes with the tutorial's name to the
/// message object; StopTutorials ends it without.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public const string OBJECT_NAME = "PfTutorialManager";
    public const string VO_POOL = "VO_Pool";
    public const string VO_FIELD = "tfVO";

    // Set, a finished tutorial plays again (the console's completed check, the help buttons).
    public static bool mIgnoreCompletedCheck = false;

    private static TutorialManager mInstance;

    private string          mName;
    private List<AudioClip> mSteps = new List<AudioClip>();
    private int             mStep;
    private bool            mClickToExit;
    private int             mPriority;
    private GameObject      mMessageObject;
    private SnIChannel      mChannel;

    /// <summary>
    /// Starts a tutorial: the table inName of the file inTable, its voice-overs at priority
    /// inPriority. False, and nothing started, when it has played before or the file holds no such
    /// table. A tutorial already playing is stopped first.
    /// </summary>
    public static bool StartTutorial(TextAsset inTable, string inName, bool inClickToExit, uint inPriority = 0, GameObject inMessageObject = null)
    {
        if (inTable == null || string.IsNullOrEmpty(inName))
        {
            return false;
        }

        if (!mIgnoreCompletedCheck && HasTutorialPlayed(inName))
        {
            return false;
        }

        Dictionary<string, UtTable> tables = new Dictionary<string, UtTable>();
        UtDataIO.TableCollectionResAssign(inTable.bytes, tables);

        UtTable table;

        if (!tables.TryGetValue(inName, out table) || table == null)
        {
            Debug.LogWarning("TUTORIAL " + inName + " NOT FOUND IN " + inTable.name);
            return false;
        }

        StopTutorials();

        if (mInstance == null)
        {
            GameObject obj = new GameObject(OBJECT_NAME);
            Object.DontDestroyOnLoad(obj);
            mInstance = (TutorialManager)obj.AddComponent(typeof(TutorialManager));
        }

        mInstance.Begin(table, inName, inClickToExit, (int)inPriority, inMessageObject);

        ProductData.AddTutorial(inName);
        return true;
    }

    /// <summary>
    /// Ends the tutorial playing, if any, with no "OnTutorialDone".
    /// </summary>
    public static void StopTutorials()
    {
        if (mInstance != null)
        {
            mInstance.End(false);
        }
    }

    public static bool HasTutorialPlayed(string inName)
    {
        return ProductData.TutorialComplete(inName);
    }

    private void Begin(UtTable inTable, string inName, bool inClickToExit, int inPriority, GameObject inMessageObject)
    {
        mName = inName;
        mClickToExit = inClickToExit;
        mPriority = inPriority;
        mMessageObject = inMessageObject;
        mStep = 0;
        mChannel = null;
        mSteps.Clear();

        int field = inTable.GetFieldIndex(VO_FIELD);

        for (int i = 0; i < inTable.GetRecordCount(); i++)
        {
            string vo = field != -1 ? inTable.GetValue<string>(field, i) : null;
            AudioClip clip = string.IsNullOrEmpty(vo) ? null : (AudioClip)Resources.Load(vo, typeof(AudioClip));

            if (clip == null)
            {
                Debug.LogWarning("TUTORIAL " + inName + " STEP " + i + " HAS NO VO: " + vo);
            }

            mSteps.Add(clip);
        }
    }

    private void End(bool inDone)
    {
        if (mName == null)
        {
            return;
        }

        if (mChannel != null && mChannel.pIsPlaying)
        {
            mChannel.Stop();
        }

        string name = mName;
        GameObject messageObject = mMessageObject;

        mName = null;
        mChannel = null;
        mMessageObject = null;
        mSteps.Clear();

        if (inDone && messageObject != null)
        {
            messageObject.SendMessage("OnTutorialDone", name, SendMessageOptions.DontRequireReceiver);
        }
    }

    void Update()
    {
        if (mName == null)
        {
            return;
        }

        if (mClickToExit && Input.GetMouseButtonDown(0))
        {
            End(true);
            return;
        }

        // The next step starts when the last one's voice-over has ended.
        if (mChannel != null && mChannel.pIsPlaying)
        {
            return;
        }

        if (mStep >= mSteps.Count)
        {
            End(true);
            return;
        }

        AudioClip clip = mSteps[mStep++];
        mChannel = clip != null ? SnChannel.Play(clip, VO_POOL, mPriority, true, null) : null;
    }
}
