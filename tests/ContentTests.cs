/*
 * Drives CmInterface as an activity would, through a MonoBehaviour that records the callbacks the
 * manager sends by name. Launch sets the static CmLessonData fields, calls InitCM and pumps frames
 * until the ready callback arrives. It then calls BeginRound and LoadContentFile, whose callback
 * has already arrived by the time that call returns. Each test asks GetContent for a content type
 * with a count, voice and image keys and a parameter dictionary. It checks the items handed out
 * against the lesson's asset bundle, the repeat and reset rules, and how EndRound judges mastery
 * from a round's results, with console output captured to check the logged errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Jobs 12, 16 and 35-44: the content manager (CmInterface) behind the learning activities, driven as their
// Ui*Main components drive it, with each activity's default lesson, content XML and bundle from data/.
public class ContentTests : EngineTest
{
    /// <summary>The activity's side: the methods CmInterface calls back by name.</summary>
    public class Activity : MonoBehaviour
    {
        public List<string> mCalls = new List<string>();

        public void ContentManagerReady()
        {
            mCalls.Add("ready");
        }

        public void ContentFileReady()
        {
            mCalls.Add("file");
        }
    }

    /// <summary>
    /// These are the voice and image keys passed to GetContent; the returned items' audio, voice
    /// and image maps are indexed by the same strings.
    /// </summary>
    private static readonly string[] HOST = { "Host" };
    private static readonly string[] ICON = { "85x85" };
    private Activity mActivity;
    private CmInterface mCM;

    // The lesson as an activity started on its own sets it, then InitCM, BeginRound and LoadContentFile.
    private void Launch(string file, string table, int minQuestions)
    {
        // CmLessonData is static, so every field the tests depend on is set anew for each launch;
        // the 10% target is low enough that one failure in four still masters.
        CmLessonData.pSetByLessonMenu = false;
        CmLessonData.pContentFile = file;
        CmLessonData.pContentTableName = table;
        CmLessonData.pMinQuestionsPerRound = minQuestions;
        CmLessonData.pTargetMasteryPercentage = 10f;
        CmLessonData.pIsExposure = false;
        CmLessonData.pCurMastered = false;
        mActivity = new GameObject("Activity").AddComponent<Activity>();
        mCM = new CmInterface();
        mCM.InitCM(mActivity.gameObject, "ContentManagerReady");
        // InitCM doesn't call back at once; the ready callback comes only after frames run, here
        // at most 10.
        Assert.Empty(mActivity.mCalls);
        PlayerLoop.RunUntil(() => mActivity.mCalls.Count > 0, 10);
        mCM.BeginRound();
        mCM.LoadContentFile("ContentFileReady");
        Assert.Equal(new[] { "ready", "file" }, mActivity.mCalls);
        Assert.Equal(minQuestions, mCM.GetMinQuestionsPerRound());
    }

    private static AssetBundle Bundle(string name)
    {
        return JobUi.Bundle("RS_CONTENT/Assets/" + name);
    }

    /// <summary>
    /// Takes alternating name and value arguments; names must be strings, and Dictionary.Add throws
    /// on a repeated name.
    /// </summary>
    private static Dictionary<string, object> Params(params object[] pairs)
    {
        Dictionary<string, object> d = new Dictionary<string, object>();
        for (int i = 0; i < pairs.Length; i += 2) d.Add((string)pairs[i], pairs[i + 1]);
        return d;
    }

    /// <summary>
    /// Console.Out is restored in finally so that a failing action doesn't leave the capture in
    /// place.
    /// </summary>
    private static string Output(Action action)
    {
        TextWriter old = Console.Out;
        StringWriter sw = new StringWriter();
        Console.SetOut(sw);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(old);
        }
        return sw.ToString();
    }

    [Fact]
    public void CratesRoundGivesTwoQuestionsWithTheirAnswersAndKeepsTheDrops()
    {
        Launch("CratesContent.xml", "CratesContentShapes", 4);
        AssetBundle assets = Bundle("ContentShapesColors.unity3d");
        CmMCManyToMany content = mCM.GetContent<CmMCManyToMany>(2, true, "MCContentMany", HOST, ICON,
            Params("NumCorrect", 2, "NumDistract", 0, "UseDisplay", true, "AllowDups", true));

        Assert.Equal(2, content.pGroupList.Length);
        // The two questions come from different records.
        Assert.NotEqual(content.pGroupList[0].pAnswerList[0].pRK.pRecordID, content.pGroupList[1].pAnswerList[0].pRK.pRecordID);
        foreach (CmQuestionItem question in content.pGroupList)
        {
            Assert.Equal(2, question.pPrompt.pAudio["Host"].Count);
            Assert.NotNull(assets.Load(question.pPrompt.pAudio["Host"][1]) as AudioClip);
            Assert.NotNull(assets.Load(question.pDisplayArea.pImage["85x85"]) as Texture);
            Assert.Equal(2, question.pAnswerList.Count);
            foreach (CmAnswerItem answer in question.pAnswerList)
            {
                Assert.True(answer.pbCorrect);
                // With two correct answers, no distracters and duplicates allowed, both answers of
                // a question carry the same result key object.
                Assert.Same(question.pAnswerList[0].pRK, answer.pRK);
                Assert.NotNull(assets.Load(answer.pImage["85x85"]) as Texture);
                Assert.NotNull(assets.Load(answer.pVo["Host"][0]) as AudioClip);
            }
        }

        // the activity's second round hands out two more (four in all, its minimum); four drops, one wrong
        mCM.GetContent<CmMCManyToMany>(2, true, "MCContentMany", HOST, ICON,
            Params("NumCorrect", 2, "NumDistract", 0, "UseDisplay", true, "AllowDups", true));
        // One failure and three successes over four handed-out questions is 3 of 4, or 75%, above
        // the 10% target, and the round meets its minimum of 4, so EndRound reports mastery.
        CmRK rk = content.pGroupList[0].pAnswerList[0].pRK;
        mCM.SetResultFailure(rk);
        mCM.SetResultSuccess(rk);
        mCM.SetResultSuccess(rk);
        mCM.SetResultSuccess(rk);
        Assert.True(mCM.EndRound(true));
        Assert.True(CmLessonData.pCurMastered);
    }

    [Fact]
    public void AnimalQuestionsHaveOneRightAnswerFourDistractersAndADisplay()
    {
        Launch("BunnyContent.xml", "BunnyContentAtoH", 3);
        AssetBundle assets = Bundle("ContentLetters.unity3d");
        CmMCManyToMany content = mCM.GetContent<CmMCManyToMany>(3, true, "MCContentMany", HOST, ICON,
            Params("UseDisplay", true, "NumCorrect", 1, "NumDistract", 4, "AllowDups", false));

        Assert.Equal(3, content.pGroupList.Length);
        HashSet<string> questions = new HashSet<string>();
        foreach (CmQuestionItem question in content.pGroupList)
        {
            questions.Add(question.pAnswerList[0].pRK.pRecordID);
            Assert.Equal(5, question.pAnswerList.Count);
            Assert.True(question.pAnswerList[0].pbCorrect);
            Assert.Equal(4, question.pAnswerList.FindAll(a => !a.pbCorrect).Count);
            // The five answers, one correct plus four distracters, have five different IDs.
            Assert.Equal(5, new HashSet<string>(question.pAnswerList.ConvertAll(a => a.pID)).Count);
            // The correct answer's ID is the displayed text prefixed with Upper, so a display of A
            // pairs with UpperA.
            Assert.Equal("Upper" + question.pDisplayArea.pText[0], question.pAnswerList[0].pID);
            Assert.NotNull(assets.Load(question.pDisplayArea.pVo["Host"][1]) as AudioClip);
            Assert.NotNull(assets.Load(question.pPrompt.pAudio["Host"][0]) as AudioClip);
            foreach (CmAnswerItem answer in question.pAnswerList)
            {
                Assert.NotNull(assets.Load(answer.pImage["85x85"]) as Texture);
            }
        }
        // With duplicates off, the three questions come from three different records.
        Assert.Equal(3, questions.Count);
    }

    [Fact]
    public void DuckyPairsShareTheirIDAndAreNotGivenTwiceInARound()
    {
        Launch("DuckyContent.xml", "DuckyContentLowItoQ", 4);
        AssetBundle assets = Bundle("ContentLetters.unity3d");
        CmMCOneToOne content = mCM.GetContent<CmMCOneToOne>(4, true, "MCContentOneToOne", HOST, ICON, null);

        Assert.Equal(4, content.pPairList.Length);
        HashSet<string> given = new HashSet<string>();
        for (int i = 0; i < 4; i++)
        {
            CmPair pair = content.pPairList[i];
            given.Add(pair.pAnswer.pRK.pRecordID);
            // Each pair's match side and answer side carry the pair's index, 0 to 3, as their
            // shared pair ID.
            Assert.Equal(i, pair.pMatchContent.pPairID);
            Assert.Equal(i, pair.pAnswer.pPairID);
            Assert.Equal("VoDuckyPrompt", pair.pPrompt.pAudio["Host"][0]);
            Assert.NotNull(assets.Load(pair.pMatchContent.pImage["85x85"]) as Texture);
            Assert.NotNull(assets.Load(pair.pAnswer.pVo["Host"][0]) as AudioClip);
        }

        // the table's other five records come next; then it starts again
        CmMCOneToOne more = mCM.GetContent<CmMCOneToOne>(5, true, "MCContentOneToOne", HOST, ICON, null);
        foreach (CmPair pair in more.pPairList) given.Add(pair.pAnswer.pRK.pRecordID);
        Assert.Equal(9, given.Count);
        Assert.Contains("starting again", Output(() => mCM.GetContent<CmMCOneToOne>(1, true, "MCContentOneToOne", HOST, ICON, null)));
    }

    [Fact]
    public void ChestSequenceKeepsItsOrderAndWhichItemsArePickedUp()
    {
        Launch("ChestContent.xml", "ChestContentAtoH", 3);
        AssetBundle assets = Bundle("ContentLetters.unity3d");
        CmSequence sequence = mCM.GetContent<CmSeqContent>(1, false, "SeqContent", HOST, new[] { "50x50" },
            Params("MaxSeqLength", 8)).pSeqList[0];

        Assert.Equal(4, sequence.pSeq.Count);
        Assert.NotNull(assets.Load(sequence.pPrompt.pAudio["Host"][0]) as AudioClip);
        string order = "";
        int pickups = 0;
        foreach (CmSeqItem item in sequence.pSeq)
        {
            order += item.pText[0];
            if (item.pDisplayType == CmSeqItem.slotType.PICKUP) pickups++;
            Assert.Equal("VoLetter" + item.pText[0], item.pVo["Host"][0]);
            Assert.Same(sequence.pSeq[0].pRK, item.pRK);
        }
        // The sequence's letters, read in order, spell its record ID, which shows the order is
        // kept; two of the four slots are pickups.
        Assert.Equal(sequence.pSeq[0].pRK.pRecordID, order);
        Assert.Equal(2, pickups);

        // sequences longer than the activity's slots are left out
        CmSeqContent none = null;
        // A maximum of 3 rules out the four-item sequences, so a no-record line is logged and an
        // empty list, not null, comes back.
        Assert.Contains("no record", Output(() => none = mCM.GetContent<CmSeqContent>(1, false, "SeqContent", HOST, null, Params("MaxSeqLength", 3))));
        Assert.Empty(none.pSeqList);
    }

    [Fact]
    public void BasicContentGivesEachActivityItsTypedSettings()
    {
        // activity defaults: content file, table, and the settings it casts from pParamList
        object[][] lessons =
        {
            new object[] { "ConnectStarsContent.xml", "ConnectStarsContent1to10", "CoordSet", typeof(string), "NumberSet", typeof(int), "RestartLabel", typeof(int) },
            new object[] { "BugCatcherContent.xml", "BugCatcherContent1to10", "NumberOfAttributes", typeof(int), "NumberOfTypes", typeof(int), "QuantityMin", typeof(int), "QuantityMax", typeof(int), "Distracters", typeof(int) },
            new object[] { "TbSbContent.xml", "tnSoundBoxLessons", "Letter1", typeof(string), "Letter26", typeof(string) },
            new object[] { "CritterContent.xml", "CrittersContent1to5", "NumberOfTypes", typeof(int), "QuantityMin", typeof(int), "QuantityMax", typeof(int), "ItemQuantityMax", typeof(int), "ItemQuantityMin", typeof(int) },
            new object[] { "TbLbContent.xml", "tnLunchbox_4_1_12", "PuzzleGroup", typeof(string) },
            new object[] { "ToyFinderContent.xml", "ToyFinderContentPresSearch" },
        };
        foreach (object[] lesson in lessons)
        {
            Launch((string)lesson[0], (string)lesson[1], 3);
            CmBasicContent content = mCM.GetContent<CmBasicContent>(1, false, "BasicContent", ICON, HOST, null);
            Assert.Single(content.pBasicList);
            Assert.NotNull(content.pBasicList[0].pRK);
            for (int i = 2; i < lesson.Length; i += 2)
            {
                Assert.IsType((Type)lesson[i + 1], content.pBasicList[0].pParamList[(string)lesson[i]]);
            }
        }

        // the story retell takes one story at random, and is mastered by having been shown
        Launch("RetellStoryContent.xml", "RetellStoryContentEleanor", 1);
        // A random retrieve picks one story; with a minimum of 1, marking it exposed is enough for
        // EndRound to report mastery.
        CmBasicContent story = mCM.GetContent<CmBasicContent>(CmRetrieveType.RANDOM, false, "BasicContent", HOST, ICON, null);
        Assert.Equal("SrEleanor", story.pBasicList[0].pParamList["StoryName"]);
        mCM.SetResultExposed(story.pBasicList[0].pRK);
        Assert.True(mCM.EndRound(true));

        // connect the dots gives no results: its content is marked exposed when the picture is done
        Launch("ConnectStarsContent.xml", "ConnectStarsContent1to10", 1);
        CmBasicContent dots = mCM.GetContent<CmBasicContent>(1, false, "BasicContent", HOST, ICON, null);
        // With no result and no exposed state the round doesn't count; after a fresh BeginRound,
        // setting the content's state to RESULTS_EXPOSED is what lets it pass.
        Assert.False(mCM.EndRound(true));
        mCM.BeginRound();
        dots = mCM.GetContent<CmBasicContent>(1, false, "BasicContent", HOST, ICON, null);
        dots.pState = CmContentBase.CmState.RESULTS_EXPOSED;
        Assert.True(mCM.EndRound(true));
        Assert.NotNull(Bundle("ContentNumbers.unity3d").Load("DgHostNum10") as AudioClip);
    }

    [Fact]
    public void MasteryNeedsACompleteRoundEnoughQuestionsAndTheTargetShare()
    {
        Launch("BugCatcherContent.xml", "BugCatcherContent1to10", 3);
        // Raising the target to 50% with a minimum of 3 questions makes each of the next four
        // rounds fail for one reason.
        CmLessonData.pTargetMasteryPercentage = 50f;
        CmRK rk = null;

        // a round that hands out so many questions and gets so many results
        Action<int, int, int> round = (questions, right, wrong) =>
        {
            mCM.BeginRound();
            for (int i = 0; i < questions; i++)
            {
                rk = mCM.GetContent<CmBasicContent>(1, false, "BasicContent", ICON, HOST, null).pBasicList[0].pRK;
            }
            for (int i = 0; i < right; i++) mCM.SetResultSuccess(rk);
            for (int i = 0; i < wrong; i++) mCM.SetResultFailure(rk);
        };
        round(3, 2, 1);
        Assert.False(mCM.EndRound(false));      // left early
        Assert.False(CmLessonData.pCurMastered);
        round(2, 2, 0);
        Assert.False(mCM.EndRound(true));       // fewer questions than the minimum
        round(3, 1, 2);
        Assert.False(mCM.EndRound(true));       // 33% < 50%
        round(1, 0, 0);
        Assert.False(mCM.EndRound(true));       // no result
        // one result for a whole game of several questions, as the ducky gives
        round(3, 1, 0);
        Assert.True(mCM.EndRound(true));
        Assert.True(CmLessonData.pCurMastered);

        // In an exposure lesson the round counts even when every result is a failure.
        CmLessonData.pIsExposure = true;
        round(3, 0, 3);
        Assert.True(mCM.EndRound(true));

        // results outside a round, or without a key, are not kept
        string log = Output(() =>
        {
            // The previous round was already ended, so this result falls outside a round and the
            // following EndRound has no BeginRound.
            mCM.SetResultSuccess(rk);
            Assert.False(mCM.EndRound(true));
            mCM.BeginRound();
            // Null keys are rejected with a log line, so the round ends with no results and
            // reports false.
            mCM.SetResultSuccess(null);
            mCM.SetResultSuccess(null);
            mCM.SetResultSuccess(null);
            Assert.False(mCM.EndRound(true));
        });
        Assert.Contains("outside a round", log);
        Assert.Contains("EndRound without BeginRound", log);
        Assert.Contains("without a result key", log);
    }

    [Fact]
    public void MissingContentIsReportedAndNothingIsHandedOut()
    {
        // There is no Launch here: the content file doesn't exist, so InitCM logs the failure and
        // never sends the ready callback.
        CmLessonData.pContentFile = "NoSuchContent.xml";
        CmLessonData.pContentTableName = "NoSuchTable";
        mActivity = new GameObject("Activity").AddComponent<Activity>();
        mCM = new CmInterface();
        string log = Output(() =>
        {
            mCM.InitCM(mActivity.gameObject, "ContentManagerReady");
            PlayerLoop.RunFrames(3);
        });
        Assert.Contains("can't read content NoSuchContent.xml", log);
        Assert.Empty(mActivity.mCalls);
        Assert.Contains("before the content file is loaded", Output(() => mCM.GetContent<CmBasicContent>(1, false, "BasicContent", HOST, ICON, null)));

        CmLessonData.pContentFile = "CratesContent.xml";
        log = Output(() =>
        {
            // The file now exists but lacks the table, so loading logs that and no file callback
            // comes.
            mCM.LoadContentFile("ContentFileReady");
            PlayerLoop.RunFrames(3);
        });
        Assert.Contains("has no table NoSuchTable", log);
        Assert.Empty(mActivity.mCalls);

        // a table asked for as another type of content
        Launch("CratesContent.xml", "CratesContentShapes", 4);
        CmBasicContent wrong = null;
        // The Crates table holds many-to-many content, so asking it for BasicContent logs the
        // mismatch and returns null.
        Assert.Contains("holds MCContentMany, not BasicContent", Output(() => wrong = mCM.GetContent<CmBasicContent>(1, false, "BasicContent", HOST, ICON, null)));
        Assert.Null(wrong);
    }
}
