// Stand-in for the engine: Renderer and its kinds (SkinnedMeshRenderer, LineRenderer, TrailRenderer). They keep
// their materials and settings and draw nothing.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool mEnabled = true;
        private bool mCastShadows = true;
        private Material[] mMaterials = new Material[0];

        // Whether mMaterials are this renderer's own copies. Not copied by Instantiate: a copy shares the
        // materials until it reads them, then makes its own.
        [NonSerialized]
        private bool mOwnMaterials;

        public bool enabled
        {
            get { return mEnabled; }
            set { mEnabled = value; }
        }

        public bool castShadows
        {
            get { return mCastShadows; }
            set { mCastShadows = value; }
        }

        // The renderer's first material, its own: the first read copies the material it was given
        // (or makes a default one), and later reads return that copy.
        public Material material
        {
            get
            {
                MakeOwnMaterials();
                return mMaterials[0];
            }
        }

        // All its materials, its own copies as for material (the default one if it was given none); setting them
        // shares the given ones until the next read.
        public Material[] materials
        {
            get
            {
                MakeOwnMaterials();
                return (Material[])mMaterials.Clone();
            }
            set
            {
                mMaterials = value == null ? new Material[0] : (Material[])value.Clone();
                mOwnMaterials = false;
            }
        }

        // World-space box around the mesh (the MeshFilter's, or a skinned renderer's shared mesh); a unit box
        // around the object when it has none.
        public Bounds bounds
        {
            get
            {
                Mesh mesh = RenderedMesh();
                Bounds local = mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector3 min = local.min, max = local.max;
                Vector3 lo = Vector3.zero, hi = Vector3.zero;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                    Vector3 w = m.MultiplyPoint3x4(corner);
                    if (i == 0)
                    {
                        lo = w;
                        hi = w;
                    }
                    lo = new Vector3(Math.Min(lo.x, w.x), Math.Min(lo.y, w.y), Math.Min(lo.z, w.z));
                    hi = new Vector3(Math.Max(hi.x, w.x), Math.Max(hi.y, w.y), Math.Max(hi.z, w.z));
                }
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }

        internal virtual Mesh RenderedMesh()
        {
            MeshFilter filter = GetComponent(typeof(MeshFilter)) as MeshFilter;
            return filter != null ? filter.SharedMesh : null;
        }

        private void MakeOwnMaterials()
        {
            if (mMaterials.Length == 0)
            {
                Material m = new Material();
                m.name = "Default-Diffuse (Instance)";
                mMaterials = new Material[] { m };
                mOwnMaterials = true;
            }
            if (mOwnMaterials) return;
            for (int i = 0; i < mMaterials.Length; i++)
            {
                if (mMaterials[i] != null)
                {
                    Material copy = new Material(mMaterials[i]);
                    copy.name = mMaterials[i].name + " (Instance)";
                    mMaterials[i] = copy;
                }
            }
            mOwnMaterials = true;
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        private Mesh mSharedMesh;

        public Mesh sharedMesh
        {
            get { return mSharedMesh; }
            set { mSharedMesh = value; }
        }

        internal override Mesh RenderedMesh()
        {
            return mSharedMesh;
        }
    }

    // A line through its points, drawn with colors fading from start to end.
    public class LineRenderer : Renderer
    {
        internal Vector3[] mPositions = new Vector3[0];
        internal Color mStartColor = Color.white;
        internal Color mEndColor = Color.white;

        public void SetColors(Color start, Color end)
        {
            mStartColor = start;
            mEndColor = end;
        }

        // Keeps the points already set that still fit; new ones are at the origin.
        public void SetVertexCount(int count)
        {
            Array.Resize(ref mPositions, Math.Max(0, count));
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= mPositions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            mPositions[index] = position;
        }
    }

    public class TrailRenderer : Renderer
    {
    }
}
