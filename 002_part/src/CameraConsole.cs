/*
 * Registers a FrameRate console command in Start that turns the GrFPS display on or off through
 * the static GrFPS._Display flag.
 */
using UnityEngine;

public class CameraConsole : MonoBehaviour
{
    private void Start()
    {
        UiConsole.AddCommand(new FrameRate());
    }

    private class FrameRate : UiConsole.Command
    {
        public FrameRate()
            : base("FrameRate")
        { }

        public override string Help()
        {
            return "FrameRate <on/off>";
        }

        public override void Execute(string[] args)
        {
            // Only exact lowercase "on" or "off" changes the flag. No arguments, or any other text
            // such as "ON", does nothing and prints nothing.
            if (args != null && args.Length > 0)
            {
                if (args[0] == "on")
                {
                    GrFPS._Display = true;
                    UiConsole.WriteLine("framerate display ON");
                }
                else if (args[0] == "off")
                {
                    GrFPS._Display = false;
                    UiConsole.WriteLine("framerate display OFF");
                }
            }
        }
    }
}
