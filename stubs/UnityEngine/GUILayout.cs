// Stand-in for the engine: automatic GUI layout (GUILayout options and GUILayoutUtility.GetRect). Rects asked for
// stack down from the top of the window (or screen) they are asked in, each as large as its content.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal enum Kind
        {
            Width
        }

        internal readonly Kind mKind;
        internal readonly float mValue;

        internal GUILayoutOption(Kind kind, float value)
        {
            mKind = kind;
            mValue = value;
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption(GUILayoutOption.Kind.Width, width);
        }
    }

    public static class GUILayoutUtility
    {
        // the next free height of each open area: the screen, then the windows inside it
        private static readonly List<float> sCursors = new List<float>();

        internal static void BeginFrame()
        {
            sCursors.Clear();
            sCursors.Add(0f);
        }

        internal static void BeginArea()
        {
            sCursors.Add(0f);
        }

        internal static void EndArea()
        {
            if (sCursors.Count > 1) sCursors.RemoveAt(sCursors.Count - 1);
        }

        /// <summary>A rect for the content, as large as the style measures it (or as the options say), below the
        /// rects already taken in this area.</summary>
        public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            if (sCursors.Count == 0) sCursors.Add(0f);
            Vector2 size = (style ?? new GUIStyle()).CalcSize(content);
            if (options != null)
            {
                foreach (GUILayoutOption o in options)
                {
                    if (o != null && o.mKind == GUILayoutOption.Kind.Width) size.x = o.mValue;
                }
            }
            int top = sCursors.Count - 1;
            Rect r = new Rect(0f, sCursors[top], size.x, size.y);
            sCursors[top] += size.y;
            return r;
        }
    }
}
