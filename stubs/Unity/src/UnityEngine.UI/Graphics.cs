// Stands in for the Unity engine's UI graphics: the alpha a graphic is drawn with, kept and set at once; nothing is drawn.
namespace UnityEngine.UI
{
    public partial class Graphic
    {
        private CanvasRenderer ownCanvasRenderer;

        public CanvasRenderer canvasRenderer => ownCanvasRenderer ?? (ownCanvasRenderer = GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>());

        /// <summary>
        /// The fade shows no steps: the alpha is the target at once.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            canvasRenderer.SetAlpha(alpha);
        }
    }
}
