/*
 * Implements the slot symbol interface on a single SpriteRenderer: position, scale, color, alpha,
 * sorting and sprite calls all act on that renderer or its transform.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteSlotSymbolBase : SlotSymbolBase
{
    [SerializeField]
    protected SpriteRenderer m_SpriteRenderer;

    /// <summary>
    /// Every property below reads and writes the renderer's own transform, not this component's
    /// transform.
    /// </summary>
    public override Renderer render => m_SpriteRenderer;

    public override Vector3 localPosition { get => m_SpriteRenderer.transform.localPosition;
        set => m_SpriteRenderer.transform.localPosition = value;
    }

    public override Vector3 position { get => m_SpriteRenderer.transform.position;
        set => m_SpriteRenderer.transform.position = value;
    }

    public override Vector3 scale { get => m_SpriteRenderer.transform.localScale;
        set => m_SpriteRenderer.transform.localScale = value;
    }

    public override Color color {
        get => m_SpriteRenderer.color;
        set => m_SpriteRenderer.color = value;
    }

    public override float alpha {
        get => m_SpriteRenderer.color.a;
        set => m_SpriteRenderer.SetAlpha(value);
    }

    protected virtual void Awake()
    {
        // Captures the scale set in the scene as the reference scale before anything changes it.
        defaultRenderScale = m_SpriteRenderer.transform.localScale;
    }

    public override void SetSortingOrder(int sortingOrder) {
        m_SpriteRenderer.sortingOrder = sortingOrder;
    }

    public virtual void SetLayer(string layerName)
    {
        m_SpriteRenderer.sortingLayerName = layerName;
    }

    public override void SetSprite(SlotSymbolBase from)
    {
        // The direct cast throws InvalidCastException if the source symbol is not sprite-based.
        var spriteFrom = (SpriteSlotSymbolBase)from;
        m_SpriteRenderer.sprite = spriteFrom.m_SpriteRenderer.sprite;
    }

    public virtual void SetSprite(Sprite sprite)
    {
        m_SpriteRenderer.sprite = sprite;
    }

    public void ToggleMaskInteractions(SpriteMaskInteraction newInteraction)
    {
        m_SpriteRenderer.maskInteraction = newInteraction;
    }

}
