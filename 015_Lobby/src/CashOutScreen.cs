/*
 * Shows a yes/no cash-out confirmation with the current cash-out amount, driven by hardware
 * buttons while the CASHOUT control context is held. Activate refuses to open when there is no
 * credit or a cash-in or jackpot context is held; otherwise it fills the amount, enters the
 * context and highlights yes. OnControlEvent moves, clicks or confirms the selection and refreshes
 * the amount when data changes. Update pulses the highlighted button's alpha and runs a deferred
 * Disable. Disable releases the context and raises onCashoutScreenClose, which DisabledScreen
 * listens to.
 */
using System;
using com.telbeno.cabinet;
using com.telbeno.cabinet.fsm;
using com.telbeno.common.model;
using com.telbeno.cabinet.events;
using UnityEngine.UI;
using com.telbeno.cabinet.context;
using UnityEngine;


public class CashOutScreen : GameTerminalScreen<CashOutScreen>
{
    /// <summary>
    /// Pulse alpha for the highlighted button, kept between 0 and 1 by Update; dir tells whether it
    /// is currently rising.
    /// </summary>
    private float x = 1;

    [field: SerializeField]
    public ImageButton yesButton {get; private set;}
    [field: SerializeField]
    public ImageButton noButton {get; private set;}

    public Text funds;
    private bool dir = false;

    private ImageButton currentButton;
    /// <summary>
    /// Set when a data change drops the cash-out amount to zero or below, so the screen closes on
    /// the next Update rather than inside the control callback.
    /// </summary>
    private bool disableAfterUpdate = false;

    public Action onCashoutScreenOpen;
    public Action onCashoutScreenClose;

    private void Start()
    {
        yesButton.SetImageAlpha(0);
        noButton.SetImageAlpha(0);
    }

    public override void Activate()
    {
        // Read before base.Activate changes IsActive, so onCashoutScreenOpen fires only on a
        // change from hidden to shown, not when an open screen is refreshed.
        var fireEvent = !IsActive;

        if (Cabinet.model.credit_meter <= 0 ||
            hardwareControl.containsAny(ControlContext.CASHIN) ||
            hardwareControl.containsAny(ControlContext.JACKPOT))
        {
            return;
        }

        disableAfterUpdate = false;

        var showAmount = gameTerminal.GetCashoutCredits();
        funds.text = PulltabsUtility.FormatCash(showAmount);
        PulltabsPlayer.Instance.SetCashAmount(showAmount);

        base.Activate();
        Cabinet.gameEvents.dispatch(GameEventType.EVENT_CASHOUT_SCREEN_OPEN);

        // Yes is highlighted on every open, and the context is entered afterwards, so button
        // events always find currentButton set.
        setCurrentOutline(yesButton);
        hardwareControl.contextEnter(ControlContext.CASHOUT, OnControlEvent);

        if (fireEvent)
            onCashoutScreenOpen?.Invoke();
    }

    private void OnControlEvent(ControlEvent evt)
    {
        var value = 0;
        switch (evt.type)
        {
            case ControlEventType.MENU:
                // DOWN toggles between the two buttons, SELECT clicks the highlighted one, and UP
                // confirms directly whatever is highlighted.
                if (evt.action == ButtonAction.DOWN)
                {
                    changeCurrentSelection();
                }
                else if (evt.action == ButtonAction.SELECT)
                {
                    clickCurrentSelection();
                }

                else if (evt.action == ButtonAction.UP)
                {
                    OnConfirmClick();
                }
                break;
            case ControlEventType.DATA_CHANGED:
                // A jackpot context closes the screen at once; the amount text below is still
                // refreshed.
                if (hardwareControl.containsAny(ControlContext.JACKPOT))
                {
                    Disable();
                }

                value = gameTerminal.GetCashoutCredits();
                funds.text = PulltabsUtility.FormatCash(value);
                if (value <= 0)
                {
                    disableAfterUpdate = true;
                }
                break;
        }
    }

    private void clickCurrentSelection()
    {
        currentButton.DoSimulateClick();
    }

    /// <summary>
    /// Clears the old button's alpha, swaps to the other button and lights it fully; the pulse then
    /// carries on from the current x.
    /// </summary>
    private void changeCurrentSelection()
    {
        setOutlineAlpha(0);
        if (currentButton == yesButton)
        {
            currentButton = noButton;
        }
        else
        {
            currentButton = yesButton;
        }
        setCurrentOutline(currentButton);
    }

    private void setCurrentOutline(ImageButton button)
    {
        if (currentButton != null)
        {
            currentButton.SetImageAlpha(0);
        }
        currentButton = button;
        currentButton.SetImageAlpha(1);
    }

    public void Update()
    {
        if (disableAfterUpdate)
        {
            Disable();
            return;
        }

        if (dir)
        {
            // At 2 units per second a fade from 1 to 0 takes 0.5 s, so one up-and-down cycle lasts
            // a second; at 60 fps x moves about 0.033 per frame and any overshoot is clamped to
            // the bound.
            x += Time.deltaTime * 2;
            if (x > 1)
            {
                dir = false;
                x = 1;
            }
            setOutlineAlpha(x);
        }
        else
        {
            x -= Time.deltaTime * 2;
            if (x < 0)
            {
                dir = true;
                x = 0;
            }
            setOutlineAlpha(x);
        }
    }

    private void setOutlineAlpha(float value)
    {
        currentButton.SetImageAlpha(value);
    }

    public void OnConfirmClick()
    {
        // Amount and jackpot are checked again because they may have changed since Activate; in
        // both branches the disabled screen's cash-out button is retracted and this screen closes.
        if (gameTerminal.GetCashoutCredits() <= 0 ||
            hardwareControl.containsAny(ControlContext.JACKPOT))
        {
            logger.PLAYER_INFO(GameLogCategory.GAME_TERMINAL, "Trying to execute cashout operation without credits or in cashin context. Halting cashout to avoid errors");
        }
        else
        {
            GameTerminal.Instance.screenController.pixQRCodeScreen.SetModePixOut();
            Cabinet.FSM.Go(CabinetState.PIXOUTRECEIVE);
        }

        gameTerminal.screenController.disabledScreen.RetreatCashout();
        Disable();
    }

    public void OnCancelClick()
    {
        Disable();
        // Only the cancel path dispatches the close game event; confirm and automatic closes do
        // not.
        Cabinet.gameEvents.dispatch(GameEventType.EVENT_CASHOUT_SCREEN_CLOSE);
    }

    public override void Disable()
    {
        base.Disable();
        // Clearing the flag keeps a pending deferred close from running again on the next Update.
        disableAfterUpdate = false;

        hardwareControl.contextExit(ControlContext.CASHOUT);

        onCashoutScreenClose?.Invoke();
    }
}
