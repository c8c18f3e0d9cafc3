using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The content manager of a learning activity. It reads the lesson's content XML
/// (RS_CONTENT/ + CmLessonData.pContentFile, table CmLessonData.pContentTableName), hands out its
/// records as content objects (basic items, one-to-one pairs, many-to-many questions, sequences),
/// keeps the results the activity gives for them during a round, and at the round's end tells
/// whether the lesson is mastered. Loading is asynchronous: InitCM and LoadContentFile call the
/// named method of the activity's object when the content is ready.
///
/// The content XML: a Content root holding Table elements (attributes Name, and Type, the content
/// type an activity asks for: BasicContent, MCContentOneToOne, MCContentMany or SeqContent). A
/// table holds Record elements (attribute ID) and may hold a Prompt that its records share.
/// - Prompt: Audio elements, each a clip name, with attribute Mode ("Host").
/// - BasicContent record: Param elements (attributes Name and Type: int, float, bool, or string by
///   default).
/// - MCContentOneToOne record: a Match and an Answer, the two halves of the pair.
/// - MCContentMany record: a question; a Display, and its right Answer elements (attribute ID).
/// - SeqContent record: Item elements in the right order, attribute Display (DISPLAYED or PICKUP).
/// Match, Answer, Display and Item hold media: Image (attribute Layout, e.g. "85x85"), Text, and
/// Vo (attribute Mode), each repeatable.
/// </summary>
public class CmInterface
{
    public const string CONTENT_LOCATION = "RS_CONTENT/";

    private GameObject mObject;
    private MonoBehaviour mHost;

    private string mFileName;
    private WWW mFileReader;
    private XmlElement mTable;

    private bool mRoundActive;
    private int mSuccesses;
    private int mFailures;
    private int mExposures;
    // questions (records) handed out this round, which the round's minimum counts
    private int mQuestions;
    // content handed out this round, whose state EndRound reads
    private List<CmContentBase> mContents = new List<CmContentBase>();
    // records not yet handed out this round, for unique draws, in shuffled order
    private List<XmlElement> mDeck;

    /// <summary>
    /// Starts reading the lesson's content file; inReadyCallback is sent to inObject once it is
    /// read. Coroutines run on the object's first script.
    /// </summary>
    public void InitCM(GameObject inObject, string inReadyCallback)
    {
        mObject = inObject;
        mHost = (MonoBehaviour)inObject.GetComponent(typeof(MonoBehaviour));
        if (mHost == null)
        {
            Debug.LogError("CmInterface: " + inObject.name + " has no script to load content with");
            return;
        }
        mHost.StartCoroutine(ReadContentFile(inReadyCallback));
    }

    /// <summary>
    /// Sends inCallback to the activity once the content file is read: at once if it already is,
    /// else when the reading started by InitCM (or by this call) ends.
    /// </summary>
    public void LoadContentFile(string inCallback)
    {
        if (mTable != null && mFileName == CmLessonData.pContentFile)
        {
            mObject.SendMessage(inCallback);
            return;
        }
        if (mHost == null)
        {
            Debug.LogError("CmInterface: LoadContentFile before InitCM");
            return;
        }
        mHost.StartCoroutine(ReadContentFile(inCallback));
    }

    private IEnumerator ReadContentFile(string inCallback)
    {
        if (mFileReader == null || mFileName != CmLessonData.pContentFile)
        {
            mFileName = CmLessonData.pContentFile;
            mTable = null;
            mFileReader = new WWW(CONTENT_LOCATION + mFileName);
        }
        WWW reader = mFileReader;
        while (!reader.isDone)
        {
            yield return null;
        }
        if (reader != mFileReader)
        {
            yield break;
        }
        if (mTable == null)
        {
            if (reader.error != null)
            {
                Debug.LogError("CmInterface: can't read content " + mFileName + ": " + reader.error);
                yield break;
            }
            mTable = FindTable(reader.text, CmLessonData.pContentTableName);
            if (mTable == null)
            {
                yield break;
            }
        }
        mObject.SendMessage(inCallback);
    }

    private XmlElement FindTable(string inText, string inTableName)
    {
        XmlDocument doc = new XmlDocument();
        try
        {
            doc.LoadXml(inText);
        }
        catch (XmlException e)
        {
            Debug.LogError("CmInterface: content " + mFileName + " is not valid XML: " + e.Message);
            return null;
        }
        foreach (XmlElement table in Children(doc.DocumentElement, "Table"))
        {
            if (table.GetAttribute("Name") == inTableName)
            {
                return table;
            }
        }
        Debug.LogError("CmInterface: content " + mFileName + " has no table " + inTableName);
        return null;
    }

    public int GetMinQuestionsPerRound()
    {
        return CmLessonData.pMinQuestionsPerRound;
    }

    /// <summary>Starts a round: no results yet, and every record can be handed out again.</summary>
    public void BeginRound()
    {
        mRoundActive = true;
        mSuccesses = 0;
        mFailures = 0;
        mExposures = 0;
        mQuestions = 0;
        mContents.Clear();
        mDeck = null;
    }

    public void SetResultSuccess(CmRK inRK)
    {
        if (CanSetResult(inRK))
        {
            mSuccesses++;
        }
    }

    public void SetResultFailure(CmRK inRK)
    {
        if (CanSetResult(inRK))
        {
            mFailures++;
        }
    }

    /// <summary>The record was shown to the player, with nothing to answer; it counts as right.</summary>
    public void SetResultExposed(CmRK inRK)
    {
        if (CanSetResult(inRK))
        {
            mExposures++;
        }
    }

    private bool CanSetResult(CmRK inRK)
    {
        if (inRK == null)
        {
            Debug.LogError("CmInterface: result given without a result key");
            return false;
        }
        if (!mRoundActive)
        {
            Debug.LogError("CmInterface: result for " + inRK + " given outside a round");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Ends the round and returns whether it masters the lesson: the round was played through
    /// (inRoundComplete), it handed out at least the minimum number of questions and holds a
    /// result, and right (or exposed) results make at least CmLessonData.pTargetMasteryPercentage
    /// of them; an exposure lesson needs only the first two. Content set to RESULTS_EXPOSED counts as an exposed result. A
    /// mastered round sets CmLessonData.pCurMastered.
    /// </summary>
    public bool EndRound(bool inRoundComplete)
    {
        if (!mRoundActive)
        {
            Debug.LogError("CmInterface: EndRound without BeginRound");
            return false;
        }
        mRoundActive = false;
        int exposed = mExposures;
        foreach (CmContentBase content in mContents)
        {
            if (content.pState == CmContentBase.CmState.RESULTS_EXPOSED)
            {
                exposed++;
            }
        }
        int total = mSuccesses + mFailures + exposed;
        bool mastered = false;
        if (inRoundComplete && total > 0 && mQuestions >= GetMinQuestionsPerRound())
        {
            if (CmLessonData.pIsExposure)
            {
                mastered = true;
            }
            else
            {
                mastered = (mSuccesses + exposed) * 100f / total >= CmLessonData.pTargetMasteryPercentage;
            }
        }
        Debug.Log("CmInterface: round ended, " + mSuccesses + " right, " + mFailures + " wrong, " + exposed
                  + " exposed, mastered " + mastered);
        if (mastered)
        {
            CmLessonData.pCurMastered = true;
        }
        return mastered;
    }

    public T GetContent<T>(CmRetrieveType inRetrieve, bool inUnique, string inType, string[] inModes, string[] inLayouts,
                           Dictionary<string, object> inParams) where T : CmContentBase, new()
    {
        return GetContent<T>(1, inUnique, inType, inModes, inLayouts, inParams);
    }

    public T GetContent<T>(int inCount, bool inUnique, string inType, string[] inModes, string[] inLayouts)
        where T : CmContentBase, new()
    {
        return GetContent<T>(inCount, inUnique, inType, inModes, inLayouts, null);
    }

    /// <summary>
    /// Hands out inCount records of the lesson's table, of content type inType, picked at random;
    /// with inUnique no record is handed out twice in a round (while the table has records left).
    /// Only the media of the modes and layouts asked for are kept (all when both are null).
    /// inParams: for MCContentMany, NumCorrect (right answers per question), NumDistract
    /// (distracters per question, taken from the other records' answers), UseDisplay (give the
    /// display area) and AllowDups (distracters may repeat in a question); for SeqContent,
    /// MaxSeqLength (longer sequences are left out). Null when the table is not loaded or is of
    /// another type.
    /// </summary>
    public T GetContent<T>(int inCount, bool inUnique, string inType, string[] inModes, string[] inLayouts,
                           Dictionary<string, object> inParams) where T : CmContentBase, new()
    {
        if (mTable == null)
        {
            Debug.LogError("CmInterface: GetContent before the content file is loaded");
            return null;
        }
        if (mTable.GetAttribute("Type") != inType)
        {
            Debug.LogError("CmInterface: table " + mTable.GetAttribute("Name") + " holds " + mTable.GetAttribute("Type")
                           + ", not " + inType);
            return null;
        }
        List<string> keys = null;
        if (inModes != null || inLayouts != null)
        {
            keys = new List<string>();
            if (inModes != null) keys.AddRange(inModes);
            if (inLayouts != null) keys.AddRange(inLayouts);
        }

        T content = new T();
        List<XmlElement> records = Children(mTable, "Record");
        if (content.pContentType == CmContentBase.ContentTypes.Sequence)
        {
            int maxLength = GetParam<int>(inParams, "MaxSeqLength", int.MaxValue);
            records = records.FindAll(delegate(XmlElement r) { return Children(r, "Item").Count <= maxLength; });
        }
        List<XmlElement> picked = Pick(records, inCount, inUnique);
        mQuestions += picked.Count;

        switch (content.pContentType)
        {
            case CmContentBase.ContentTypes.Basic:
                FillBasic((CmBasicContent)(CmContentBase)content, picked, keys, inCount);
                break;
            case CmContentBase.ContentTypes.MCOneToOne:
                FillOneToOne((CmMCOneToOne)(CmContentBase)content, picked, keys);
                break;
            case CmContentBase.ContentTypes.MCManyToMany:
                FillManyToMany((CmMCManyToMany)(CmContentBase)content, picked, records, keys, inParams);
                break;
            case CmContentBase.ContentTypes.Sequence:
                FillSequence((CmSeqContent)(CmContentBase)content, picked, keys);
                break;
        }
        mContents.Add(content);
        return content;
    }

    // inCount records, random; unique ones come from the round's deck
    private List<XmlElement> Pick(List<XmlElement> inRecords, int inCount, bool inUnique)
    {
        List<XmlElement> picked = new List<XmlElement>();
        if (inRecords.Count == 0)
        {
            Debug.LogError("CmInterface: table " + mTable.GetAttribute("Name") + " has no record to give");
            return picked;
        }
        for (int i = 0; i < inCount; i++)
        {
            if (!inUnique)
            {
                picked.Add(inRecords[UnityEngine.Random.Range(0, inRecords.Count)]);
                continue;
            }
            if (mDeck != null)
            {
                mDeck.RemoveAll(delegate(XmlElement r) { return !inRecords.Contains(r); });
            }
            if (mDeck == null || mDeck.Count == 0)
            {
                if (mDeck != null)
                {
                    Debug.LogWarning("CmInterface: every record of " + mTable.GetAttribute("Name") + " given; starting again");
                }
                mDeck = new List<XmlElement>(inRecords);
                Shuffle(mDeck);
            }
            picked.Add(mDeck[0]);
            mDeck.RemoveAt(0);
        }
        return picked;
    }

    // Fisher-Yates
    private static void Shuffle<E>(List<E> inList)
    {
        for (int i = inList.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            E swap = inList[i];
            inList[i] = inList[j];
            inList[j] = swap;
        }
    }

    private void FillBasic(CmBasicContent inContent, List<XmlElement> inRecords, List<string> inKeys, int inCount)
    {
        inContent.pNumItems = inCount;
        inContent.pBasicList = new CmBasicItem[inRecords.Count];
        for (int i = 0; i < inRecords.Count; i++)
        {
            CmBasicItem item = new CmBasicItem();
            item.pPrompt = ReadPrompt(inRecords[i], inKeys);
            item.pRK = KeyOf(inRecords[i]);
            item.pParamList = new CmBasicDictionary();
            foreach (XmlElement param in Children(inRecords[i], "Param"))
            {
                item.pParamList[param.GetAttribute("Name")] = ParamValue(param);
            }
            inContent.pBasicList[i] = item;
        }
    }

    private static object ParamValue(XmlElement inParam)
    {
        string text = inParam.InnerText.Trim();
        switch (inParam.GetAttribute("Type"))
        {
            case "int":
                return int.Parse(text);
            case "float":
                return float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
            case "bool":
                return bool.Parse(text);
            default:
                return text;
        }
    }

    private void FillOneToOne(CmMCOneToOne inContent, List<XmlElement> inRecords, List<string> inKeys)
    {
        inContent.pPairList = new CmPair[inRecords.Count];
        for (int i = 0; i < inRecords.Count; i++)
        {
            CmRK rk = KeyOf(inRecords[i]);
            CmPair pair = new CmPair();
            pair.pPrompt = ReadPrompt(inRecords[i], inKeys);
            pair.pMatchContent = ReadPairItem(Child(inRecords[i], "Match"), inKeys, i, rk);
            pair.pAnswer = ReadPairItem(Child(inRecords[i], "Answer"), inKeys, i, rk);
            inContent.pPairList[i] = pair;
        }
    }

    private static CmPairItem ReadPairItem(XmlElement inMedia, List<string> inKeys, int inPairID, CmRK inRK)
    {
        CmPairItem item = new CmPairItem();
        item.pPairID = inPairID;
        item.pRK = inRK;
        ReadMedia(inMedia, inKeys, item.pImage, null, item.pVo);
        return item;
    }

    private void FillManyToMany(CmMCManyToMany inContent, List<XmlElement> inRecords, List<XmlElement> inAllRecords,
                                List<string> inKeys, Dictionary<string, object> inParams)
    {
        bool useDisplay = GetParam<bool>(inParams, "UseDisplay", false);
        bool allowDups = GetParam<bool>(inParams, "AllowDups", false);
        int numDistract = GetParam<int>(inParams, "NumDistract", 0);
        inContent.pGroupList = new CmQuestionItem[inRecords.Count];
        for (int i = 0; i < inRecords.Count; i++)
        {
            XmlElement record = inRecords[i];
            CmRK rk = KeyOf(record);
            CmQuestionItem question = new CmQuestionItem();
            question.pPrompt = ReadPrompt(record, inKeys);
            if (useDisplay)
            {
                question.pDisplayArea = ReadAnswer(Child(record, "Display"), inKeys, false, rk);
            }

            List<XmlElement> right = Children(record, "Answer");
            int numCorrect = GetParam<int>(inParams, "NumCorrect", right.Count);
            if (numCorrect < right.Count)
            {
                Shuffle(right);
                right.RemoveRange(numCorrect, right.Count - numCorrect);
            }
            List<string> rightIDs = new List<string>();
            foreach (XmlElement answer in right)
            {
                CmAnswerItem item = ReadAnswer(answer, inKeys, true, rk);
                rightIDs.Add(item.pID);
                question.pAnswerList.Add(item);
            }

            // distracters: the other records' answers that aren't right here, each once
            List<XmlElement> pool = new List<XmlElement>();
            List<string> poolIDs = new List<string>();
            foreach (XmlElement other in inAllRecords)
            {
                if (other == record) continue;
                foreach (XmlElement answer in Children(other, "Answer"))
                {
                    string id = AnswerID(answer);
                    if (rightIDs.Contains(id) || poolIDs.Contains(id)) continue;
                    poolIDs.Add(id);
                    pool.Add(answer);
                }
            }
            Shuffle(pool);
            for (int d = 0; d < numDistract && pool.Count > 0; d++)
            {
                int take = allowDups ? UnityEngine.Random.Range(0, pool.Count) : d;
                if (take >= pool.Count)
                {
                    Debug.LogWarning("CmInterface: only " + pool.Count + " distracters for " + rk);
                    break;
                }
                question.pAnswerList.Add(ReadAnswer(pool[take], inKeys, false, rk));
            }
            inContent.pGroupList[i] = question;
        }
    }

    private static string AnswerID(XmlElement inAnswer)
    {
        string id = inAnswer.GetAttribute("ID");
        return id != "" ? id : inAnswer.InnerXml;
    }

    private static CmAnswerItem ReadAnswer(XmlElement inMedia, List<string> inKeys, bool inCorrect, CmRK inRK)
    {
        CmAnswerItem item = new CmAnswerItem();
        item.pbCorrect = inCorrect;
        item.pRK = inRK;
        if (inMedia != null)
        {
            item.pID = AnswerID(inMedia);
            ReadMedia(inMedia, inKeys, item.pImage, item.pText, item.pVo);
        }
        return item;
    }

    private void FillSequence(CmSeqContent inContent, List<XmlElement> inRecords, List<string> inKeys)
    {
        inContent.pSeqList = new CmSequence[inRecords.Count];
        for (int i = 0; i < inRecords.Count; i++)
        {
            CmRK rk = KeyOf(inRecords[i]);
            CmSequence sequence = new CmSequence();
            sequence.pPrompt = ReadPrompt(inRecords[i], inKeys);
            foreach (XmlElement element in Children(inRecords[i], "Item"))
            {
                CmSeqItem item = new CmSeqItem();
                item.pRK = rk;
                string display = element.GetAttribute("Display");
                item.pDisplayType = display == "" ? CmSeqItem.slotType.DISPLAYED
                                                  : (CmSeqItem.slotType)Enum.Parse(typeof(CmSeqItem.slotType), display);
                ReadMedia(element, inKeys, null, item.pText, item.pVo);
                sequence.pSeq.Add(item);
            }
            inContent.pSeqList[i] = sequence;
        }
    }

    private CmRK KeyOf(XmlElement inRecord)
    {
        return new CmRK(mTable.GetAttribute("Name"), inRecord.GetAttribute("ID"));
    }

    // the record's prompt, else the table's
    private CmPrompt ReadPrompt(XmlElement inRecord, List<string> inKeys)
    {
        XmlElement element = Child(inRecord, "Prompt");
        if (element == null)
        {
            element = Child(mTable, "Prompt");
        }
        CmPrompt prompt = new CmPrompt();
        if (element != null)
        {
            ReadMedia(element, inKeys, null, null, prompt.pAudio);
        }
        return prompt;
    }

    // Image by Layout, Text in order, Vo (or a prompt's Audio) by Mode; keys not asked for are left out
    private static void ReadMedia(XmlElement inMedia, List<string> inKeys, Dictionary<string, string> outImage,
                                  CmStringList outText, Dictionary<string, CmStringList> outVo)
    {
        if (inMedia == null)
        {
            return;
        }
        foreach (XmlNode node in inMedia.ChildNodes)
        {
            XmlElement e = node as XmlElement;
            if (e == null) continue;
            string value = e.InnerText.Trim();
            if (e.Name == "Image" && outImage != null && Wanted(inKeys, e.GetAttribute("Layout")))
            {
                outImage[e.GetAttribute("Layout")] = value;
            }
            else if (e.Name == "Text" && outText != null)
            {
                outText.Add(value);
            }
            else if ((e.Name == "Vo" || e.Name == "Audio") && outVo != null && Wanted(inKeys, e.GetAttribute("Mode")))
            {
                CmStringList clips;
                if (!outVo.TryGetValue(e.GetAttribute("Mode"), out clips))
                {
                    clips = new CmStringList();
                    outVo[e.GetAttribute("Mode")] = clips;
                }
                clips.Add(value);
            }
        }
    }

    private static bool Wanted(List<string> inKeys, string inKey)
    {
        return inKeys == null || inKeys.Contains(inKey);
    }

    private static P GetParam<P>(Dictionary<string, object> inParams, string inName, P inDefault)
    {
        object value;
        if (inParams != null && inParams.TryGetValue(inName, out value) && value is P)
        {
            return (P)value;
        }
        return inDefault;
    }

    private static List<XmlElement> Children(XmlElement inParent, string inName)
    {
        List<XmlElement> list = new List<XmlElement>();
        if (inParent == null)
        {
            return list;
        }
        foreach (XmlNode node in inParent.ChildNodes)
        {
            if (node is XmlElement && node.Name == inName)
            {
                list.Add((XmlElement)node);
            }
        }
        return list;
    }

    private static XmlElement Child(XmlElement inParent, string inName)
    {
        List<XmlElement> list = Children(inParent, inName);
        return list.Count > 0 ? list[0] : null;
    }
}
