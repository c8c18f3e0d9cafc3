// Stand-in for the engine: GUIStyle, how a control is laid out. It keeps what is set on it; text is measured as if
// set in a fixed-width font of CharWidth by LineHeight points, since no font is drawn.
using System;

namespace UnityEngine
{
    public class GUIStyle
    {
        /// <summary>Width of one character when text is measured.</summary>
        public const float CharWidth = 8f;
        /// <summary>Height of one line when text is measured.</summary>
        public const float LineHeight = 16f;

        private TextAnchor mAlignment = TextAnchor.UpperLeft;
        private float mFixedWidth;
        private float mFixedHeight;

        public GUIStyle()
        {
        }

        public TextAnchor alignment
        {
            get { return mAlignment; }
            set { mAlignment = value; }
        }

        /// <summary>A width every control of this style takes; 0 for none.</summary>
        public float fixedWidth
        {
            get { return mFixedWidth; }
            set { mFixedWidth = value; }
        }

        /// <summary>A height every control of this style takes; 0 for none.</summary>
        public float fixedHeight
        {
            get { return mFixedHeight; }
            set { mFixedHeight = value; }
        }

        /// <summary>The size the content takes: its longest line by its number of lines, or the fixed size.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            string text = content != null ? content.text : "";
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Math.Max(longest, line.TrimEnd('\r').Length);
            }
            float w = mFixedWidth > 0f ? mFixedWidth : longest * CharWidth;
            float h = mFixedHeight > 0f ? mFixedHeight : lines.Length * LineHeight;
            return new Vector2(w, h);
        }
    }
}
