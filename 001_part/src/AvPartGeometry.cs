using UnityEngine;

// The other half of AvPart and AvPart.Geometry (AvPart.cs).
public partial class AvPart
{
    public partial class Geometry
    {
        /// <summary>
        /// The renderer of a part instance or template: the first skinned mesh renderer in its
        /// tree, else the first renderer; null if it has none. Inactive objects (templates) count.
        /// </summary>
        public static Renderer FindRenderer(Transform inPart)
        {
            if (inPart == null)
            {
                return null;
            }

            Renderer found = FindRenderer(inPart, typeof(SkinnedMeshRenderer));

            if (found == null)
            {
                found = FindRenderer(inPart, typeof(Renderer));
            }

            return found;
        }

        private static Renderer FindRenderer(Transform inPart, System.Type inType)
        {
            Renderer renderer = (Renderer)inPart.GetComponent(inType);

            if (renderer != null)
            {
                return renderer;
            }

            foreach (Transform child in inPart)
            {
                renderer = FindRenderer(child, inType);

                if (renderer != null)
                {
                    return renderer;
                }
            }

            return null;
        }
    }
}
