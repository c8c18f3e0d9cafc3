// Stand-in for the engine: Mesh (its bounds only; there is no geometry) and MeshFilter, which holds a mesh.
namespace UnityEngine
{
    public class Mesh : Object
    {
        private Bounds mBounds;

        // The box around the mesh in its object's space; empty unless set.
        public Bounds bounds
        {
            get { return mBounds; }
            set { mBounds = value; }
        }
    }

    public class MeshFilter : Component
    {
        private Mesh mMesh;

        // The filter's mesh; an empty one is made on the first read if it has none.
        public Mesh mesh
        {
            get
            {
                if (mMesh == null) mMesh = new Mesh();
                return mMesh;
            }
            set { mMesh = value; }
        }

        // the mesh as it is, for the renderer's bounds
        internal Mesh SharedMesh
        {
            get { return mMesh; }
        }
    }
}
