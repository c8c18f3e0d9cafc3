// Stand-in for the engine: GUI, the immediate mode interface. It draws nothing. Controls answer the input script:
// a button is pressed when this frame's click (mouse button 0 going up) falls inside its rect, a text field takes
// what was typed this frame, a slider follows the held pointer, and a window can be dragged.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        // One level of GUI space: windows and scroll views move the origin and clip what lies outside them.
        private struct Space
        {
            public Vector2 mOrigin;
            public Rect mClip;
        }

        private static readonly List<Space> sSpaces = new List<Space>();
        private static GUISkin sSkin;
        private static GUISkin sDefaultSkin;
        private static Color sColor = Color.white;
        private static Color sBackgroundColor = Color.white;
        private static Color sContentColor = Color.white;
        private static int sDepth;
        private static bool sEnabled = true;
        private static bool sChanged;

        // the mouse went down on a control this frame, so it does not start a window drag
        private static bool sDownOnControl;

        // the window whose function runs now, and its rect as it stands after any drag
        private static int sWindowId = -1;
        private static Rect sWindowRect;

        // the window being dragged and the pointer where it was last moved
        private static int sDragWindow = -1;
        private static Vector2 sDragFrom;

        /// <summary>The skin in use; set to null it goes back to the default skin, which has plain styles.</summary>
        public static GUISkin skin
        {
            get
            {
                if (sSkin == null)
                {
                    if (sDefaultSkin == null)
                    {
                        sDefaultSkin = new GUISkin();
                        sDefaultSkin.name = "GameSkin";
                    }
                    return sDefaultSkin;
                }
                return sSkin;
            }
            set { sSkin = value; }
        }

        public static Color color
        {
            get { return sColor; }
            set { sColor = value; }
        }

        public static Color backgroundColor
        {
            get { return sBackgroundColor; }
            set { sBackgroundColor = value; }
        }

        public static Color contentColor
        {
            get { return sContentColor; }
            set { sContentColor = value; }
        }

        public static int depth
        {
            get { return sDepth; }
            set { sDepth = value; }
        }

        /// <summary>While false, controls take no input.</summary>
        public static bool enabled
        {
            get { return sEnabled; }
            set { sEnabled = value; }
        }

        /// <summary>Set when a control changed its value (a slider moved, text was typed).</summary>
        public static bool changed
        {
            get { return sChanged; }
            set { sChanged = value; }
        }

        // Called by the frame loop once per frame before OnGUI.
        internal static void BeginFrame()
        {
            sSpaces.Clear();
            Labels.Clear();
            sEnabled = true;
            sChanged = false;
            sDownOnControl = false;
            sWindowId = -1;
            if (!Input.GetMouseButton(0)) sDragWindow = -1;
            GUILayoutUtility.BeginFrame();
        }

        // ---- GUI space ----

        // the pointer in screen GUI coordinates, origin top left
        private static Vector2 ScreenPointer
        {
            get
            {
                Vector3 mp = Input.mousePosition;
                return new Vector2(mp.x, Screen.height - mp.y);
            }
        }

        private static Space Current
        {
            get
            {
                if (sSpaces.Count > 0) return sSpaces[sSpaces.Count - 1];
                Space screen = new Space();
                screen.mOrigin = Vector2.zero;
                screen.mClip = new Rect(float.MinValue / 4f, float.MinValue / 4f, float.MaxValue / 2f, float.MaxValue / 2f);
                return screen;
            }
        }

        private static void Push(Vector2 origin, Rect clipOnScreen)
        {
            Rect outer = Current.mClip;
            float xMin = Math.Max(outer.x, clipOnScreen.x);
            float yMin = Math.Max(outer.y, clipOnScreen.y);
            float xMax = Math.Min(outer.xMax, clipOnScreen.xMax);
            float yMax = Math.Min(outer.yMax, clipOnScreen.yMax);
            Space s = new Space();
            s.mOrigin = origin;
            s.mClip = new Rect(xMin, yMin, Math.Max(0f, xMax - xMin), Math.Max(0f, yMax - yMin));
            sSpaces.Add(s);
        }

        private static void Pop()
        {
            if (sSpaces.Count > 0) sSpaces.RemoveAt(sSpaces.Count - 1);
        }

        /// <summary>The pointer in the current GUI space (relative to the enclosing windows and scroll views).</summary>
        internal static Vector2 Pointer
        {
            get { return ScreenPointer - Current.mOrigin; }
        }

        // the pointer lies on the visible part of a rect of the current space
        private static bool Hit(Rect position)
        {
            return Current.mClip.Contains(ScreenPointer) && position.Contains(Pointer);
        }

        // a control notes that the mouse went down on it
        private static void NoteDown(Rect position)
        {
            if (sEnabled && Input.GetMouseButtonDown(0) && Hit(position)) sDownOnControl = true;
        }

        // ---- controls ----

        private static bool DoButton(Rect position)
        {
            NoteDown(position);
            return sEnabled && Input.GetMouseButtonUp(0) && Hit(position);
        }

        public static bool Button(Rect position, string text)
        {
            return DoButton(position);
        }

        public static bool Button(Rect position, GUIContent content)
        {
            return DoButton(position);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return DoButton(position);
        }

        /// <summary>The texts of the labels drawn this frame, in drawing order (the stand-in's record of the screen's text).</summary>
        public static readonly List<string> Labels = new List<string>();

        public static void Label(Rect position, string text)
        {
            Labels.Add(text);
        }

        public static void Label(Rect position, Texture image)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Labels.Add(text);
        }

        public static void DrawTexture(Rect position, Texture image)
        {
        }

        /// <summary>Returns the text with what the input script typed this frame added.</summary>
        public static string TextField(Rect position, string text)
        {
            NoteDown(position);
            if (text == null) text = "";
            string typed = Input.inputString;
            if (!sEnabled || typed.Length == 0) return text;
            sChanged = true;
            return text + typed;
        }

        /// <summary>While mouse button 0 is held over the slider, its value follows the pointer along the track
        /// (the track less the thumb's fixed width).</summary>
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb)
        {
            NoteDown(position);
            if (!sEnabled || !Input.GetMouseButton(0) || !Hit(position)) return value;
            float thumbWidth = thumb != null ? Math.Max(0f, thumb.fixedWidth) : 0f;
            float track = position.width - thumbWidth;
            float t = track > 0f ? Mathf.Clamp01((Pointer.x - position.x - thumbWidth * 0.5f) / track) : 0f;
            float v = leftValue + (rightValue - leftValue) * t;
            if (v != value) sChanged = true;
            return v;
        }

        /// <summary>Controls until EndScrollView lie in viewRect, seen through position scrolled by scrollPosition.
        /// There is no scroll wheel or bar to move: the position comes back as it was given.</summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            Vector2 origin = Current.mOrigin;
            Rect onScreen = new Rect(origin.x + position.x, origin.y + position.y, position.width, position.height);
            Push(new Vector2(onScreen.x - scrollPosition.x, onScreen.y - scrollPosition.y), onScreen);
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            Pop();
        }

        /// <summary>Runs the window's function with GUI positions relative to the window, and returns its rect,
        /// moved if it is being dragged (DragWindow).</summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            int outerId = sWindowId;
            Rect outerRect = sWindowRect;
            sWindowId = id;
            sWindowRect = clientRect;
            int spaces = sSpaces.Count;
            // a window lies in screen space whatever encloses the call
            Space s = new Space();
            s.mOrigin = new Vector2(clientRect.x, clientRect.y);
            s.mClip = clientRect;
            sSpaces.Add(s);
            GUILayoutUtility.BeginArea();
            try
            {
                if (func != null) func(id);
                return sWindowRect;
            }
            finally
            {
                GUILayoutUtility.EndArea();
                if (sSpaces.Count > spaces) sSpaces.RemoveRange(spaces, sSpaces.Count - spaces);
                sWindowId = outerId;
                sWindowRect = outerRect;
            }
        }

        /// <summary>Mouse button 0 going down on the window, off its controls, starts a drag; while it is held the
        /// window follows the pointer.</summary>
        public static void DragWindow()
        {
            if (sWindowId < 0) return;
            Vector2 p = ScreenPointer;
            if (sDragWindow == sWindowId)
            {
                if (Input.GetMouseButton(0))
                {
                    sWindowRect.x += p.x - sDragFrom.x;
                    sWindowRect.y += p.y - sDragFrom.y;
                    sDragFrom = p;
                }
                else
                {
                    sDragWindow = -1;
                }
            }
            else if (sEnabled && !sDownOnControl && Input.GetMouseButtonDown(0) && sWindowRect.Contains(p))
            {
                sDragWindow = sWindowId;
                sDragFrom = p;
            }
        }
    }
}
