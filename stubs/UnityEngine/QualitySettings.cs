// Stand-in for the engine: QualitySettings and its QualityLevel. The level is Good unless set.
namespace UnityEngine
{
    public sealed class QualitySettings
    {
        public static QualityLevel currentLevel { get; set; }

        static QualitySettings()
        {
            currentLevel = QualityLevel.Good;
        }
    }

    // from lowest to highest
    public enum QualityLevel
    {
        Fastest = 0,
        Fast = 1,
        Simple = 2,
        Good = 3,
        Beautiful = 4,
        Fantastic = 5
    }
}
