/*
 * User control holding only the autorefresh checkbox, whose state LightDevice reads to gate
 * light_data and reports as refresh on or off.
 */
using System;
using System.Windows.Forms;

namespace HardwareSimulator.lights
{
    public partial class LightPage : UserControl
    {
        public LightPage()
        {
            InitializeComponent();
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void gbButtonLights_Enter(object sender, EventArgs e)
        {
        }
    }
}
