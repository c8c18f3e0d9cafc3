using System.IO;
using UnityEngine;
using Xunit;

// The persistent values the game keeps through PlayerPrefs (WiiPersistentTypes.cs).
public class PersistentTypesTests : EngineTest
{
    [Fact]
    public void PersistentValueSurvivesRestartAndKeepsItsDefaultOnlyOnce()
    {
        PersistInt mode = new PersistInt("Test_mMode", 3);
        Assert.Equal(3, mode.pValue);
        mode.pValue = 7;

        // a restart: the console's storage is read afresh from its file
        string restarted = Path.Combine(mSaveFolder, "restart");
        Directory.CreateDirectory(restarted);
        File.Copy(Path.Combine(mSaveFolder, "playerprefs.txt"), Path.Combine(restarted, "playerprefs.txt"));
        Folders.Save = restarted;

        PersistInt again = new PersistInt("Test_mMode", 3);
        Assert.Equal(7, again.pValue);
        Assert.True(WiiPersistentTypes.HasKey("Test_mMode"));
    }
}
