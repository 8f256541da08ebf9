/*
 * Shows a bet-confirmation popup that closes when its confirm button is clicked or when the
 * cabinet's BET, BET_DEPOSIT or BET_REMOVE hardware button fires. Those hardware buttons are
 * routed through the confirm button's onClick, so both paths share one handler. WillTrigger
 * becomes true once a non-empty message is set, and Activate and Disable both reset it to false.
 */
using com.telbeno.common.model;
using com.telbeno.cabinet.context;
using UnityEngine;
using UnityEngine.UI;

public class PixConfirmBetPopup : GameTerminalScreen<PixConfirmBetPopup>
{
    [Header("Action buttons")]
    [SerializeField] private Button confirmButton;

    /// <summary>
    /// Exposed through WillTrigger. Only SetMessage with a non-empty string sets it, so a null or
    /// empty message leaves it false.
    /// </summary>
    private bool willTrigger = false;
    public bool WillTrigger { get => willTrigger; }

    private void Awake()
    {
        confirmButton.onClick.AddListener(() => OnConfirmClick());
    }

    public override void Activate()
    {
        base.Activate();
        willTrigger = false;
        // Registers the hardware callback for the POPUP_CONFIRM_BET context. Disable exits that
        // context, so the bet buttons stop closing the popup once it is hidden.
        GameTerminal.Instance.hardwareControl.contextEnter(ControlContext.POPUP_CONFIRM_BET, OnHardwareButtonCallback);
    }

    public override void Disable()
    {
        base.Disable();
        willTrigger = false;
        GameTerminal.Instance.hardwareControl.contextExit(ControlContext.POPUP_CONFIRM_BET);
    }

    public override void SetMessage(string message)
    {
        base.SetMessage(message);

        if (!string.IsNullOrEmpty(message))
            willTrigger = true;
    }

    private void OnHardwareButtonCallback(ControlEvent obj)
    {
        if(obj.type == ControlEventType.BUTTON &&  (obj.action == ButtonAction.BET_DEPOSIT || obj.action == ButtonAction.BET_REMOVE || obj.action == ButtonAction.BET))
        {
            confirmButton.onClick.Invoke();
        }
    }

    public void OnConfirmClick()
    {
        Disable();
    }
}
