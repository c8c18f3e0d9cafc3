// Stand-in for the engine: Projector, which casts a material (a blob shadow) onto what is below it. It casts nothing.
namespace UnityEngine
{
    public class Projector : Behaviour
    {
    }
}
