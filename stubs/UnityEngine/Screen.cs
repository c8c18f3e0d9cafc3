// Stand-in for the engine: Screen, the console's 640x480 output.
namespace UnityEngine
{
    public sealed class Screen
    {
        public static int width = 640;
        public static int height = 480;
        public static bool showCursor = true;
        public static bool lockCursor;
    }
}
