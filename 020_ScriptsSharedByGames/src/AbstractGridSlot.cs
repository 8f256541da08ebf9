using System;
using UnityEngine;

/// <summary>
/// A place on a grid: its coordinates and the symbol it shows. It follows its symbol's
/// animations: the is* flags are set while the symbol appears, hides, expects or triggers (the
/// grid waits on them), and the slot's events pass the symbol's appear, hide and trigger on with
/// the slot.
/// </summary>
public abstract class AbstractGridSlot : MonoBehaviour
{
    [SerializeField] protected SlotSymbolBase slotSymbol;
    [SerializeField] protected Color darkenColor = new Color(0.4f, 0.4f, 0.4f, 1f);

    public event Action<AbstractGridSlot> OnSymbolAppearBeginsEvent;
    public event Action<AbstractGridSlot> OnSymbolAppearEndsEvent;
    public event Action<AbstractGridSlot> OnSymbolHideBeginsEvent;
    public event Action<AbstractGridSlot> OnSymbolHideEndsEvent;
    public event Action<AbstractGridSlot> OnSymbolTriggerBeginsEvent;
    public event Action<AbstractGridSlot> OnSymbolTriggerEndsEvent;

    private Vector2Int coords;

    public bool isAppearing { get; protected set; }

    public bool isHiding { get; protected set; }

    public bool isExpecting { get; protected set; }

    public bool isTriggering { get; protected set; }

    public SlotSymbolBase SlotSymbol => slotSymbol;

    public SymbolType Symbol => slotSymbol.Symbol;

    protected virtual void Awake()
    {
        slotSymbol.OnAppearBeginEvent += () => OnSymbolAppearBeginsEvent?.Invoke(this);
        slotSymbol.OnAppearEndEvent += () =>
        {
            isAppearing = false;
            OnSymbolAppearEndsEvent?.Invoke(this);
        };
        slotSymbol.OnHideBeginEvent += () => OnSymbolHideBeginsEvent?.Invoke(this);
        slotSymbol.OnHideEndEvent += () =>
        {
            isHiding = false;
            OnSymbolHideEndsEvent?.Invoke(this);
        };
        slotSymbol.OnExpectationEndEvent += () => isExpecting = false;
        slotSymbol.OnTriggerBeginEvent += () =>
        {
            OnTriggerBegins();
            OnSymbolTriggerBeginsEvent?.Invoke(this);
        };
        slotSymbol.OnTriggerEndEvent += () =>
        {
            isTriggering = false;
            OnTriggerEnds();
            OnSymbolTriggerEndsEvent?.Invoke(this);
        };
    }

    public T GetSlotSymbol<T>() where T : SlotSymbolBase => slotSymbol as T;

    public virtual void SetSymbol(SymbolType type)
    {
        slotSymbol.SetSymbol(type);
    }

    public virtual void Appear(bool immediate = false)
    {
        isAppearing = true;
        slotSymbol.Appear(immediate);
    }

    public virtual void AppearRaw()
    {
        isAppearing = isHiding = isExpecting = isTriggering = false;
        slotSymbol.AppearRaw();
    }

    public virtual void Hide()
    {
        isHiding = true;
        slotSymbol.Hide();
    }

    public virtual void Expect()
    {
        isExpecting = true;
        slotSymbol.Expect();
    }

    public virtual void TriggerAnimation()
    {
        isTriggering = true;
        slotSymbol.TriggerAnimation();
    }

    public void Trigger() => TriggerAnimation();

    public virtual void ResetAnimation()
    {
        isAppearing = isHiding = isExpecting = isTriggering = false;
        slotSymbol.ResetAnimation();
    }

    public virtual void SetCoords(Vector2Int id)
    {
        coords = id;
    }

    public Vector2Int GetCoords() => coords;

    /// <summary>
    /// An unfocused slot is darkened; useTransition lets a game fade it.
    /// </summary>
    public virtual void SetFocused(bool value, bool useTransition = true)
    {
        SetColor(value ? Color.white : darkenColor);
    }

    public virtual void SetColor(Color color)
    {
        slotSymbol.color = color;
    }

    public virtual void SetAlpha(float alpha, bool immediate = false)
    {
        slotSymbol.alpha = alpha;
    }

    public virtual void SetSortingOrder(int sortingOrder)
    {
        slotSymbol.SetSortingOrder(sortingOrder);
    }

    /// <summary>
    /// Draws the symbol in the sorting layer of that name.
    /// </summary>
    public virtual void SetLayer(string layerName)
    {
        slotSymbol.render.sortingLayerName = layerName;
    }

    protected virtual void OnTriggerBegins()
    {
    }

    protected virtual void OnTriggerEnds()
    {
    }
}
