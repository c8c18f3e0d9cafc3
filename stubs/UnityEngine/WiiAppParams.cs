// Stand-in for the engine: WiiApp and WiiAppParams, how the game names the program the console starts next
// (Application.Execute runs it).
using System.Text;

namespace UnityEngine
{
    public enum WiiApp
    {
        SM_DEVICE_APPS_CHANNEL_WII = 0
    }

    public static class WiiAppParams
    {
        /// <summary>The launch of app at path with its arguments, as Application.Execute takes it:
        /// "APP path [arguments...]".</summary>
        public static string CheckoutUnitySession(WiiApp app, string path, string[] arguments, byte[] userData)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(app.ToString()).Append(' ').Append(path);
            if (arguments != null)
            {
                foreach (string a in arguments) sb.Append(' ').Append(a);
            }
            return sb.ToString();
        }
    }
}
