using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("ByNameOrderer", "Tests")]

/// <summary>Runs the test classes in the order of their names, so that every run is the same.</summary>
public class ByNameOrderer : ITestCollectionOrderer
{
    public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
    {
        List<ITestCollection> list = new List<ITestCollection>(testCollections);
        list.Sort((a, b) => string.CompareOrdinal(a.DisplayName, b.DisplayName));
        if (Environment.GetEnvironmentVariable("TEST_ORDER") == "reverse") list.Reverse();
        return list;
    }
}

/// <summary>A fresh start of the stand-in engine for each test, with the console's storage in a new temporary folder.</summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string mSaveFolder;

    protected EngineTest()
    {
        PlayerLoop.Reset();
        mSaveFolder = Path.Combine(Path.GetTempPath(), "wiitest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(mSaveFolder);
        Folders.Save = mSaveFolder;
        FreshStatics();
    }

    /// <summary>The game's static state as a new start of the console leaves it: every static field of the game's
    /// scripts cleared, then their static initialisers run again (twice, so that ones reading others settle).</summary>
    private static bool sStaticsReady;

    private static void FreshStatics()
    {
        Type[] types = typeof(WiiFrameUpdate).Assembly.GetTypes();
        if (!sStaticsReady)
        {
            // the runtime's own first run of each initialiser, before any field is touched
            sStaticsReady = true;
            foreach (Type t in types)
            {
                if (t.ContainsGenericParameters) continue;
                try
                {
                    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                }
                catch (TypeInitializationException)
                {
                }
            }
        }
        foreach (Type t in types)
        {
            if (t.ContainsGenericParameters) continue;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsLiteral || f.IsInitOnly) continue;
                f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            }
        }
        for (int pass = 0; pass < 2; pass++)
        {
            foreach (Type t in types)
            {
                if (t.ContainsGenericParameters || t.TypeInitializer == null) continue;
                try
                {
                    t.TypeInitializer.Invoke(null, null);
                }
                catch (TargetInvocationException)
                {
                }
            }
        }
    }

    /// <summary>The console restarting the game, as Application.Execute asks: a fresh engine and the game's statics
    /// afresh, the console's storage and the persistent values kept, and the start run again.</summary>
    protected static void Restart()
    {
        PlayerLoop.Reset();
        FreshStatics();
        Program.CreateStartupObject();
    }

    /// <summary>Feeds the input script and runs the frames it covers.</summary>
    protected static void Play(string script)
    {
        PlayerLoop.RunScript(new InputScript(script));
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        try
        {
            Directory.Delete(mSaveFolder, true);
        }
        catch (IOException)
        {
        }
    }
}
