// Stands in for the Unity engine: UI graphics; nothing is drawn, the values are kept.
namespace UnityEngine.UI
{
    public partial class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;

        public bool raycastTarget { get; set; } = true;
    }

    public partial class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }
}
