using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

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
