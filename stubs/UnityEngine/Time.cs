// Stand-in for the engine: Time, advanced by a fixed step each frame; it never reads the wall clock.
namespace UnityEngine
{
    public sealed class Time
    {
        private static float sTime;
        private static float sUnscaled;
        private static float sDelta;
        private static int sFrameCount;
        private static float sLevelLoadTime;
        private static float sTimeScale = 1f;

        public static float time { get { return sTime; } }
        public static float deltaTime { get { return sDelta; } }
        /// <summary>
        /// Equals deltaTime here; Unity smooths it over frames.
        /// </summary>
        public static float smoothDeltaTime { get { return sDelta; } }
        /// <summary>
        /// Setting it does nothing here; in Unity it changes the fixed step.
        /// </summary>
        public static float fixedDeltaTime { get { return PlayerLoop.FrameStep; } set { } }
        public static int frameCount { get { return sFrameCount; } }
        public static float realtimeSinceStartup { get { return sUnscaled; } }
        public static float timeSinceLevelLoad { get { return sTime - sLevelLoadTime; } }

        public static float timeScale
        {
            get { return sTimeScale; }
            set { sTimeScale = value; }
        }

        internal static void Advance(float step)
        {
            sFrameCount++;
            sUnscaled += step;
            sDelta = step * sTimeScale;
            sTime += sDelta;
        }

        internal static void LevelLoaded()
        {
            sLevelLoadTime = sTime;
        }

        internal static void Reset()
        {
            sTime = sUnscaled = sDelta = sLevelLoadTime = 0f;
            sFrameCount = 0;
            sTimeScale = 1f;
        }
    }
}
