// Stand-in for the engine: Physics and RaycastHit. There is nothing to hit: every cast returns false and leaves
// the hit empty.
namespace UnityEngine
{
    public sealed class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    // What a cast hit. No cast hits anything, so every hit is empty: no collider, at the origin, distance 0.
    public struct RaycastHit
    {
        public Collider collider
        {
            get { return null; }
        }

        public Transform transform
        {
            get { return null; }
        }

        public Vector3 point
        {
            get { return Vector3.zero; }
        }

        public Vector3 normal
        {
            get { return Vector3.zero; }
        }

        public float distance
        {
            get { return 0f; }
        }
    }
}
