using System.Windows.Forms;

namespace HardwareSimulator.Door
{
    public partial class DoorPage : UserControl
    {
        /// <summary>
        /// One door: DoorDevice captions gbDoor with the door type and sends its state when
        /// doorOpenCheckbox changes.
        /// </summary>
        public DoorPage()
        {
            InitializeComponent();
        }
    }
}
