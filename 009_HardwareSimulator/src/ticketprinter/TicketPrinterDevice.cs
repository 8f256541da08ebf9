using System;
using System.Drawing;
using System.Windows.Forms;

namespace HardwareSimulator.ticketprinter
{
    /// <summary>
    /// Simulates the ticket printer. The checked status button is reported to the host, and it
    /// decides whether a print succeeds; every print is listed.
    /// </summary>
    class TicketPrinterDevice : DeviceHandler
    {
        private TicketPrinterPage inner;

        public override Panel initialize()
        {
            index = 1;
            Panel panel = new Panel
            {
                BackColor = Color.White,
                Text = "Ticket Printer"
            };

            inner = new TicketPrinterPage();
            foreach (RadioButton rb in new[] { inner.rbReady, inner.rbNotReady, inner.rbPaperLow, inner.rbOutOfPaper, inner.rbPaperJam, inner.rbGenericError, inner.rbErrorPrint })
            {
                rb.CheckedChanged += OnStatusChange;
            }
            inner.statusLabel.Text = status;

            panel.Controls.Add(inner);
            panel.Height = inner.Height;
            panel.Width = inner.Width;
            return panel;
        }

        /// <summary>
        /// The status as the host's TicketPrinterStatus names it. PRINT ERROR looks READY and fails
        /// the prints.
        /// </summary>
        private string status
        {
            get
            {
                if (inner.rbNotReady.Checked) return "NOT_READY";
                if (inner.rbPaperLow.Checked) return "ERROR_PAPER_LOW";
                if (inner.rbOutOfPaper.Checked) return "ERROR_OUT_OF_PAPER";
                if (inner.rbPaperJam.Checked) return "ERROR_PAPER_JAM";
                if (inner.rbGenericError.Checked) return "ERROR_GENERIC";
                return "READY";
            }
        }

        /// <summary>
        /// Prints succeed in NORMAL and PAPER LOW only.
        /// </summary>
        private bool canPrint
        {
            get => inner.rbReady.Checked || inner.rbPaperLow.Checked;
        }

        private void OnStatusChange(object sender, EventArgs e)
        {
            // A change unchecks one button and checks another; only the checked one reports.
            if (!((RadioButton)sender).Checked) return;
            inner.statusLabel.Text = status;
            sendCommand("status", status);
        }

        public override void OnReceivedCommand(string[] commands)
        {
            Log.info("TicketPrinter received command " + commands[0]);
            switch (commands[0])
            {
                case "OK":
                case "reset":
                    sendCommand("status", status);
                    break;
                case "print_ticket":
                    print(commands, "ticket_printed", "ticket_failed");
                    break;
                case "print_receipt":
                    print(commands, "receipt_printed", "receipt_failed");
                    break;
            }
        }

        /// <summary>
        /// Lists the print with its fields (a receipt sends one field per line) and answers it.
        /// </summary>
        private void print(string[] commands, string printed, string failed)
        {
            bool success = canPrint;
            string text = string.Join(" / ", commands, 1, commands.Length - 1);
            inner.printsListBox.Items.Add((success ? "" : "FAILED ") + commands[0] + ": " + text);
            sendCommand(success ? printed : failed);
        }

        public override void dispose()
        {
        }
    }
}
