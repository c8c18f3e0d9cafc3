// Stand-in for the engine: the Wii's streamed sound and its AX mixer. Nothing sounds: a stream ends as soon as it
// is opened, and it keeps the settings made on it.
namespace UnityEngine
{
    public class WiiAudioStream
    {
        private float mVolume;
        private bool mLooped;
        private bool mPaused;

        public WiiAudioStream(string name, int priority, float volume)
        {
            mVolume = volume;
        }

        // the stream has ended at once
        public bool active
        {
            get { return false; }
        }

        public bool playing
        {
            get { return false; }
        }

        public bool paused
        {
            get { return mPaused; }
            set { mPaused = value; }
        }

        public bool looped
        {
            get { return mLooped; }
            set { mLooped = value; }
        }

        public float volume
        {
            get { return mVolume; }
            set { mVolume = value; }
        }

        public uint position
        {
            get { return 0; }
        }

        public uint length
        {
            get { return 0; }
        }

        public void Stop()
        {
        }
    }

    public static class WiiAX
    {
        private static float sMasterVolume = 1f;

        // the user's system volume
        public static float masterVolume
        {
            get { return sMasterVolume; }
            set { sMasterVolume = value; }
        }
    }
}
