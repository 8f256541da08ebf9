using com.telbeno.common.io;

namespace com.telbeno.cabinet
{
    /// <summary>
    /// Drives the touch bar below the screen, when the HAL has one that is enabled, from the
    /// cabinet's IO events.
    /// </summary>
    public class CabinetTouchBarController
    {
        private static CabinetTouchBarController instance;

        public static CabinetTouchBarController Instance => instance ?? (instance = new CabinetTouchBarController());

        private IOEventManager ioEvents;

        public void configure(IOEventManager ioEvents)
        {
            this.ioEvents = ioEvents;
        }
    }
}
