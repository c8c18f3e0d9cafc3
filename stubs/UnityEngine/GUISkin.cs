// Stand-in for the engine: GUISkin, a set of styles found by name. A style asked for the first time is made plain
// and kept, so what is set on it reads back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUISkin : Object
    {
        private readonly Dictionary<string, GUIStyle> mStyles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

        public GUISkin()
        {
        }

        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle style;
            if (!mStyles.TryGetValue(styleName ?? "", out style))
            {
                style = new GUIStyle();
                mStyles[styleName ?? ""] = style;
            }
            return style;
        }
    }
}
