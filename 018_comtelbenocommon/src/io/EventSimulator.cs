/*
 * Turns simulator messages into system events. initialize fills any missing port-state arrays with
 * zeros, sized from the configured port counts, then registers under "events" and sends the input
 * and output counts. onReceiveCommand maps battery_status, temperature, reset, powerfail and
 * secure_storage_corrupted to IOEvent dispatches and ignores any other first word. Both methods
 * are virtual and deviceName is protected, so a subclass can change the device name or extend the
 * handling.
 */
using com.telbeno.common.model;
using com.telbeno.common.hal;
using System;
using com.telbeno.common.events;

namespace com.telbeno.common.io
{
    public class EventSimulator : IEvent, HALInterface
    {
        protected string deviceName = "events";
        private IOEventManager eventManager;
        public Type configClass
        {
            get
            {
                return typeof(EventConfig);
            }
        }

        public class EventConfig
        {
            public int inputDigitalPorts;
            public int outputDigitalPorts;
            public int intrusion;
            public byte[] inputPortStates;
            public byte[] outputPortStates;
        }

        private EventConfig config;

        public virtual void initialize(IOEventManager eventManager, object config)
        {

            this.eventManager = eventManager;
            this.config = (EventConfig)config;

            // An array already present in the config is kept, even if its length differs from the
            // port count.
            if (this.config.inputPortStates == null)
            {
                this.config.inputPortStates = new byte[this.config.inputDigitalPorts];
            }
            if (this.config.outputPortStates == null)
            {
                this.config.outputPortStates = new byte[this.config.outputDigitalPorts];
            }

            HardwareSimulatorBridge.instance.connect(deviceName, onReceiveCommand);

            // setup_inputs carries only the two counts; the port-state arrays are not sent.
            HardwareSimulatorBridge.instance.sendCommand(deviceName, "setup_inputs", this.config.inputDigitalPorts.ToString(), this.config.outputDigitalPorts.ToString());
        }

        protected virtual void onReceiveCommand(string[] command)
        {
            // These are separate ifs, but the command words differ, so at most one branch runs per
            // message.
            if (command[0] == "battery_status")
            {
                BatteryStatusChangeEvent data = new BatteryStatusChangeEvent();
                // The message is expected as "battery_status|n|flag". Non-numeric n throws
                // FormatException. Convert.ToBoolean accepts "true" or "false" in any case,
                // mapping them to CORRECT or LOW, and throws on other text.
                data.batteryNumber = Convert.ToInt32(command[1]);
                data.status = Convert.ToBoolean(command[2]) ? BatteryStatus.CORRECT : BatteryStatus.LOW ;
                eventManager.dispatch(new IOEvent(IOEventType.BATTERY_STATUS_CHANGED, data));
            }

            if (command[0] == "temperature")
            {
                eventManager.dispatch(new IOEvent(IOEventType.TEMPERATURE_WARNING, null));
            }
            
            if (command[0] == "reset")
            {
                // A reset is reported as two HARDWARE_RESET events in order, power-down first and
                // then power-up. Each event is stamped with its own DateTime.Now.
                HardwareEvent data = new HardwareEvent(HardwareEvent.HardwareEventType.RESET_POWERDOWN, DateTime.Now);
                eventManager.dispatch(new IOEvent(IOEventType.HARDWARE_RESET, data));
                data = new HardwareEvent(HardwareEvent.HardwareEventType.RESET_POWERUP, DateTime.Now);
                eventManager.dispatch(new IOEvent(IOEventType.HARDWARE_RESET, data));
            }

            if(command[0] == "powerfail")
            {
                eventManager.dispatch(new IOEvent(IOEventType.POWERFAIL_DETECTED, null));
            }

            if (command[0] == "secure_storage_corrupted")
            {
                eventManager.dispatch(new IOEvent(IOEventType.SECURE_STORAGE_CORRUPTED, "<simulated event>"));
            }


        }

        public void reset()
        {

        }

        public void dispose()
        {
            HardwareSimulatorBridge.instance.close(deviceName);
        }
    }
}
