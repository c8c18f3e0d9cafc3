// Stand-in for the engine: Debug, one line on standard output per message.
using System;

namespace UnityEngine
{
    public sealed class Debug
    {
        public static bool isDebugBuild = true;
        public static bool logCallStack;

        public static void Log(object message)
        {
            Write("", message);
        }

        public static void Log(object message, Object context)
        {
            Write("", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning: ", message);
        }

        public static void LogWarning(object message, Object context)
        {
            Write("Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        public static void LogError(object message, Object context)
        {
            Write("Error: ", message);
        }

        /// <summary>
        /// Does nothing here, where Unity pauses the editor; DrawLine and DrawRay below also draw
        /// nothing, where Unity draws lines in the Scene view.
        /// </summary>
        public static void Break()
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }

        private static void Write(string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(prefix + text.Replace("\r", "").Replace("\n", " | "));
            Console.Out.Flush();
        }
    }
}
