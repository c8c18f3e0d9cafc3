// Stand-in for the engine: MovieTexture, a movie loaded through WWW. It decodes nothing: like the movie device,
// it is ready at once and plays from Play until Stop (or Pause).
namespace UnityEngine
{
    public class MovieTexture : Texture
    {
        private bool mPlaying;
        private AudioClip mAudioClip;

        // made by WWW for a movie file it has read
        internal MovieTexture() : base(0, 0)
        {
        }

        // The movie's sound track, the same clip at each read.
        public AudioClip audioClip
        {
            get
            {
                if (mAudioClip == null)
                {
                    mAudioClip = new AudioClip();
                    mAudioClip.name = name;
                }
                return mAudioClip;
            }
        }

        public bool isReadyToPlay
        {
            get { return true; }
        }

        public bool isPlaying
        {
            get { return mPlaying; }
        }

        public void Play()
        {
            mPlaying = true;
        }

        public void Pause()
        {
            mPlaying = false;
        }

        public void Stop()
        {
            mPlaying = false;
        }
    }
}
