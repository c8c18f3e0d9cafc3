// Stand-in for the engine: Collider and its kinds BoxCollider and CharacterController. Nothing collides; they keep
// what is set on them.
namespace UnityEngine
{
    public class Collider : Component
    {
        private bool mEnabled = true;
        private bool mIsTrigger;

        public bool enabled
        {
            get { return mEnabled; }
            set { mEnabled = value; }
        }

        public bool isTrigger
        {
            get { return mIsTrigger; }
            set { mIsTrigger = value; }
        }
    }

    public class BoxCollider : Collider
    {
    }

    // A capsule that walks; its height is 2 unless set.
    public class CharacterController : Collider
    {
        private float mHeight = 2f;

        public float height
        {
            get { return mHeight; }
            set { mHeight = value; }
        }
    }
}
