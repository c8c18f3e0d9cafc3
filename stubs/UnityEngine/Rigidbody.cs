// Stand-in for the engine: Rigidbody. There is no physics: forces and torques move nothing.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public void AddForce(Vector3 force)
        {
        }

        public void AddTorque(Vector3 torque)
        {
        }
    }
}
