// Stand-in for the Unity engine: Animator, the Mecanim animation component. The code only tells it apart from other
// components; it holds nothing.
namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
    }
}
