// Stand-in for the engine: Camera. It renders nothing; it keeps its settings and projects between the world and
// the screen with a plain perspective of its transform onto Screen.width x Screen.height.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private Color mBackgroundColor = Color.black;
        private CameraClearFlags mClearFlags = CameraClearFlags.Skybox;
        private int mCullingMask = -1;
        private float mFieldOfView = 60f;
        private bool mOrthographic;
        private float mOrthographicSize = 5f;
        private RenderTexture mTargetTexture;

        // The enabled cameras on active objects, in the order their objects were made.
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> cameras = new List<Camera>();
                foreach (GameObject go in GameObject.sAll.ToArray())
                {
                    if (!go.active) continue;
                    foreach (Component c in go.mComponents)
                    {
                        Camera cam = c as Camera;
                        if (cam != null && !cam.mDestroyed && cam.mEnabled) cameras.Add(cam);
                    }
                }
                return cameras.ToArray();
            }
        }

        // The first of allCameras whose object is tagged "MainCamera", else the first of allCameras.
        public static Camera main
        {
            get
            {
                Camera[] cameras = allCameras;
                foreach (Camera cam in cameras)
                {
                    if (cam.gameObject.CompareTag("MainCamera")) return cam;
                }
                return cameras.Length > 0 ? cameras[0] : null;
            }
        }

        // The camera rendering now: none, since nothing is ever rendered.
        public static Camera current
        {
            get { return null; }
        }

        public Color backgroundColor
        {
            get { return mBackgroundColor; }
            set { mBackgroundColor = value; }
        }

        public CameraClearFlags clearFlags
        {
            get { return mClearFlags; }
            set { mClearFlags = value; }
        }

        public int cullingMask
        {
            get { return mCullingMask; }
            set { mCullingMask = value; }
        }

        // The vertical field of view, in degrees.
        public float fieldOfView
        {
            get { return mFieldOfView; }
            set { mFieldOfView = value; }
        }

        // A level's camera may show the world without perspective: a view orthographicSize high on each side of
        // its centre, whatever the distance.
        public bool orthographic
        {
            get { return mOrthographic; }
            set { mOrthographic = value; }
        }

        public float orthographicSize
        {
            get { return mOrthographicSize; }
            set { mOrthographicSize = value; }
        }

        // The texture the camera renders into instead of the screen; null for the screen.
        public RenderTexture targetTexture
        {
            get { return mTargetTexture; }
            set { mTargetTexture = value; }
        }

        // Renders the camera now: nothing is drawn.
        public void Render()
        {
        }

        // A screen point (pixels from the bottom left) with z the distance in front of the camera, for a world point.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 v = Quaternion.Inverse(t.rotation) * (position - t.position);
            float depth = v.z;
            // a point in the camera's own plane has no projection; it is taken as just in front
            float d = Math.Abs(depth) < 1e-6f ? (depth < 0f ? -1e-6f : 1e-6f) : depth;
            float halfHeight = mOrthographic ? mOrthographicSize : d * TanHalfFov();
            float halfWidth = halfHeight * Aspect();
            float x = (v.x / halfWidth + 1f) * 0.5f * Screen.width;
            float y = (v.y / halfHeight + 1f) * 0.5f * Screen.height;
            return new Vector3(x, y, depth);
        }

        // The world point under a screen point, position.z in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 v = ViewDirection(position) * position.z;
            if (mOrthographic)
            {
                v = ViewDirection(position) * mOrthographicSize;
                v.z = position.z;
            }
            return t.position + t.rotation * v;
        }

        // The ray from the camera through a screen point.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Transform t = transform;
            if (mOrthographic)
            {
                return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), t.rotation * Vector3.forward);
            }
            return new Ray(t.position, t.rotation * ViewDirection(position));
        }

        // the point in the camera's space, one unit in front of it, that a screen point shows (orthographic: one
        // unit of orthographicSize off its centre)
        private Vector3 ViewDirection(Vector3 screen)
        {
            float tan = mOrthographic ? 1f : TanHalfFov();
            float x = (screen.x / Screen.width * 2f - 1f) * tan * Aspect();
            float y = (screen.y / Screen.height * 2f - 1f) * tan;
            return new Vector3(x, y, 1f);
        }

        private float TanHalfFov()
        {
            return (float)Math.Tan(mFieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        private static float Aspect()
        {
            return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }
}
