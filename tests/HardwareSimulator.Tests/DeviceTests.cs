/*
 * Drives the simulator window as the bridge would: commands go out over UDP, controls are set on
 * the window's own thread, and replies are checked in arrival order. All tests share one window
 * and socket and run one at a time, so fault modes and printer status carry over between tests.
 * Expect returns every message read up to the first with the given start, so an exact list also
 * proves that nothing else came in between.
 */
using System.Windows.Forms;
using HardwareSimulator;
using HardwareSimulator.Door;
using HardwareSimulator.buttons;
using HardwareSimulator.inputevent;
using HardwareSimulator.lights;
using HardwareSimulator.ticketprinter;
using Xunit;

[Collection("simulator")]
public class DeviceTests
{
    readonly Simulator sim;
    public DeviceTests(Simulator sim) { this.sim = sim; }

    /// <summary>
    /// Enables the bill acceptor in NORMAL mode, then picks the mode under test.
    /// </summary>
    BillAcceptorPage Bill(string mode)
    {
        BillAcceptorPage page = sim.Find<BillAcceptorPage>();
        // NORMAL comes before the enable, since a mode left by an earlier test, such as STACKER
        // OPEN, makes the acceptor ignore enable.
        sim.Ui(() => page.errorMode.SelectedItem = "NORMAL");
        sim.Send("billacceptor|disable");
        sim.Send("billacceptor|enable");
        // Sync waits for the disable and enable to be handled and drops their replies, so the
        // test's first Expect starts clean.
        sim.Sync();
        sim.Ui(() => page.errorMode.SelectedItem = mode);
        return page;
    }

    [Fact]
    public void InsertedBillGoesToEscrowAndIsStackedOnAccept()
    {
        BillAcceptorPage page = Bill("NORMAL");
        sim.Ui(() => page.button3.PerformClick());
        // Button3 feeds a 500 bill: it passes ACCEPTING, then ESCROW, and the escrow message
        // carries the amount.
        Assert.Equal(new[] { "billacceptor|accepting", "billacceptor|status|ACCEPTING", "billacceptor|status|ESCROW", "billacceptor|escrow|500" },
            sim.Expect("billacceptor|escrow|"));
        sim.Send("billacceptor|accept_escrow");
        // Accepting the escrow returns the acceptor to ENABLED before it reports the stacked 500.
        Assert.Equal(new[] { "billacceptor|status|ENABLED", "billacceptor|stacked|500" }, sim.Expect("billacceptor|stacked|"));
    }

    [Fact]
    public void RejectingModeRejectsInsteadOfEscrow()
    {
        BillAcceptorPage page = Bill("REJECTING");
        sim.Ui(() => page.button1.PerformClick());
        var seen = sim.Expect("billacceptor|rejected");
        Assert.Contains("billacceptor|rejecting", seen);
        // Under REJECTING the bill is turned away before any escrow message.
        Assert.DoesNotContain(seen, m => m.StartsWith("billacceptor|escrow"));
    }

    [Fact]
    public void JammedModeFailsTheAccept()
    {
        BillAcceptorPage page = Bill("JAMMED");
        sim.Ui(() => page.button4.PerformClick());
        sim.Expect("billacceptor|escrow|1000");
        sim.Send("billacceptor|accept_escrow");
        // The jam shows only on accept: the 1000 bill reaches escrow, then accept sets ERROR_JAM,
        // and the error names both amount and status.
        Assert.Equal(new[] { "billacceptor|status|ERROR_JAM", "billacceptor|accept_escrow_error|1000|ERROR_JAM" },
            sim.Expect("billacceptor|accept_escrow_error"));
    }

    [Fact]
    public void StackerFullStacksOneMoreThenReportsFull()
    {
        BillAcceptorPage page = Bill("STACKER FULL");
        sim.Ui(() => page.button2.PerformClick());
        sim.Expect("billacceptor|escrow|200");
        sim.Send("billacceptor|accept_escrow");
        sim.Expect("billacceptor|stacked|200");
        // The 200 bill is still stacked; only afterwards does the status turn to full.
        Assert.Equal(new[] { "billacceptor|status|ERROR_STACKER_FULL" }, sim.Expect("billacceptor|status|"));
    }

    [Fact]
    public void StackerOpenIsReportedAndEnableIgnored()
    {
        Bill("STACKER OPEN");
        // Picking the mode is enough to send this status.
        Assert.Equal(new[] { "billacceptor|status|ERROR_STACKER_OPEN" }, sim.Expect("billacceptor|status|"));
        sim.Send("billacceptor|disable");
        sim.Send("billacceptor|enable");
        sim.Send("ticketprinter|reset");
        // The printer reset marks the end: had disable or enable answered, their messages would
        // come before its status, so the one-item list shows they were silent.
        Assert.Equal(new[] { "ticketprinter|status|READY" }, sim.Expect("ticketprinter|status|"));
    }

    [Fact]
    public void ToggledDoorSendsOpenAndClosed()
    {
        sim.Send("door|set_config|MAIN|BELLY");
        // Sync first, so the door pages exist before Find looks for them.
        sim.Sync();
        DoorPage main = sim.Find<DoorPage>(p => p.gbDoor.Text == "MAIN door");
        sim.Ui(() => main.doorOpenCheckbox.Checked = true);
        Assert.Equal(new[] { "door|door_open|MAIN" }, sim.Expect("door|"));
        // A door configured again restarts closed.
        sim.Send("door|set_config|MAIN");
        Assert.Equal(new[] { "door|door_closed|MAIN" }, sim.Expect("door|"));
    }

    [Fact]
    public void PrintTicketIsAnsweredAndListed()
    {
        sim.Send("ticketprinter|print_ticket|BARCODE:42,AMOUNT:500,TIMESTAMP:1,Duplicate:False");
        Assert.Equal(new[] { "ticketprinter|ticket_printed" }, sim.Expect("ticketprinter|"));
        TicketPrinterPage page = sim.Find<TicketPrinterPage>();
        // The list box is read on the UI thread; its last item is this ticket.
        sim.Ui(() => Assert.Contains("BARCODE:42", (string)page.printsListBox.Items[page.printsListBox.Items.Count - 1]));
    }

    [Fact]
    public void PrinterStatusDecidesWhetherPrintsFail()
    {
        TicketPrinterPage page = sim.Find<TicketPrinterPage>();
        // The printer status outlives this test, so finally puts READY back and Sync drops the
        // reply.
        try
        {
            sim.Ui(() => page.rbPaperJam.Checked = true);
            // Choosing a status sends it at once, before any print.
            Assert.Equal(new[] { "ticketprinter|status|ERROR_PAPER_JAM" }, sim.Expect("ticketprinter|"));
            sim.Send("ticketprinter|print_ticket|BARCODE:1");
            Assert.Equal(new[] { "ticketprinter|ticket_failed" }, sim.Expect("ticketprinter|"));

            sim.Ui(() => page.rbErrorPrint.Checked = true);
            // This choice reports READY, yet the receipt still fails.
            Assert.Equal(new[] { "ticketprinter|status|READY" }, sim.Expect("ticketprinter|"));
            sim.Send("ticketprinter|print_receipt|line 1|line 2");
            Assert.Equal(new[] { "ticketprinter|receipt_failed" }, sim.Expect("ticketprinter|"));

            sim.Ui(() => page.rbPaperLow.Checked = true);
            sim.Send("ticketprinter|print_ticket|BARCODE:2");
            // Paper low does not stop a print; Expect up to the ticket reply also collects the
            // status sent when the button was picked.
            Assert.Equal(new[] { "ticketprinter|status|ERROR_PAPER_LOW", "ticketprinter|ticket_printed" }, sim.Expect("ticketprinter|ticket"));
        }
        finally
        {
            sim.Ui(() => page.rbReady.Checked = true);
            sim.Sync();
        }
    }

    [Fact]
    public void InputEventsReachTheHostWithBatteryOkAsTrue()
    {
        InputEventPage page = sim.Find<InputEventPage>();
        sim.Ui(() => page.battery1ok.Checked = true);
        // The checkbox sends the battery index, 1, and its state as True or False.
        Assert.Equal(new[] { "events|battery_status|1|True" }, sim.Expect("events|"));
        sim.Ui(() => page.battery1ok.Checked = false);
        Assert.Equal(new[] { "events|battery_status|1|False" }, sim.Expect("events|"));
        sim.Ui(() => page.btnPowerfail.PerformClick());
        Assert.Equal(new[] { "events|powerfail" }, sim.Expect("events|"));
    }

    [Fact]
    public void EnabledButtonsAreShownAndReportChanges()
    {
        // The second button has only a name; both still get a checkbox, and below the one with
        // port and bit reports btnChanged while the name-only one reports keyChanged.
        sim.Send("buttons|enabled_buttons|{\"buttons\":[{\"port\":0,\"bit\":1,\"name\":\"BUTTON1\",\"action\":1,\"enabled\":false},{\"name\":\"key1\"}]}");
        sim.Sync();
        ButtonPage page = sim.Find<ButtonPage>();
        sim.Ui(() => Assert.Equal(2, page.buttonsPanel.Controls.Count));
        sim.Ui(() => ((CheckBox)page.buttonsPanel.Controls[0]).Checked = true);
        Assert.Equal(new[] { "buttons|btnChanged|BUTTON1" }, sim.Expect("buttons|"));
        sim.Ui(() => ((CheckBox)page.buttonsPanel.Controls[1]).Checked = true);
        Assert.Equal(new[] { "buttons|keyChanged|key1" }, sim.Expect("buttons|"));
    }

    [Fact]
    public void OneShotLightIsCalledBack()
    {
        sim.Send("lights|play_one_shot|win");
        // A one-shot named win is answered with the background-loop callback under the same name.
        Assert.Equal(new[] { "lights|play_background_loop_callback|win" }, sim.Expect("lights|"));
        LightPage page = sim.Find<LightPage>();
        sim.Ui(() => page.autorefresh.Checked = true);
        Assert.Equal(new[] { "lights|light_refresh_enabled" }, sim.Expect("lights|"));
    }
}
