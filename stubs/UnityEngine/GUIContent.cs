// Stand-in for the engine: GUIContent, the text and tooltip a control shows.
namespace UnityEngine
{
    public class GUIContent
    {
        private string mText;
        private string mTooltip;

        public GUIContent(string text) : this(text, "")
        {
        }

        public GUIContent(string text, string tooltip)
        {
            mText = text ?? "";
            mTooltip = tooltip ?? "";
        }

        public string text
        {
            get { return mText; }
            set { mText = value ?? ""; }
        }

        public string tooltip
        {
            get { return mTooltip; }
            set { mTooltip = value ?? ""; }
        }
    }
}
