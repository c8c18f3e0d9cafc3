// Stand-in for the engine: WiiOS, the console's RESET and POWER buttons and its calls that leave the game. The
// buttons are pressed for one frame by the input script (`reset`, `power`); a call that leaves the game prints what
// was asked and ends the run, unless OnSystemCall is set (tests set it), which then receives the call's name.
using System;

namespace UnityEngine
{
    public static class WiiOS
    {
        private static bool sResetButton;
        private static bool sPowerButton;

        /// <summary>When set, receives "Restart", "ReturnToMenu", "ReturnToDataManager" or "ShutdownSystem"
        /// instead of the run ending.</summary>
        public static Action<string> OnSystemCall;

        /// <summary>True on the frame the RESET button is pressed.</summary>
        public static bool resetButtonState
        {
            get { return sResetButton; }
            internal set { sResetButton = value; }
        }

        /// <summary>True on the frame the POWER button is pressed.</summary>
        public static bool powerButtonState
        {
            get { return sPowerButton; }
            internal set { sPowerButton = value; }
        }

        public static void Restart(int code)
        {
            Leave("Restart", "restarts the game (" + code + ")");
        }

        public static void ReturnToMenu()
        {
            Leave("ReturnToMenu", "returns to the system menu");
        }

        public static void ReturnToDataManager()
        {
            Leave("ReturnToDataManager", "returns to the data management screen");
        }

        public static void ShutdownSystem()
        {
            Leave("ShutdownSystem", "shuts the console down");
        }

        private static void Leave(string call, string what)
        {
            Debug.Log("WiiOS." + call + ": the console " + what);
            if (OnSystemCall != null)
            {
                OnSystemCall(call);
                return;
            }
            Environment.Exit(0);
        }
    }
}
