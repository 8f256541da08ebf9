/*
 * Shows a printer-failure overlay with the ticket's barcode and amount, and closes it when a bet
 * hardware button is pressed. Load must run first, because it sets _lastTicketInfo. Disable reads
 * that field to decide whether to call RetreatCashout on the disabled screen, and then clears it.
 */
using UnityEngine;
using com.telbeno.common.model;
using com.telbeno.cabinet.context;
using com.telbeno.common.utils;
using UnityEngine.UI;

public class PrinterFailedScreen : GameTerminalScreen<PrinterFailedScreen>
{
    [SerializeField] private Text barcode;

    private TicketInfo _lastTicketInfo;

    public void Load(TicketInfo info)
    {
        // The amount is passed in cents to MoneyUtils for display.
        barcode.text = $"CÓDIGO DE BARRAS: {info.barcode.ToString()}  ({MoneyUtils.centsToDollarString(info.amountInCents)})";

        ActivateOverlay();

        _lastTicketInfo = info;
    }

    public override void ActivateOverlay()
    {
        base.ActivateOverlay();

        GameTerminal.Instance.hardwareControl.contextEnter
            (
                ControlContext.PRINTER_FAILED,
                ctx =>
                {
                    if(ctx.type == ControlEventType.BUTTON && (ctx.action == ButtonAction.BET_DEPOSIT || ctx.action == ButtonAction.BET_REMOVE || ctx.action == ButtonAction.BET))
                    {
                        Disable();
                    }
                }
            );
    }

    public override void Disable()
    {
        // RetreatCashout runs when the ticket type is anything other than NAN, or when the
        // disabled screen reports it cannot cash out. Because _lastTicketInfo is dereferenced here
        // and nulled below, Load must have set it since the last Disable.
        if (_lastTicketInfo.type != TicketType.NAN || !GameTerminal.Instance.screenController.disabledScreen.canCashout())
        {
            GameTerminal.Instance.screenController.disabledScreen.RetreatCashout();
        }

        _lastTicketInfo = null;

        base.Disable();

        GameTerminal.Instance.hardwareControl.contextExit(ControlContext.PRINTER_FAILED);
    }
}
