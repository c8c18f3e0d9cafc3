/*
 * Drives RsResourceManager loads and the CoLevelData and CoGlobalListing startup reads through the
 * player loop, then checks the parsed results. OnLoad records each callback in order in mEvents
 * and keeps the delivered object per URL in mLoaded. Every test undoes its loads in a finally
 * block, so static loader and data state doesn't carry into other tests.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Job 5: data files and table files loaded through RsResourceManager as the game loads them, and the startup's
// level data and global listing (ProductStartup: CoLevelData.Init, CoGlobalListing.Init).
public class ResourceLoadingTests : EngineTest
{
    /// <summary>
    /// Each entry is "url event progress", so a test can compare the exact callback sequence.
    /// </summary>
    private readonly List<string> mEvents = new List<string>();
    private readonly Dictionary<string, object> mLoaded = new Dictionary<string, object>();

    private void OnLoad(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inObject)
    {
        mEvents.Add(inURL + " " + inEvent + " " + inProgress);
        // Keyed by URL, so a later callback replaces an earlier object; a failed load stores null
        // here.
        mLoaded[inURL] = inObject;
    }

    [Fact]
    public void TableAndDataFilesLoadWithProgressCompleteAndErrors()
    {
        string table = "RS_DATA/TbGroceryQuestions.xml";
        string data = "RS_DATA/tsGlobalListing.bin";
        string missing = "RS_DATA/TbMissing.xml";
        try
        {
            // While a request is queued, Load returns null, for both the named-method handler and
            // the delegate handler.
            Assert.Null(RsResourceManager.Load(table, new RsResourceEventHandler(this, "OnLoad")));
            Assert.Null(RsResourceManager.Load(data, new RsResourceEventHandler(OnLoad), RsResourceType.NONE));
            RsResourceManager.Load(missing, new RsResourceEventHandler(OnLoad));
            Assert.Equal(RsResourceLoadEvent.PROGRESS, RsResourceManager.GetCurrentLoadEvent(table));

            // the loader finishes one request a frame
            PlayerLoop.RunFrames(3);
            // Finishing one request a frame means three frames give callbacks in request order.
            // The missing file ends with ERROR at progress 1, not COMPLETE.
            Assert.Equal(new[] { table + " COMPLETE 1", data + " COMPLETE 1", missing + " ERROR 1" }, mEvents.ToArray());

            Dictionary<string, UtTable> tables = new Dictionary<string, UtTable>();
            // The table file's bytes are parsed into the dictionary keyed by table name.
            Assert.Equal(UtStatus.SUCCESS, UtDataIO.TableCollectionResAssign((byte[])mLoaded[table], tables));
            Assert.Equal(2, tables["tnGroceryLevel06"].GetRecordCount());
            UtData listing = new UtData((byte[])mLoaded[data], true);
            // The first record of the tsGlobalListing container holds GenericPlant, so the index
            // found is 0.
            Assert.Equal(0, listing.FindRecord<string>(listing.GetContainer("tsGlobalListing"), 0, "tfObjectNsName", "GenericPlant"));

            // a loaded file is answered at once, with or without a callback
            Assert.Equal(RsResourceLoadEvent.COMPLETE, RsResourceManager.GetCurrentLoadEvent(table));
            // A finished file returns the very object its callback delivered, not a new one.
            Assert.Same(mLoaded[table], RsResourceManager.Load(table));
            Assert.Null(mLoaded[missing]);

            // a load that failed is answered as failed, for the file and for an asset asked of it as a bundle
            Assert.Equal(RsResourceLoadEvent.ERROR, RsResourceManager.GetCurrentLoadEvent(missing));
            Assert.Null(RsResourceManager.LoadAssetFromBundle(missing, "Item", new RsResourceEventHandler(OnLoad), null));
            // The bundle asset is reported under "missing/Item" at progress 0, through the same
            // handler.
            Assert.Equal(missing + "/Item ERROR 0", mEvents[mEvents.Count - 1]);
        }
        finally
        {
            RsResourceManager.Unload(table);
            RsResourceManager.Unload(data);
            RsResourceManager.Unload(missing);
        }
    }

    [Fact]
    public void StartupDataReachesReadyFromDataFolder()
    {
        // the startup object of another test may have loaded them
        CoLevelData.Uninit();
        CoGlobalListing.Uninit();
        try
        {
            // Init returns at once with these statuses, and the data isn't ready until later
            // frames run.
            Assert.Equal(UtStatus.NONE, CoLevelData.Init());
            Assert.Equal(UtStatus.NO_ERROR, CoGlobalListing.Init());
            Assert.False(CoLevelData.pIsReady || CoGlobalListing.pIsReady);

            PlayerLoop.RunUntil(() => CoLevelData.pIsReady && CoGlobalListing.pIsReady, 10);
            Assert.True(CoLevelData.pIsReady);
            Assert.True(CoGlobalListing.pIsReady);
            Assert.Equal(5, CoLevelData.GetRecordCount());
            Assert.Equal(7, CoGlobalListing.GetRecordCount());
            Assert.Equal("GenericPlant", CoGlobalListing.GetValueByObjectNsName<string>(CoGlobalListing.tfUniqueNameKey, "GenericPlant"));
        }
        finally
        {
            CoLevelData.Uninit();
            CoGlobalListing.Uninit();
        }
    }

    [Fact]
    public void EachLevelIndexReadsItsOwnLevelThroughTheSwapOfRecordsOneAndTwo()
    {
        try
        {
            CoLevelData.Init();
            PlayerLoop.RunUntil(() => CoLevelData.pIsReady, 10);

            // records hold levels 1, 3, 2, 4, 5; index 1 reads record 2 and record 2 is found as index 1
            uint[] read = new uint[5];
            for (int i = 0; i < 5; i++)
            {
                // Index 0 reads record 0 (level 1), index 1 reads record 2 (level 2), and index 2
                // reads record 1 (level 3), which yields 1 to 5 in order.
                read[i] = CoLevelData.GetValueByIndex<uint>(CoLevelData.tfQuestLevelKey, i);
            }
            Assert.Equal(new uint[] { 1, 2, 3, 4, 5 }, read);
            // Level 3 sits in record 1 but is reported as index 2. A level that no record holds
            // gives -1.
            Assert.Equal(2, CoLevelData.GetRecordIndex(3));
            Assert.Equal(1, CoLevelData.GetRecordIndex(2));
            Assert.Equal(3u, CoLevelData.GetValueByID<uint>(CoLevelData.tfQuestLevelKey, 3));
            Assert.Equal(-1, CoLevelData.GetRecordIndex(9));
        }
        finally
        {
            CoLevelData.Uninit();
        }
    }
}
