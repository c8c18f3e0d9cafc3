// Stand-in for the engine: particle emitters. They draw no particles; an emitter keeps its emit flag.
namespace UnityEngine
{
    public class ParticleEmitter : Component
    {
        private bool mEmit = true;

        public bool emit
        {
            get { return mEmit; }
            set { mEmit = value; }
        }

        public void Emit()
        {
        }

        public void ClearParticles()
        {
        }
    }

    // the emitter kind a scene places; the game looks it up by this class name
    public class EllipsoidParticleEmitter : ParticleEmitter
    {
    }
}
