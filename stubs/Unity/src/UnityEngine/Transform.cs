// Stands in for the Unity engine: a transform's position and scale; no rotation, a parent's position carries to its children.
namespace UnityEngine
{
    public partial class Transform
    {
        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }
    }
}
