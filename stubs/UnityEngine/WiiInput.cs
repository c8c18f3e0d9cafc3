// Stand-in for the engine: the Wii remotes (WiiInput, WiiRemote, WiiButton, WiiPadInfo, WiiDataFormat,
// WiiErrorStatus), reporting what the input script says for each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Both spellings the game uses name the same button.
    public enum WiiButton
    {
        None = 0,
        Left = 0x0001, ButtonLeft = 0x0001,
        Right = 0x0002, ButtonRight = 0x0002,
        Down = 0x0004, ButtonDown = 0x0004,
        Up = 0x0008, ButtonUp = 0x0008,
        Plus = 0x0010, ButtonPlus = 0x0010,
        Two = 0x0100, ButtonTwo = 0x0100,
        One = 0x0200, ButtonOne = 0x0200,
        B = 0x0400, ButtonB = 0x0400,
        A = 0x0800, ButtonA = 0x0800,
        Minus = 0x1000, ButtonMinus = 0x1000,
        Z = 0x2000, ButtonZ = 0x2000,
        C = 0x4000, ButtonC = 0x4000,
        HOME = 0x8000, Home = 0x8000, ButtonHome = 0x8000
    }

    public enum WiiErrorStatus
    {
        None = 0, noError = 0,
        controllerDisconnected = 1,
        communicationError = 2,
        dataReceptionError = 3
    }

    public enum WiiDataFormat
    {
        noData = 0,
        core = 1,
        coreAcc = 2,
        coreAccDpd = 3
    }

    public class WiiPadInfo
    {
        public int result;
        public int asyncResult;
        public bool lowBattery;
        public bool soundBufferNearEmpty;
    }

    public class WiiRemote
    {
        internal int mHeld;
        internal int mHeldBefore;
        internal Vector3 mAcceleration = new Vector3(0f, -1f, 0f);
        internal Vector3 mAccelerationBefore = new Vector3(0f, -1f, 0f);
        internal Vector2 mOrientation = new Vector2(0f, 1f);
        internal WiiErrorStatus mError;
        internal readonly WiiPadInfo mPad = new WiiPadInfo();

        public bool GetButton(WiiButton button)
        {
            return (mHeld & (int)button) != 0;
        }

        public bool GetButtonDown(WiiButton button)
        {
            return (mHeld & (int)button) != 0 && (mHeldBefore & (int)button) == 0;
        }

        public bool GetButtonUp(WiiButton button)
        {
            return (mHeld & (int)button) == 0 && (mHeldBefore & (int)button) != 0;
        }

        public Vector3 acceleration
        {
            get { return mAcceleration; }
        }

        public float accelerationMagnitude
        {
            get { return mAcceleration.magnitude; }
        }

        // change of acceleration since the last frame, in g per frame
        public float accelerationSpeed
        {
            get { return (mAcceleration - mAccelerationBefore).magnitude; }
        }

        public Vector2 verticalOrientation
        {
            get { return mOrientation; }
        }

        public WiiErrorStatus error
        {
            get { return mError; }
        }

        public WiiDataFormat dataFormat
        {
            get { return mError == WiiErrorStatus.None ? WiiDataFormat.coreAccDpd : WiiDataFormat.noData; }
        }
    }

    public static class WiiInput
    {
        private static readonly WiiRemote[] sRemotes = new WiiRemote[4];
        private static readonly WiiButton[] sMouseMapping = { WiiButton.A, WiiButton.B };
        /// <summary>Calls that reach the remotes' rumble motor and speaker, as "Name(index)".</summary>
        public static readonly List<string> Calls = new List<string>();

        static WiiInput()
        {
            Reset();
        }

        internal static void Reset()
        {
            for (int i = 0; i < sRemotes.Length; i++)
            {
                sRemotes[i] = new WiiRemote();
                // only the first remote is connected until the script says otherwise
                if (i > 0) sRemotes[i].mError = WiiErrorStatus.controllerDisconnected;
            }
            sMouseMapping[0] = WiiButton.A;
            sMouseMapping[1] = WiiButton.B;
            Calls.Clear();
        }

        internal static WiiRemote Remote(int index)
        {
            return sRemotes[index];
        }

        internal static void BeginFrame()
        {
            foreach (WiiRemote r in sRemotes)
            {
                r.mHeldBefore = r.mHeld;
                r.mAccelerationBefore = r.mAcceleration;
            }
        }

        // state 0: held, 1: went down this frame, 2: went up this frame
        internal static bool MouseButton(int button, int state)
        {
            if (button < 0 || button >= sMouseMapping.Length) return false;
            WiiRemote r = sRemotes[0];
            WiiButton b = sMouseMapping[button];
            return state == 0 ? r.GetButton(b) : state == 1 ? r.GetButtonDown(b) : r.GetButtonUp(b);
        }

        public static WiiRemote GetControllerState(int index)
        {
            return sRemotes[index];
        }

        public static WiiRemote GetControllerState(uint index)
        {
            return sRemotes[(int)index];
        }

        public static bool IsPadInfoReady(uint index)
        {
            return true;
        }

        public static WiiPadInfo GetPadInfo(uint index)
        {
            return sRemotes[(int)index].mPad;
        }

        public static void Disconnect(uint index)
        {
            sRemotes[(int)index].mError = WiiErrorStatus.controllerDisconnected;
            sRemotes[(int)index].mHeld = 0;
        }

        public static void SetMouseButtonMapping(int mouseButton, WiiButton button)
        {
            if (mouseButton >= 0 && mouseButton < sMouseMapping.Length) sMouseMapping[mouseButton] = button;
        }

        public static void StopRumbleMotorPlayback(int index)
        {
            // Only records the call here, while the engine's method stops the remote's rumble;
            // tests read Calls instead.
            Calls.Add("StopRumbleMotorPlayback(" + index + ")");
        }

        public static void StopRemoteAudio(int index)
        {
            Calls.Add("StopRemoteAudio(" + index + ")");
        }
    }
}
