/*
 * Empty 510 by 60 user control that DoorDevice uses as the background of the door area.
 */
using System.Windows.Forms;

namespace HardwareSimulator.Door
{
    public partial class DoorBackgroundPanel : UserControl
    {
        public DoorBackgroundPanel()
        {
            InitializeComponent();
        }
    }
}
