using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A button in the scene: a click (the engine's mouse-up on it, or DoSimulateClick from the
/// cabinet's buttons) plays its sound and calls onClick, unless the button is disabled or not
/// interactable.
/// </summary>
public class WorldButtonBase : MonoBehaviour
{
    [SerializeField] protected CustomAudioClip clickSfx;
    [SerializeField] protected bool interactable = true;

    private bool disabled;

    public UnityEvent onClick = new UnityEvent();

    public virtual bool Interactable
    {
        get => interactable;
        set => interactable = value;
    }

    /// <summary>
    /// A disabled button takes no clicks, whatever Interactable says.
    /// </summary>
    public virtual bool Disabled
    {
        get => disabled;
        set => disabled = value;
    }

    protected virtual void Awake()
    {
    }

    public void PlaySfx()
    {
        clickSfx?.Play();
    }

    public void DoSimulateClick()
    {
        Click();
    }

    protected virtual void OnMouseUpAsButton()
    {
        Click();
    }

    protected virtual void Click()
    {
        if (Disabled || !Interactable) return;
        PlaySfx();
        onClick.Invoke();
    }
}
