using UnityEngine;

/// <summary>
/// A grid slot drawn by a sprite renderer (its frame or background).
/// </summary>
public class SpriteAbstractGridSlot : AbstractGridSlot
{
    [SerializeField] protected SpriteRenderer spriteRenderer;

    public SpriteRenderer SpriteRenderer => spriteRenderer;

    public SpriteRenderer GetSpriteRenderer() => spriteRenderer;
}
