// Stand-in for the engine: sound clips, sources and the listener. Nothing sounds, but a source keeps time: it plays
// its clip for the clip's length in game time (a looping one until Stop), and each keeps what is set on it.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        private float mLength;

        // made by Resources and WWW for a sound file of data/
        public AudioClip()
        {
        }

        // a clip of the given length, as the level's art would hold
        public AudioClip(string name, float length)
        {
            this.name = name;
            mLength = length;
        }

        // seconds
        public float length
        {
            get { return mLength; }
        }
    }

    public class AudioSource : Behaviour
    {
        private AudioClip mClip;
        private bool mPlayOnAwake = true;
        private float mVolume = 1f;
        private bool mLoop;
        private float mPitch = 1f;
        private bool mPlaying;
        private float mStartTime;
        private int mStartFrame;

        public AudioClip clip
        {
            get { return mClip; }
            set { mClip = value; }
        }

        public bool playOnAwake
        {
            get { return mPlayOnAwake; }
            set { mPlayOnAwake = value; }
        }

        public float volume
        {
            get { return mVolume; }
            set { mVolume = value; }
        }

        public bool loop
        {
            get { return mLoop; }
            set { mLoop = value; }
        }

        public float pitch
        {
            get { return mPitch; }
            set { mPitch = value; }
        }

        // from Play for the clip's length, or until Stop; a clip without a length is done on the next frame
        public bool isPlaying
        {
            get
            {
                return mPlaying && mClip != null
                    && (mLoop || Time.frameCount == mStartFrame || Time.time - mStartTime < mClip.length);
            }
        }

        public void Play()
        {
            mPlaying = true;
            mStartTime = Time.time;
            mStartFrame = Time.frameCount;
        }

        public void Stop()
        {
            mPlaying = false;
        }

        // silent until Play starts it again
        public void Pause()
        {
            mPlaying = false;
        }
    }

    public sealed class AudioListener : Behaviour
    {
        private static bool sPause;
        private static float sVolume = 1f;

        public static bool pause
        {
            get { return sPause; }
            set { sPause = value; }
        }

        public static float volume
        {
            get { return sVolume; }
            set { sVolume = value; }
        }
    }
}
