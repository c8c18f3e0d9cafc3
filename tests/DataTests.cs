/*
 * Checks the rules that the game's data readers keep. It parses UtData records from resource bytes
 * and from a stream built by hand, reads UtTable tables from a table file, and looks up level
 * bundles in WiiBundleData. It also runs UtWWWAsync downloads through their retries and builds
 * RsResourceEventHandler chains. The download and handler tests write into lists that their
 * callbacks fill. xUnit builds a new instance for each test, so the instance lists start empty.
 * The static list outlives instances and is cleared by hand.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

// The rules the data files rest on: UtData records (RS_DATA/*.bin), UtTable tables from a table file, and the
// chains of RsResourceEventHandler that resource loads report through.
public class DataTests : EngineTest
{
    /// <summary>
    /// Gives a resource's raw TextAsset bytes, so UtData, the table reader and WiiBundleData parse
    /// the same bytes the game ships.
    /// </summary>
    private static byte[] ResourceBytes(string inPath)
    {
        return ((TextAsset)Resources.Load(inPath)).bytes;
    }

    [Fact]
    public void UtDataFindsRecordsAndReadsNestedDataAndWalksRecords()
    {
        UtData data = new UtData(ResourceBytes("RS_DATA/LevelData"), true);
        Assert.Equal(UtStatus.NO_ERROR, data.pLastStatus);
        UtContainer levels = data.GetContainer("tsQuestLevel");
        Assert.Null(data.GetContainer("tsNone"));
        // The five records are stored out of value order (1, 3, 2, 4, 5, as the cursor below
        // shows), so lookups depend on record position.
        Assert.Equal(5, data.GetRecordCount(levels));

        // lookup from a start record on; -1 when no record holds the value or the field is missing
        Assert.Equal(1, data.FindRecord<uint>(levels, 0, "tfQuestLevel", 3u));
        // Starting at record 2 passes record 1, and no later record holds 3.
        Assert.Equal(-1, data.FindRecord<uint>(levels, 2, "tfQuestLevel", 3u));
        Assert.Equal(-1, data.FindRecord<uint>(levels, 0, "tfNone", 3u));
        // Record 9 is past the five records; the read gives the type's default 0 instead of
        // throwing.
        Assert.Equal(0u, data.GetValue<uint>(levels, "tfQuestLevel", 9));

        // a nested UtData answers with its first container when none is given
        UtData parameters = data.GetValue<UtData>(levels, "tsQuestLevelParams", 1);
        Assert.True(parameters.HasKey(null, "tfExp"));
        Assert.Equal(1, (int)parameters.GetValue<uint>(null, "tfExp", 0));
        Assert.Equal(1, data.GetValue<UtData>(levels, "tsQuest", 1).GetRecordCount());

        // a record cursor: ++ moves on, the indexer gives the stored value as it is
        List<object> ids = new List<object>();
        // The cursor starts at the container's first record, and Exists turns false once ++ has
        // passed the fifth.
        for (UtData.Record r = new UtData.Record(data, levels); r.Exists(); r++)
        {
            ids.Add(r["tfQuestLevel"]);
        }
        // The indexer returns the boxed stored value, so the expected values must be uint
        // literals; a boxed int 1 would not equal a boxed 1u.
        Assert.Equal(new object[] { 1u, 3u, 2u, 4u, 5u }, ids.ToArray());
    }

    [Fact]
    public void UtDataArraysAndAShortFile()
    {
        // one container "tsSpeech" with a STRING_ARRAY field, one record of two elements
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        // BinaryWriter writes each int as four bytes and each string with a length prefix, and the
        // reader consumes them in exactly this order.
        w.Write(1); w.Write("tsSpeech"); w.Write(1); w.Write("tfClips"); w.Write((int)UtType.STRING_ARRAY); w.Write(1);
        w.Write(0u); w.Write((uint)UtType.STRING); w.Write(7u); w.Write(2u); w.Write("Hi"); w.Write("Bye");
        w.Flush();
        byte[] bytes = ms.ToArray();

        UtData data = new UtData(bytes, false);
        UtContainer speech = data.GetContainer("tsSpeech");
        Assert.Equal(2, data.GetArrayElementCount(speech, "tfClips", 0));
        Assert.Equal("Bye", data.GetArrayElementValue<string>(speech, "tfClips", 0, 1));
        // Element index 2 is past the two stored elements and reads as null.
        Assert.Null(data.GetArrayElementValue<string>(speech, "tfClips", 0, 2));

        // Two bytes cannot hold a container; the reader reports a status other than NO_ERROR and
        // behaves as empty instead of throwing.
        UtData cut = new UtData(Encoding.ASCII.GetBytes("\x01\x00"), true);
        Assert.NotEqual(UtStatus.NO_ERROR, cut.pLastStatus);
        Assert.Equal(0, cut.GetRecordCount());
    }

    [Fact]
    public void TableFileGivesTablesByNameWithFieldsRecordsAndArrays()
    {
        Dictionary<string, UtTable> tables = new Dictionary<string, UtTable>();
        // The table reader reports SUCCESS, a different status from UtData's NO_ERROR.
        Assert.Equal(UtStatus.SUCCESS, UtDataIO.TableCollectionResAssign(ResourceBytes("RS_DATA/TbGroceryQuestions"), tables));
        Assert.Equal(6, tables.Count);

        UtTable table = tables["tnGroceryLevel03"];
        int categories = table.GetFieldIndex("tfCategories");
        Assert.Equal(2, categories);
        Assert.Equal(-1, table.GetFieldIndex("tfNone"));
        Assert.Equal(2, table.pRecordCount);
        // As with GetArray and GetArraySize below, the field index comes first and the record
        // second.
        Assert.Equal(GrQuestionType.CATEGORY, table.GetValue<GrQuestionType>(0, 0));
        Assert.Equal(3, table.GetValue<int>(1, 1));
        Assert.Equal(new[] { "Fruits", "Veggies" }, table.GetArray<string>(categories, 0));
        // Record 1 has no categories, so its array size is 0.
        Assert.Equal(0, table.GetArraySize(categories, 1));
        Assert.Equal("Veggies", table.GetArrayElementValue<string>(categories, 0, 1));
        Assert.Equal(1, table.FindRecord(0, 0, "0"));

        // records walk the table in order; a copy moves on its own
        List<int> counts = new List<int>();
        // The table's enumerator yields records in stored order, and the indexer returns object,
        // so tfMaxNumber is unboxed as int.
        foreach (UtTable.Record record in table)
        {
            counts.Add((int)record["tfMaxNumber"]);
        }
        Assert.Equal(new[] { 2, 3 }, counts.ToArray());
        UtTable.Record first = table.GetRecord(0);
        // The copy has its own position: moving it twice runs it past the two records, while first
        // stays on record 0.
        UtTable.Record next = new UtTable.Record(first);
        next++;
        next++;
        Assert.True(first.Exists());
        Assert.False(next.Exists());
    }

    [Fact]
    public void BadTableFilesAreRefused()
    {
        Dictionary<string, UtTable> tables = new Dictionary<string, UtTable>();
        // An unclosed root fails as a parameter error.
        Assert.Equal(UtStatus.ERROR_PARAMS, UtDataIO.TableCollectionResAssign(Encoding.UTF8.GetBytes("<Tables>"), tables));
        string badValue = "<Tables><Table Name='tnA'><Field Name='tfN' Type='SLONG'/><Record><tfN>x</tfN></Record></Table></Tables>";
        // Text "x" in an SLONG field is a type mismatch.
        Assert.Equal(UtStatus.ERROR_TYPE_MISMATCH, UtDataIO.TableCollectionResAssign(Encoding.UTF8.GetBytes(badValue), tables));
        // No table from either failed file remains, not even tnA, whose parse had begun.
        Assert.Empty(tables);
    }

    [Fact]
    public void BundleDataListsTheLevelBundlesByName()
    {
        // read as RsResourceManager.pBundleData reads it
        WiiBundleData bundles = WiiBundleData.Load(ResourceBytes("BundleData"));
        Assert.Equal(101, bundles.FindEntryFromPath("RS_DATA/GameMenu").Index);
        Assert.NotNull(bundles.FindEntryFromPath("RS_DATA/Town_Ext2"));
        Assert.Null(bundles.FindEntryFromPath("RS_DATA/NoLevel"));
        // LastIndex equals the entry count plus 100.
        Assert.Equal(bundles.EntryList.Length + 100, bundles.LastIndex);
    }

    private readonly List<string> mWWWEvents = new List<string>();

    private void OnDownload(UtAsyncEvent inEvent, UtIWWWAsync inWWWInterface)
    {
        // A failed request reaches the callback with 0 bytes.
        mWWWEvents.Add(inEvent + " " + inWWWInterface.pWWW.bytes.Length);
    }

    [Fact]
    public void DownloadCompletesOrFailsAfterItsRetries()
    {
        // Both requests start in the same frame; after one frame only the existing file has
        // reported.
        UtWWWAsync.Load("file://Resources/RS_DATA/TbGroceryQuestions.xml", OnDownload, true);
        UtWWWAsync.Load("file://Resources/RS_DATA/TbMissing.xml", OnDownload, true);
        PlayerLoop.RunFrames(1);
        int size = ResourceBytes("RS_DATA/TbGroceryQuestions").Length;
        Assert.Equal(new[] { "COMPLETE " + size }, mWWWEvents.ToArray());

        // a failed request is tried three more times, a frame each, before its error is reported
        PlayerLoop.RunFrames(2);
        // Three frames in, the missing file is still retrying and has reported nothing.
        Assert.Equal(1, mWWWEvents.Count);
        PlayerLoop.RunFrames(2);
        Assert.Equal(new[] { "COMPLETE " + size, "ERROR 0" }, mWWWEvents.ToArray());
        PlayerLoop.RunFrames(1);
        // The object that runs downloads is gone one frame after the last report.
        Assert.Null(GameObject.Find("WWWAsyncDownload"));
    }

    private readonly List<string> mCalls = new List<string>();

    private void First(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inObject)
    {
        mCalls.Add("First " + inEvent);
    }

    private void Second(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inObject)
    {
        mCalls.Add("Second " + inEvent);
    }

    /// <summary>
    /// The list is static, so it lasts across test instances and is cleared at the start of the
    /// test.
    /// </summary>
    private static List<string> sStaticCalls = new List<string>();

    private static void Static(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inObject)
    {
        sStaticCalls.Add(inURL);
    }

    [Fact]
    public void HandlerChainsCallEachHandlerOnceInOrder()
    {
        sStaticCalls.Clear();
        // by name, by method and by static type, each joined once
        RsResourceEventHandler chain = RsResourceEventHandler.CombineInstances(null, new RsResourceEventHandler(this, "First"));
        chain = RsResourceEventHandler.CombineInstances(chain, new RsResourceEventHandler(Second));
        chain = RsResourceEventHandler.CombineInstances(chain, new RsResourceEventHandler(typeof(DataTests), "Static"));
        // the same handler again, made either way, adds nothing
        chain = RsResourceEventHandler.CombineInstances(chain, new RsResourceEventHandler(First));
        chain = RsResourceEventHandler.CombineInstances(chain, new RsResourceEventHandler(Static));

        // Each distinct handler is called once, in the order it joined, although First and Static
        // were each offered twice.
        chain.DynamicInvoke("RS_DATA/A.bin", RsResourceLoadEvent.COMPLETE, 1.0f, null);
        Assert.Equal(new[] { "First COMPLETE", "Second COMPLETE" }, mCalls.ToArray());
        Assert.Equal(new[] { "RS_DATA/A.bin" }, sStaticCalls.ToArray());
        // Find locates a handler by its target and method name, even one joined as a method group.
        Assert.NotNull(chain.Find(this, "Second"));
        Assert.NotNull(chain.Find(typeof(DataTests), "Static"));
    }
}
