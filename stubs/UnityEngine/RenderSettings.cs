// Stand-in for the engine: RenderSettings, the scene's fog and ambient light, kept as set.
namespace UnityEngine
{
    public sealed class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static Color ambientLight { get; set; }

        static RenderSettings()
        {
            fogColor = Color.grey;
            fogDensity = 0.01f;
            ambientLight = Color.grey;
        }
    }
}
