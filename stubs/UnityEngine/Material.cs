// Stand-in for the engine: Material, a shader with named colors, textures and texture offsets, kept as set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private Shader mShader;
        private Dictionary<string, Color> mColors = new Dictionary<string, Color>();
        private Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();
        private Dictionary<string, Vector2> mTextureOffsets = new Dictionary<string, Vector2>();

        // a material with the default shader, white; what a renderer without one is given
        internal Material()
        {
            mShader = Shader.Find("Diffuse");
            mColors["_Color"] = Color.white;
            name = "Default-Diffuse";
        }

        // a copy of another material, with its own values from then on
        public Material(Material source)
        {
            mShader = source.mShader;
            mColors = new Dictionary<string, Color>(source.mColors);
            mTextures = new Dictionary<string, Texture>(source.mTextures);
            mTextureOffsets = new Dictionary<string, Vector2>(source.mTextureOffsets);
            name = source.name;
        }

        public Shader shader
        {
            get { return mShader; }
            set { mShader = value; }
        }

        // the "_Color" color
        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        // the "_MainTex" texture
        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        // a color never set is clear black
        public Color GetColor(string propertyName)
        {
            Color c;
            return mColors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
        }

        public void SetColor(string propertyName, Color color)
        {
            mColors[propertyName] = color;
        }

        public Texture GetTexture(string propertyName)
        {
            Texture t;
            return mTextures.TryGetValue(propertyName, out t) ? t : null;
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            mTextures[propertyName] = texture;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            mTextureOffsets[propertyName] = offset;
        }
    }
}
