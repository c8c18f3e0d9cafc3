// Stand-in for the engine: Input. The pointer, mouse buttons, keys and axes follow the input script, as the
// console maps the remote's pointer and buttons onto the mouse.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Input
    {
        internal static InputScript sScript;
        internal static readonly HashSet<string> sKeys = new HashSet<string>();
        private static readonly HashSet<string> sKeysBefore = new HashSet<string>();
        internal static readonly Dictionary<string, float> sAxes = new Dictionary<string, float>();
        private static bool sAxesReset;
        internal static string sTyped = "";

        /// <summary>The pointer in screen points, origin top left (the GUI's coordinates).</summary>
        internal static Vector2 sPointer = new Vector2(320f, 240f);

        /// <summary>Input for the frames to come; tests and the Player hand theirs in here.</summary>
        public static InputScript Script
        {
            get
            {
                if (sScript == null) sScript = new InputScript("");
                return sScript;
            }
            set { sScript = value; }
        }

        internal static void BeginFrame()
        {
            sKeysBefore.Clear();
            sKeysBefore.UnionWith(sKeys);
            WiiInput.BeginFrame();
            sAxesReset = false;
            Script.BeginFrame();
        }

        internal static void Reset()
        {
            sScript = null;
            sKeys.Clear();
            sKeysBefore.Clear();
            sAxes.Clear();
            sTyped = "";
            sPointer = new Vector2(320f, 240f);
            WiiInput.Reset();
            WiiDrive.state = WiiDrive.State.Ready;
        }

        // key names as the engine spells them ("a", "space", "left shift", "up") or as KeyCode names
        internal static string KeyName(string name)
        {
            string n = name.Trim().ToLowerInvariant().Replace(" ", "");
            switch (n)
            {
                case "up": return "uparrow";
                case "down": return "downarrow";
                case "left": return "leftarrow";
                case "right": return "rightarrow";
                case "enter": return "return";
                case "`": return "backquote";
                case "-": return "minus";
                case "=": return "equals";
                case " ": return "space";
            }
            if (n.Length == 1 && char.IsDigit(n[0])) return "alpha" + n;
            return n;
        }

        private static string KeyName(KeyCode key)
        {
            return KeyName(key.ToString());
        }

        public static Vector3 mousePosition
        {
            get { return new Vector3(sPointer.x, Screen.height - sPointer.y, 0f); }
        }

        public static bool GetMouseButton(int button)
        {
            return !sAxesReset && WiiInput.MouseButton(button, 0);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return !sAxesReset && WiiInput.MouseButton(button, 1);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return !sAxesReset && WiiInput.MouseButton(button, 2);
        }

        /// <summary>
        /// A key name the engine does not know gives false in this stub, where the engine throws an
        /// ArgumentException.
        /// </summary>
        public static bool GetKey(string name) { return !sAxesReset && sKeys.Contains(KeyName(name)); }
        public static bool GetKey(KeyCode key) { return !sAxesReset && sKeys.Contains(KeyName(key)); }
        public static bool GetKeyDown(string name) { return KeyDown(KeyName(name)); }
        public static bool GetKeyDown(KeyCode key) { return KeyDown(KeyName(key)); }
        public static bool GetKeyUp(string name) { return KeyUp(KeyName(name)); }
        public static bool GetKeyUp(KeyCode key) { return KeyUp(KeyName(key)); }

        private static bool KeyDown(string k)
        {
            return !sAxesReset && sKeys.Contains(k) && !sKeysBefore.Contains(k);
        }

        private static bool KeyUp(string k)
        {
            return !sAxesReset && !sKeys.Contains(k) && sKeysBefore.Contains(k);
        }

        public static bool anyKeyDown
        {
            get
            {
                foreach (string k in sKeys)
                {
                    if (!sKeysBefore.Contains(k)) return true;
                }
                return GetMouseButtonDown(0) || GetMouseButtonDown(1);
            }
        }

        // the engine's virtual buttons: the fire and mouse buttons are the first mouse button
        private static int VirtualButton(string name)
        {
            switch (name)
            {
                case "Fire1":
                case "MouseLeft":
                    return 0;
                case "Fire2":
                case "MouseRight":
                    return 1;
            }
            return -1;
        }

        /// <summary>
        /// A name other than the four above is read as a key name in this stub, while the engine
        /// looks it up among its configured buttons and throws for one not set up.
        /// </summary>
        public static bool GetButton(string name)
        {
            int b = VirtualButton(name);
            return b >= 0 ? GetMouseButton(b) : GetKey(name);
        }

        public static bool GetButtonDown(string name)
        {
            int b = VirtualButton(name);
            return b >= 0 ? GetMouseButtonDown(b) : GetKeyDown(name);
        }

        public static bool GetButtonUp(string name)
        {
            int b = VirtualButton(name);
            return b >= 0 ? GetMouseButtonUp(b) : GetKeyUp(name);
        }

        public static float GetAxis(string name)
        {
            float v;
            if (sAxesReset || !sAxes.TryGetValue(name, out v)) return 0f;
            return v;
        }

        /// <summary>
        /// The same value as GetAxis in this stub, unlike the engine, where GetAxis is smoothed and
        /// GetAxisRaw is not.
        /// </summary>
        public static float GetAxisRaw(string name)
        {
            return GetAxis(name);
        }

        // the engine: all axes and buttons read as zero for the rest of the frame
        public static void ResetInputAxes()
        {
            sAxesReset = true;
        }

        /// <summary>Text typed since the last frame (the input script's `type` command).</summary>
        public static string inputString
        {
            get { return sTyped; }
        }
    }
}
