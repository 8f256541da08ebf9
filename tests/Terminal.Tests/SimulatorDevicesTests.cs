/*
 * Drives one note through the hardware simulator's window and the terminal's bill-acceptor class.
 * The simulator form runs on its own UI thread and the acceptor is enabled. The test then clicks a
 * button on the simulator's bill page and polls the event manager for an escrow event, accepts
 * escrow and polls for a stacked event, expecting 500 in each. Wait does the polling with a
 * ten-second limit, and All walks the control tree to find the page.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using com.telbeno.common.io;
using HardwareSimulator;
using Xunit;

namespace Terminal.Tests
{
    /// <summary>
    /// The terminal's bridge and bill-acceptor class against the hardware simulator's own window.
    /// </summary>
    [Collection("Simulator ports")]
    public class SimulatorDevicesTests
    {
        [Fact]
        public void ANoteInsertedOnTheSimulatorIsEscrowedThenStackedThroughTheBridge()
        {
            MainTabController form = TestRun.OpenSimulator(out Thread ui);

            IOEventManager events = new IOEventManager();
            List<IOEvent> received = new List<IOEvent>();
            // The waits below call ProcessEvents on every poll before looking at this list.
            events.registerCallback(received.Add);
            BillAcceptorSimulator bill = new BillAcceptorSimulator();
            try
            {
                bill.initialize(events, null);
                bill.enable(true);
                Wait(() => bill.isEnabled);
                BillAcceptorPage page = null;
                // The form's controls belong to its UI thread, so both the lookup and the click go
                // through Invoke.
                form.Invoke((Action)(() => page = All(form).OfType<BillAcceptorPage>().First()));
                form.Invoke((Action)(() => page.button3.PerformClick()));
                Wait(() => { events.ProcessEvents(); return received.Any(e => e.EventType == IOEventType.BILL_ESCROW_EVENT); });
                Assert.Equal(500, received.First(e => e.EventType == IOEventType.BILL_ESCROW_EVENT).Data);

                bill.acceptEscrow();
                Wait(() => { events.ProcessEvents(); return received.Any(e => e.EventType == IOEventType.BILL_STACKED_EVENT); });
                Assert.Equal(500, received.First(e => e.EventType == IOEventType.BILL_STACKED_EVENT).Data);
            }
            finally
            {
                bill.dispose();
                // Closing the window ends the simulator's UI thread, and Join gives it up to ten
                // seconds.
                form.Invoke((Action)(() => form.Close()));
                ui.Join(10000);
            }
        }

        static void Wait(Func<bool> done)
        {
            Stopwatch waited = Stopwatch.StartNew();
            while (!done())
            {
                // This fails the test instead of hanging, after polling every 10 ms for up to ten
                // seconds.
                Assert.True(waited.Elapsed < TimeSpan.FromSeconds(10), "timed out");
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Walks depth-first, listing each child before its own descendants, and leaves out the
        /// parent itself.
        /// </summary>
        static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }
}
