using System;
using QuavoVia.Easing;
using UnityEngine;

/// <summary>
/// A window of the video deck (the screen above the game), shown and hidden by fading its canvas
/// group; its name is its game object's.
/// </summary>
public class CanvasGroupVideoDeckWindow : MonoBehaviour
{
    [SerializeField] protected CanvasGroup canvasGroup;
    [SerializeField] protected float fadeDuration = 0.5f;

    public bool IsOpen { get; private set; }

    public void Open(bool animated, Action onOpened = null)
    {
        IsOpen = true;
        OnWindowOpenStart();
        canvasGroup.interactable = canvasGroup.blocksRaycasts = true;
        canvasGroup.FadeInCanvas(this, animated ? fadeDuration : 0f, null, () =>
        {
            OnWindowOpenEnd();
            onOpened?.Invoke();
        });
    }

    public void Close(bool animated, Action onClosed = null)
    {
        IsOpen = false;
        OnWindowCloseStart();
        canvasGroup.interactable = canvasGroup.blocksRaycasts = false;
        canvasGroup.FadeOutCanvas(this, animated ? fadeDuration : 0f, null, () =>
        {
            OnWindowCloseEnd();
            onClosed?.Invoke();
        });
    }

    protected virtual void OnWindowOpenStart()
    {
    }

    protected virtual void OnWindowOpenEnd()
    {
    }

    protected virtual void OnWindowCloseStart()
    {
    }

    protected virtual void OnWindowCloseEnd()
    {
    }
}
