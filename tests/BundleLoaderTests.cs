/*
 * Exercises a pet bundle loader through a small subclass that records its three hooks, keeps only
 * the unlocked rows named Hats from the master table, and asks for one bundle that exists and one
 * that doesn't. Load resets the loader's shared static table name and sets the lock. It then runs
 * LoadMainTable with Console.Out captured and pumps up to 20 frames until loading ends. The tests
 * check the hook order, the filtered level tables and bundle slots, icon loading into a UiMenu,
 * and that either an unlocked loader or the static _ForceUnlockAll flag lets locked rows through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The bundle loader's rules the pet, house and movie screens rest on (CoBundleLoader through a loader of the pet
// kits, as the pet loaders subclass it): the hooks' order, locked rows left out, a missing bundle reported.
public class BundleLoaderTests : EngineTest
{
    /// <summary>A hat loader as PetHatBundleLoader makes one, which also asks for a bundle the disc doesn't hold.</summary>
    private class HatLoader : CoPetBundleLoader
    {
        public List<string> mCalls = new List<string>();

        public override void OnMainTableLoaded()
        {
            mCalls.Add("table");
            // The master table holds two Hats rows, one of them locked: a locked loader keeps one
            // table, while an unlocked loader or _ForceUnlockAll keeps both, as the third test
            // checks.
            for (int i = 0; i < _MasterTbl.GetRecordCount(); i++)
            {
                if (IsNotLocked(_MasterTbl.GetValue<int>((int)Bundle_Tbl_Columns.LOCK, i))
                    && _MasterTbl.GetValue<string>((int)Bundle_Tbl_Columns.NAME, i) == "Hats")
                {
                    _LevelTables.Add(_TableParser[_MasterTbl.GetValue<string>((int)Bundle_Tbl_Columns.TABLE, i)]);
                }
            }
            base.OnMainTableLoaded();
        }

        public override void CreateAndLoadBundleList()
        {
            mCalls.Add("list");
            ProcessBundle("RS_DATA/PetHats.unity3d");
            // Bundles fill _Bundles in request order, so this absent one takes slot 1, which stays
            // null while a failure line is logged.
            ProcessBundle("RS_DATA/PetMissing.unity3d");
            base.CreateAndLoadBundleList();
        }

        public override void OnAllBundlesLoaded()
        {
            mCalls.Add("bundles");
            base.OnAllBundlesLoaded();
        }
    }

    private static HatLoader Load(bool locked, out string log)
    {
        HatLoader loader = new HatLoader();
        // The name is static and shared by every loader, so it is cleared before each load.
        CoPetBundleLoader.mLoadedXmlName = "";
        loader.SetLocked(locked);
        TextWriter stdout = Console.Out;
        StringWriter captured = new StringWriter();
        Console.SetOut(captured);
        try
        {
            loader.LoadMainTable("RS_DATA/TbPetKits.xml", "tnPetUnlocks");
            PlayerLoop.RunUntil(() => !loader.IsLoading(), 20);
        }
        finally
        {
            Console.SetOut(stdout);
        }
        log = captured.ToString();
        return loader;
    }

    [Fact]
    public void LockedRowsStayOutAndAMissingBundleIsReported()
    {
        string log;
        HatLoader loader = Load(true, out log);

        Assert.Equal(new[] { "table", "list", "bundles" }, loader.mCalls.ToArray());
        Assert.Single(loader._LevelTables);
        Assert.Equal(1, loader._LevelTables[0].GetRecordCount());
        Assert.NotNull(loader._Bundles[0]);
        Assert.NotNull(CoBundleLoader.LoadGameObject(CoBundleLoader.FindBundle("RS_DATA/PetHats.unity3d"), "PfHatCap"));
        Assert.Null(loader._Bundles[1]);
        Assert.Contains("PetMissing.unity3d failed to load", log);
    }

    [Fact]
    public void MenuGetsTheOpenRowsAndLoadsTheVisibleItemsIcons()
    {
        GameObject go = new GameObject("PetGroom");
        go.AddComponent<UiInterface>();
        UiMenu menu = go.AddComponent<UiMenu>();
        menu._ParentInterfaceName = "UiInterface";
        menu._NumRowOrCol = 1;
        // A 300-high menu with 100-high items in one column shows three rows, matching the 0 to 3
        // range asked for below.
        menu._MenuRect = new Rect(0, 0, 100, 300);
        menu._ItemRect = new Rect(0, 0, 100, 100);
        PlayerLoop.RunFrame();

        string log;
        HatLoader loader = Load(true, out log);
        Texture blank = new Texture2D(4, 4);
        loader.InitializeMenuItems(menu, blank);
        Assert.Equal(1, menu.GetNumItems());
        Assert.Same(blank, menu.FindItemAt(0).GetTexture());

        loader.SetVisibleRange(menu, 0, 3);
        Assert.True(PlayerLoop.RunUntil(() => !loader.IsLoading(), 20));
        Assert.Equal("IcoHatCap", menu.FindItemAt(0).GetTexture().name);
    }

    [Fact]
    public void UnlockedLoaderOrConsoleUnlockTakesTheLockedRows()
    {
        string log;
        Assert.Equal(2, Load(false, out log)._LevelTables.Count);

        // The flag is static, so it is reset in finally to keep the other tests locked.
        CoBundleLoader._ForceUnlockAll = true;
        try
        {
            Assert.Equal(2, Load(true, out log)._LevelTables.Count);
        }
        finally
        {
            CoBundleLoader._ForceUnlockAll = false;
        }
    }
}
