using UnityEngine;

/// <summary>
/// A button drawn by a sprite, tinted pressedColor while pressed.
/// </summary>
public class SpriteButton : GenericButton
{
    public SpriteRenderer spriteRenderer;
    [SerializeField] private Color pressedColor = new Color(0.8f, 0.8f, 0.8f, 1f);

    private Color releasedColor = Color.white;
    private bool pressed;

    protected override void Awake()
    {
        base.Awake();
        if (spriteRenderer == null)
            spriteRenderer = GetComponent<SpriteRenderer>();
    }

    protected virtual void OnMouseDown()
    {
        if (Disabled || !Interactable || pressed) return;
        pressed = true;
        releasedColor = spriteRenderer.color;
        spriteRenderer.color = pressedColor;
    }

    protected override void OnMouseUpAsButton()
    {
        ForcePressedRelease();
        base.OnMouseUpAsButton();
    }

    /// <summary>
    /// Back to the released look, as when the press ends.
    /// </summary>
    public void ForcePressedRelease()
    {
        if (!pressed) return;
        pressed = false;
        spriteRenderer.color = releasedColor;
    }
}
