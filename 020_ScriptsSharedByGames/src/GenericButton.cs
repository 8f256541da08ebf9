using System;
using UnityEngine;

/// <summary>
/// A scene button that also tells who was clicked, and can stand in for another button: in
/// slave mode its clicks are the master's, and the master's Interactable and Disabled carry over
/// to it.
/// </summary>
public class GenericButton : WorldButtonBase
{
    /// <summary>
    /// Set on buttons that autoplay takes out of use; a subclass that checks autoplay reads it.
    /// </summary>
    [SerializeField] protected bool disabledInAutoPlayMode;

    protected GenericButton slaveButton;
    private GenericButton master;

    public event Action<GenericButton> onClickEvent;

    public override bool Interactable
    {
        get => interactable;
        set
        {
            interactable = value;
            if (slaveButton != null)
                slaveButton.Interactable = value;
        }
    }

    public override bool Disabled
    {
        get => base.Disabled;
        set
        {
            base.Disabled = value;
            if (slaveButton != null)
                slaveButton.Disabled = value;
        }
    }

    public void SetSlaveMode(GenericButton master)
    {
        this.master = master;
        master.slaveButton = this;
        Interactable = master.Interactable;
        Disabled = master.Disabled;
    }

    protected override void Click()
    {
        if (master != null)
        {
            master.Click();
            return;
        }
        if (Disabled || !Interactable) return;
        base.Click();
        onClickEvent?.Invoke(this);
    }
}
