// Stand-in for the engine: the input script, which says what the remotes, pointer and keys do frame by frame.
// One command per line; '#' starts a comment. Commands take effect on the next frame; `wait`, `click` and `key`
// run frames. See the README for the list.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public class InputScript
    {
        private readonly List<string> mLines = new List<string>();
        private int mNext;
        private int mWaitFrames;
        private int mRemote;

        public InputScript(string text)
        {
            Add(text);
        }

        public static InputScript FromFile(string path)
        {
            return new InputScript(File.ReadAllText(path));
        }

        /// <summary>Appends commands to the script.</summary>
        public void Add(string text)
        {
            foreach (string raw in text.Replace("\r", "").Split('\n'))
            {
                int hash = raw.IndexOf('#');
                string line = (hash >= 0 && !raw.TrimStart().StartsWith("type ") ? raw.Substring(0, hash) : raw).Trim();
                if (line.Length > 0) Expand(line);
            }
        }

        // click and key are shorthands for a press on one frame and a release on the next
        private void Expand(string line)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "click":
                    if (words.Length >= 3) mLines.Add("pointer " + words[1] + " " + words[2]);
                    string button = words.Length == 2 ? words[1] : words.Length >= 4 ? words[3] : "A";
                    mLines.Add("press " + button);
                    mLines.Add("wait 1");
                    mLines.Add("release " + button);
                    mLines.Add("wait 1");
                    break;
                case "key":
                    mLines.Add("keydown " + words[1]);
                    mLines.Add("wait 1");
                    mLines.Add("keyup " + words[1]);
                    break;
                default:
                    mLines.Add(line);
                    break;
            }
        }

        /// <summary>True once every command has run and every frame asked for has passed.</summary>
        public bool Finished
        {
            get { return mNext >= mLines.Count && mWaitFrames == 0; }
        }

        internal void BeginFrame()
        {
            Input.sTyped = "";
            // the console's RESET and POWER states are true only on the frame the button is pressed
            WiiOS.resetButtonState = false;
            WiiOS.powerButtonState = false;
            if (mWaitFrames > 0)
            {
                mWaitFrames--;
                return;
            }
            while (mNext < mLines.Count)
            {
                string line = mLines[mNext++];
                if (Apply(line)) return;
            }
        }

        private static float F(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        private static WiiButton Button(string name)
        {
            return (WiiButton)Enum.Parse(typeof(WiiButton), name, true);
        }

        // applies one command; true when it takes up this frame
        private bool Apply(string line)
        {
            string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            WiiRemote remote = WiiInput.Remote(mRemote);
            switch (w[0])
            {
                case "wait":
                    int frames = w.Length > 1 ? int.Parse(w[1], CultureInfo.InvariantCulture) : 1;
                    if (frames <= 0) return false;
                    mWaitFrames = frames - 1;
                    return true;
                case "remote":
                    mRemote = int.Parse(w[1], CultureInfo.InvariantCulture);
                    break;
                case "pointer":
                    Input.sPointer = new Vector2(F(w[1]), F(w[2]));
                    break;
                case "press":
                    remote.mHeld |= (int)Button(w[1]);
                    break;
                case "release":
                    remote.mHeld &= ~(int)Button(w[1]);
                    break;
                case "accel":
                    remote.mAcceleration = new Vector3(F(w[1]), F(w[2]), F(w[3]));
                    break;
                case "orient":
                    remote.mOrientation = new Vector2(F(w[1]), F(w[2]));
                    break;
                case "error":
                    remote.mError = (WiiErrorStatus)Enum.Parse(typeof(WiiErrorStatus), w[1], true);
                    break;
                case "pad":
                    remote.mPad.lowBattery = w[1] == "lowbattery";
                    remote.mPad.soundBufferNearEmpty = w[1] == "soundnearempty";
                    break;
                case "keydown":
                    Input.sKeys.Add(Input.KeyName(line.Substring(line.IndexOf(' ') + 1)));
                    break;
                case "keyup":
                    Input.sKeys.Remove(Input.KeyName(line.Substring(line.IndexOf(' ') + 1)));
                    break;
                case "axis":
                    Input.sAxes[w[1]] = F(w[2]);
                    break;
                case "type":
                    Input.sTyped += line.Substring(5);
                    break;
                case "reset":
                    WiiOS.resetButtonState = true;
                    break;
                case "power":
                    WiiOS.powerButtonState = true;
                    break;
                case "drive":
                    WiiDrive.state = (WiiDrive.State)Enum.Parse(typeof(WiiDrive.State), w[1], true);
                    break;
                default:
                    Debug.LogWarning("input script: unknown command '" + line + "'");
                    break;
            }
            return false;
        }
    }
}
