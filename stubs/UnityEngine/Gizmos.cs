// Stand-in for the engine: Gizmos, the editor's scene drawing. It keeps its color and draws nothing.
namespace UnityEngine
{
    public sealed class Gizmos
    {
        public static Color color { get; set; }

        static Gizmos()
        {
            color = Color.white;
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}
