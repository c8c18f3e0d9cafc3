// Stand-in for the engine: Shader, known by name only, with the global shader values kept as set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, Color> sGlobalColors = new Dictionary<string, Color>();
        private static readonly Dictionary<string, Texture> sGlobalTextures = new Dictionary<string, Texture>();

        private Shader()
        {
        }

        // The shader of that name: every name stands for a shader, the same one at each call.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            if (!sShaders.TryGetValue(name, out s))
            {
                s = new Shader();
                s.name = name;
                sShaders[name] = s;
            }
            return s;
        }

        public static void SetGlobalColor(string propertyName, Color color)
        {
            sGlobalColors[propertyName] = color;
        }

        public static void SetGlobalTexture(string propertyName, Texture texture)
        {
            sGlobalTextures[propertyName] = texture;
        }
    }
}
