/*
 * User control with the input-event buttons and two battery checkboxes; its own handlers do
 * nothing, and InputEventDevice attaches behavior through the public controls.
 */
using System;
using System.Windows.Forms;

namespace HardwareSimulator.inputevent
{
    public partial class InputEventPage : UserControl
    {
        public InputEventPage()
        {
            InitializeComponent();
        }

        private void InputEventPage_Load(object sender, EventArgs e)
        {
        }

        public void setupInputPorts(int numberPorts)
        {
        }

        public void setupOutputPorts(int numberPorts)
        {
        }

        private void groupBox1_Enter(object sender, EventArgs e)
        {
        }



        private void btnHWReset_Click(object sender, EventArgs e)
        {

        }

        private void portTableLayoutPanel_Paint(object sender, PaintEventArgs e)
        {

        }

        private void battery1ok_CheckedChanged(object sender, EventArgs e)
        {

        }
    }
}
