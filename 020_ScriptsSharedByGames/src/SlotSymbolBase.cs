using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The symbol a grid slot shows: its type and its render (position, scale, colour, alpha, which a
/// subclass maps to its renderer), and the appear, hide, expect and trigger animations with their
/// begin and end events. The base animations finish at once; a game's symbols animate them and
/// raise the end events when done.
/// </summary>
public abstract class SlotSymbolBase : MonoBehaviour
{
    public event Action OnAppearBeginEvent;
    public event Action OnAppearEndEvent;
    public event Action OnHideBeginEvent;
    public event Action OnHideEndEvent;
    public event Action OnExpectationBeginEvent;
    public event Action OnExpectationEndEvent;
    public event Action OnTriggerBeginEvent;
    public event Action OnTriggerEndEvent;

    protected Coroutine moveToCoroutine;
    protected Coroutine scaleToCoroutine;
    protected Coroutine colorCoroutine;

    public SymbolType Symbol { get; protected set; }

    /// <summary>
    /// The render's scale as the scene sets it, which a reset returns to.
    /// </summary>
    public Vector3 defaultRenderScale { get; protected set; } = Vector3.one;

    public abstract Renderer render { get; }

    public bool renderEnabled
    {
        get => render.enabled;
        set => render.enabled = value;
    }

    public abstract Vector3 position { get; set; }

    public abstract Vector3 localPosition { get; set; }

    public abstract Vector3 scale { get; set; }

    public abstract Color color { get; set; }

    public abstract float alpha { get; set; }

    public virtual void SetSymbol(SymbolType type)
    {
        Symbol = type;
    }

    public virtual void Appear(bool immediate = false)
    {
        InvokeOnAppearBeginEvent();
        alpha = 1f;
        InvokeOnAppearEndEvent();
    }

    /// <summary>
    /// Shows the symbol at rest, without animation.
    /// </summary>
    public virtual void AppearRaw()
    {
        InvokeOnAppearBeginEvent();
        ResetAnimation();
        InvokeOnAppearEndEvent();
    }

    public virtual void Hide()
    {
        InvokeOnHideBeginEvent();
        alpha = 0f;
        InvokeOnHideEndEvent();
    }

    /// <summary>
    /// Starts the expectation; it lasts until the symbol is reset or its end event is raised.
    /// </summary>
    public virtual void Expect()
    {
        InvokeOnExpectationBeginEvent();
    }

    public virtual void TriggerAnimation()
    {
        InvokeOnTriggerBeginEvent();
        InvokeOnTriggerEndEvent();
    }

    /// <summary>
    /// Stops the running animations and puts the render back at rest.
    /// </summary>
    public virtual void ResetAnimation()
    {
        if (moveToCoroutine != null) StopCoroutine(moveToCoroutine);
        if (scaleToCoroutine != null) StopCoroutine(scaleToCoroutine);
        if (colorCoroutine != null) StopCoroutine(colorCoroutine);
        moveToCoroutine = scaleToCoroutine = colorCoroutine = null;
        scale = defaultRenderScale;
        color = Color.white;
    }

    /// <summary>
    /// Moves the render over duration seconds, after delay, to offset (from where it is when
    /// relative): onUpdate gets the time (0 to 1) and the eased value, onComplete the end.
    /// </summary>
    public void MoveTo(float duration, float delay, Vector3 offset, bool relative, Interpolator interpolator, Action<float, float> onUpdate = null, Action onComplete = null)
    {
        if (moveToCoroutine != null)
            StopCoroutine(moveToCoroutine);
        moveToCoroutine = StartCoroutine(MoveTo_Routine(duration, delay, offset, relative, interpolator, onUpdate, onComplete));
    }

    private IEnumerator MoveTo_Routine(float duration, float delay, Vector3 offset, bool relative, Interpolator interpolator, Action<float, float> onUpdate, Action onComplete)
    {
        if (delay > 0f)
            yield return new WaitForSeconds(delay);
        Vector3 from = localPosition;
        Vector3 to = relative ? from + offset : offset;
        for (float elapsed = 0f; ; elapsed += Time.deltaTime)
        {
            float t = duration > 0f ? Math.Min(1f, elapsed / duration) : 1f;
            float value = interpolator != null ? interpolator.Evaluate(t) : t;
            localPosition = Vector3.LerpUnclamped(from, to, value);
            onUpdate?.Invoke(t, value);
            if (t >= 1f) break;
            yield return null;
        }
        moveToCoroutine = null;
        onComplete?.Invoke();
    }

    public virtual void SetSortingOrder(int sortingOrder)
    {
        render.sortingOrder = sortingOrder;
    }

    /// <summary>
    /// Shows the image of another symbol.
    /// </summary>
    public virtual void SetSprite(SlotSymbolBase from)
    {
    }

    public void InvokeOnAppearBeginEvent() => OnAppearBeginEvent?.Invoke();

    public void InvokeOnAppearEndEvent() => OnAppearEndEvent?.Invoke();

    public void InvokeOnHideBeginEvent() => OnHideBeginEvent?.Invoke();

    public void InvokeOnHideEndEvent() => OnHideEndEvent?.Invoke();

    public void InvokeOnExpectationBeginEvent() => OnExpectationBeginEvent?.Invoke();

    public void InvokeOnExpectationEndEvent() => OnExpectationEndEvent?.Invoke();

    public void InvokeOnTriggerBeginEvent() => OnTriggerBeginEvent?.Invoke();

    public void InvokeOnTriggerEndEvent() => OnTriggerEndEvent?.Invoke();
}
