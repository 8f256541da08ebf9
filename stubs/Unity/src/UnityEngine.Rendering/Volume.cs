// Stands in for the Unity engine's post-processing volumes: the weight is kept; nothing is drawn.
namespace UnityEngine.Rendering
{
    public class Volume : Behaviour
    {
        public float weight = 1f;
    }
}
