/*
 * Keeps two kinds of messages apart. Tilts are replaced whole from each TiltStatus and shown in
 * tiltList. Alerts pile up in a list shown in notification as an overlay. UpdateTilts is the only
 * place tilts change, and it fires OnTiltsUpdated after the text is refreshed, so listeners see
 * the new state. Each alert call adds to the alert list, and OnNextPlay or
 * DeactivateVoucherTopNotification clears it.
 */
using System;
using System.Collections.Generic;
using com.telbeno.cabinet;
using com.telbeno.common.model;
using UnityEngine.UI;

/// <summary>
/// Lists the tilts the cabinet reports (open doors, printer and bill acceptor faults) and the
/// passing alerts (a generic tilt, insufficient funds, a voucher to collect) until the next play.
/// </summary>
public class TiltScreen : GameTerminalScreen<TiltScreen>
{
    public Text tiltList;
    public Text notification;

    /// <summary>
    /// Starts as an empty status so the queries below can be called before the first UpdateTilts.
    /// </summary>
    private TiltStatus tilts = new TiltStatus();
    private readonly List<string> alerts = new List<string>();

    public event Action OnTiltsUpdated;

    public void UpdateTilts(TiltStatus status)
    {
        tilts = status;
        // One line per active tilt, in the order the checks run in GetDisabledTiltReasons.
        tiltList.text = string.Join("\n", GetDisabledTiltReasons());
        OnTiltsUpdated?.Invoke();
    }

    public bool HasActiveTilts()
    {
        return tilts.hasTilts;
    }

    public bool hasDoorsOpen()
    {
        return tilts.hasOpenDoors;
    }

    /// <summary>
    /// The tilts that disable the cabinet, one text each.
    /// </summary>
    public List<string> GetDisabledTiltReasons()
    {
        var reasons = new List<string>();
        if (tilts.openDoorMain) reasons.Add("MAIN DOOR OPEN");
        if (tilts.openDoorLogic) reasons.Add("LOGIC DOOR OPEN");
        if (tilts.openDoorCashbox) reasons.Add("CASHBOX DOOR OPEN");
        if (tilts.openDoorBelly) reasons.Add("BELLY DOOR OPEN");
        if (tilts.printerSearching) reasons.Add("SEARCHING PRINTER");
        if (tilts.printerPaperOut) reasons.Add("PRINTER PAPER OUT");
        if (tilts.printerPaperJam) reasons.Add("PRINTER PAPER JAM");
        if (tilts.printerNotReady) reasons.Add("PRINTER NOT READY");
        // The printer's own error text is appended as is, for example "PRINTER ERROR " followed by
        // that message.
        if (tilts.printerError) reasons.Add("PRINTER ERROR " + tilts.printerErrorMessage);
        if (tilts.billAcceptorError) reasons.Add("BILL ACCEPTOR ERROR");
        if (tilts.billAcceptorJam) reasons.Add("BILL ACCEPTOR JAM");
        if (tilts.billAcceptorStackerFull) reasons.Add("STACKER FULL");
        if (tilts.billAcceptorStackerOpen) reasons.Add("STACKER OPEN");
        if (tilts.billStackedNotConfirmedInServer) reasons.Add("BILL NOT CONFIRMED");
        return reasons;
    }

    public void GenericAlertTilt(string tiltType)
    {
        ShowAlert(tiltType);
    }

    public void InsufficientFundsTilt()
    {
        ShowAlert("INSUFFICIENT FUNDS");
    }

    public void DeactivateVoucherTopNotification(TicketInfo ticket)
    {
        // Clears every alert, not only a voucher one.
        alerts.Clear();
        notification.text = "";
    }

    /// <summary>
    /// Alerts last until the next play.
    /// </summary>
    public void OnNextPlay()
    {
        alerts.Clear();
        notification.text = "";
    }

    private void ShowAlert(string alert)
    {
        // Repeats are kept: the same generic tilt reported twice shows as two lines.
        alerts.Add(alert);
        notification.text = string.Join("\n", alerts);
        // Shown as an overlay so the alerts appear above whatever screen is current.
        ActivateOverlay();
    }
}
