using System.Collections.Generic;
using com.telbeno.common.battery;
using com.telbeno.common.billacceptor;
using com.telbeno.common.button;
using com.telbeno.common.clock;
using com.telbeno.common.door;
using com.telbeno.common.events;
using com.telbeno.common.hal;
using com.telbeno.common.io;
using com.telbeno.common.light;
using com.telbeno.common.storage;
using com.telbeno.common.ticketprinter;
using com.telbeno.common.touchbar;
using com.telbeno.hardware;

namespace com.telbeno.cabinet
{
    /// <summary>
    /// The cabinet's device slots. HAL fills each property whose name a profile entry gives.
    /// </summary>
    public abstract class CabinetHAL : HAL
    {
        public IBillAcceptor billacceptor { get; set; }
        public ITicketPrinter ticketprinter { get; set; }
        public IDoorsInput doors { get; set; }
        public IButtonInput buttons { get; set; }
        public IClock clock { get; set; }
        public IBattery battery { get; set; }
        public IEvent events { get; set; }
        public IStorage storage { get; set; }
        public ILight lights { get; set; }
        public IPatternLight patternlights { get; set; }
        public ITouchBar touchbar { get; set; }

        /// <summary>
        /// Set once start-up has brought every device, the storage and the services up.
        /// </summary>
        public bool isHardwareInitialized;

        /// <summary>
        /// Builds the devices the profile names, with the override's entries in place of the
        /// profile's, and returns the names of the slots that could not be started.
        /// </summary>
        public abstract List<string> initialize(IOEventManager eventManager, string profile, SimpleCabinetHAL.HALOverride halOverride);
    }
}
