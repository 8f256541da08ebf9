using System.Windows.Forms;

namespace HardwareSimulator
{
    public partial class BillAcceptorPage : UserControl
    {
        /// <summary>
        /// Starts in NORMAL mode. BillAcceptorDevice subscribes its handlers after this, so the
        /// initial selection sends nothing.
        /// </summary>
        public BillAcceptorPage()
        {
            InitializeComponent();
            errorMode.SelectedIndex = 0;
        }

        public void enableInsertVoucherButton(bool value)
        {
            insertButton.Enabled = value;
        }
    }
}
