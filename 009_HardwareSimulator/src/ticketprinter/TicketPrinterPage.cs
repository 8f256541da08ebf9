/*
 * User control with a status label, a list of prints and seven printer-state radio buttons in one
 * group box, so checking one clears the others; NORMAL starts checked. Its own handlers do
 * nothing.
 */
using System;
using System.Windows.Forms;

namespace HardwareSimulator.ticketprinter
{
    public partial class TicketPrinterPage : UserControl
    {
        public TicketPrinterPage()
        {
            InitializeComponent();
        }

        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void radioButton3_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void radioButton2_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void printsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void rbErrorPrint_CheckedChanged(object sender, EventArgs e)
        {
        }
    }
}
