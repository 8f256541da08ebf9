// Stands in for the Unity engine's visual effect graphs: a component that shows nothing.
namespace UnityEngine.VFX
{
    public class VisualEffect : Behaviour
    {
    }
}
