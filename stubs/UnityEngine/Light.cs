// Stand-in for the engine: Light. It lights nothing; it keeps its color and intensity.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        private Color mColor = Color.white;
        private float mIntensity = 1f;

        public Color color
        {
            get { return mColor; }
            set { mColor = value; }
        }

        public float intensity
        {
            get { return mIntensity; }
            set { mIntensity = value; }
        }
    }
}
