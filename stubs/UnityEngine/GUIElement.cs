// Stand-in for the engine: GUIElement and its kinds GUIText and GUITexture, screen-space text and images. They keep
// what is set on them and draw nothing.
namespace UnityEngine
{
    public class GUIElement : Behaviour
    {
    }

    public class GUIText : GUIElement
    {
        private string mText = "";
        private TextAlignment mAlignment = TextAlignment.Left;

        public string text
        {
            get { return mText; }
            set { mText = value; }
        }

        public TextAlignment alignment
        {
            get { return mAlignment; }
            set { mAlignment = value; }
        }
    }

    public class GUITexture : GUIElement
    {
    }
}
