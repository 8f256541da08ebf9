using System.Windows.Forms;

namespace HardwareSimulator.buttons
{
    public partial class ButtonPage : UserControl
    {
        /// <summary>
        /// ButtonDevice fills buttonsPanel with one toggle per button the host enables.
        /// </summary>
        public ButtonPage()
        {
            InitializeComponent();
        }
    }
}
