// Stand-in for the engine: Texture and its kinds Texture2D and RenderTexture. They have a size and no pixels.
namespace UnityEngine
{
    public class Texture : Object
    {
        private readonly int mWidth;
        private readonly int mHeight;

        internal Texture(int width, int height)
        {
            mWidth = width;
            mHeight = height;
        }

        public int width
        {
            get { return mWidth; }
        }

        public int height
        {
            get { return mHeight; }
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : base(width, height)
        {
        }
    }

    // A texture a camera renders into; nothing is ever rendered, so it has no depth buffer either.
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : base(width, height)
        {
        }
    }
}
