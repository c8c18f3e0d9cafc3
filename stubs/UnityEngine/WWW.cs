// Stand-in for the engine: WWW and WWWForm. A url names a file (or bundle folder) of data/: "file://" and any other
// scheme with its host are dropped, and the rest is a path under data/ (or an existing absolute path). The file is
// read over one frame: isDone turns true on the frame after the request, with its bytes or an error.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class WWW
    {
        private readonly string mUrl;
        private readonly string mPath;
        private readonly int mStartFrame;
        private bool mLoaded;
        private byte[] mBytes;
        private string mError;
        private Texture2D mTexture;
        private AudioClip mAudioClip;
        private MovieTexture mMovie;
        private AssetBundle mAssetBundle;

        public WWW(string url)
        {
            mUrl = url;
            mPath = PathOf(url);
            mStartFrame = Time.frameCount;
        }

        /// <summary>A form posted to a file url reads the file as a plain request does.</summary>
        public WWW(string url, WWWForm form) : this(url)
        {
        }

        /// <summary>The file a url stands for.</summary>
        internal static string PathOf(string url)
        {
            string p = url ?? "";
            int scheme = p.IndexOf("://", StringComparison.Ordinal);
            if (scheme >= 0)
            {
                bool file = string.Equals(p.Substring(0, scheme), "file", StringComparison.OrdinalIgnoreCase);
                p = p.Substring(scheme + 3);
                if (!file)
                {
                    int slash = p.IndexOf('/');
                    p = slash >= 0 ? p.Substring(slash) : "";
                    int query = p.IndexOf('?');
                    if (query >= 0) p = p.Substring(0, query);
                }
            }
            p = Uri.UnescapeDataString(p);
            if (Path.IsPathRooted(p) && (File.Exists(p) || Directory.Exists(p))) return p;
            return Folders.InData(p);
        }

        public string url
        {
            get { return mUrl; }
        }

        public bool isDone
        {
            get { return Time.frameCount > mStartFrame; }
        }

        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }

        // reads the file once the request is done
        private bool Load()
        {
            if (!isDone) return false;
            if (!mLoaded)
            {
                mLoaded = true;
                if (File.Exists(mPath)) mBytes = File.ReadAllBytes(mPath);
                else if (Directory.Exists(mPath)) mBytes = new byte[0];
                else mError = "Couldn't open file " + mPath + ": not found (" + mUrl + ")";
            }
            return mError == null;
        }

        /// <summary>Null until done and when the file was read; else what went wrong.</summary>
        public string error
        {
            get
            {
                Load();
                return mError;
            }
        }

        public byte[] bytes
        {
            get { return Load() ? mBytes : new byte[0]; }
        }

        /// <summary>The bytes as UTF-8 text.</summary>
        public string data
        {
            get
            {
                byte[] b = bytes;
                int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, start, b.Length - start);
            }
        }

        public string text
        {
            get { return data; }
        }

        private string AssetName
        {
            get { return Path.GetFileNameWithoutExtension(mPath); }
        }

        /// <summary>A blank texture: images are not decoded.</summary>
        public Texture2D texture
        {
            get
            {
                if (!Load()) return null;
                if (mTexture == null)
                {
                    mTexture = new Texture2D(4, 4);
                    mTexture.name = AssetName;
                }
                return mTexture;
            }
        }

        public AudioClip audioClip
        {
            get
            {
                if (!Load()) return null;
                if (mAudioClip == null)
                {
                    mAudioClip = new AudioClip();
                    mAudioClip.name = AssetName;
                }
                return mAudioClip;
            }
        }

        /// <summary>The file as an Ogg Vorbis clip: the same clip as audioClip.</summary>
        public AudioClip oggVorbis
        {
            get { return audioClip; }
        }

        public MovieTexture movie
        {
            get
            {
                if (!Load()) return null;
                if (mMovie == null)
                {
                    mMovie = new MovieTexture();
                    mMovie.name = AssetName;
                }
                return mMovie;
            }
        }

        /// <summary>The folder (or file) read as an asset bundle.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (!Load()) return null;
                if (mAssetBundle == null) mAssetBundle = new AssetBundle(mPath);
                return mAssetBundle;
            }
        }
    }

    /// <summary>Fields posted with a WWW request; file urls read no fields.</summary>
    public sealed class WWWForm
    {
        public WWWForm()
        {
        }
    }
}
