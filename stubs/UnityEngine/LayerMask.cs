// Stand-in for the engine: LayerMask (layer names to layer indices, from a fixed table)
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // The engine's built-in layers, then the game's own: their indices in the shipped project are
        // unknown, so these are picked clear of the layers the scripts name by number (9, 11, 13).
        private static readonly Dictionary<string, int> sLayers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "Avatar", 8 },
            { "Collectibles", 10 },
            { "IgnoreGroundRay", 12 },
        };

        // -1 for a name not in the table.
        public static int NameToLayer(string layerName)
        {
            int layer;
            return layerName != null && sLayers.TryGetValue(layerName, out layer) ? layer : -1;
        }
    }
}
