/*
 * Door input driven by the external simulator. initialize keeps the DoorConfig, registers under
 * "door" and sends the configured door types in a set_config command. door_open and door_closed
 * messages update the matching door's open flag, set the changed flag and dispatch DOOR_OPENED or
 * DOOR_CLOSED. isOpen reads the open flags, and changedSinceLastCall reports the changed flag and
 * then clears it.
 */
using com.telbeno.common.door;
using com.telbeno.common.hal;
using com.telbeno.common.model;
using System;
using System.Linq;

namespace com.telbeno.common.io
{
    public class DoorSimulator : IDoorsInput, HALInterface
    {
        private string deviceName = "door";
        private IOEventManager _eventManager;

        public Type configClass
        {
            get
            {
                return typeof(DoorConfig);
            }
        }

        private DoorConfig config;
        private bool _changed;

        public class DoorConfig
        {
            public DoorInfo[] doors;

            public class DoorInfo
            {
                public DoorType type { get; set; }
                public bool lastState = false;
                public bool open = false;
            }
        }

        public void initialize(IOEventManager eventManager, object cfg)
        {
            this._eventManager = eventManager;
            this.config = (DoorConfig)cfg;


            // With two doors, the loop below builds "X|Y" from their type names, with a bar only
            // between entries. An empty doors array sends an empty string.
            string commandString = "";

            HardwareSimulatorBridge.instance.connect(deviceName, onReceiveCommand);

            for (int i = 0; i < config.doors.Length; i++)
            {
                commandString += (i == 0 ? "" : "|") + config.doors[i].type.ToString();
            }

            HardwareSimulatorBridge.instance.sendCommand(deviceName, "set_config", commandString);
        }

        private void changeDoorStatus(DoorType type, bool open)
        {
            // First throws InvalidOperationException for a type that is not configured. The
            // dispatch after this call is then skipped, and the bridge loop logs the exception.
            var door = config.doors.First(d => d.type == type);
            door.open = open;
            // This is set on the bridge's receive thread and stays true until changedSinceLastCall
            // reads it, so several door changes collapse into one report.
            _changed = true;
        }

        public void onReceiveCommand(string[] command)
        {
            DoorType type;
            switch(command[0])
            {
                case "door_open":
                    type = HalUtils.toPortEnum(command[1]);
                    changeDoorStatus(type, true);
                    _eventManager.dispatch(IOEventType.DOOR_OPENED, type);
                    break;
                case "door_closed":
                    type = HalUtils.toPortEnum(command[1]);
                    changeDoorStatus(type, false);
                    _eventManager.dispatch(IOEventType.DOOR_CLOSED, type);
                    break;
            }
        }

        public bool isOpen(DoorType door)
        {
            // Throws InvalidOperationException for a door type that is not in the config.
            return config.doors.First((d) => d.type == door).open;
        }

        public void reset()
        {
            
        }

        public void dispose()
        {
            HardwareSimulatorBridge.instance.close(deviceName);
        }

        public bool changedSinceLastCall()
        {
            // Returns true once after any number of changes, then false until another door message
            // arrives.
            if (_changed)
            {
                _changed = false;
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
