using UnityEngine;

public static class SpriteRendererExtensions
{
    /// <summary>
    /// Changes only the alpha of the renderer's colour.
    /// </summary>
    public static void SetAlpha(this SpriteRenderer renderer, float alpha)
    {
        Color color = renderer.color;
        color.a = alpha;
        renderer.color = color;
    }
}
