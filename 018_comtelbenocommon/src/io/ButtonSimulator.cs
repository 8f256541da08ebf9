/*
 * Button input backed by the external simulator through HardwareSimulatorBridge. initialize stores
 * the ButtonConfig, registers onReceiveCommand under the "buttons" device and sends the whole
 * config as JSON. Each btnChanged or keyChanged message flips the named button's enabled flag,
 * which also serves as its pressed state, and dispatches a press or release event. The queries
 * read those flags, and each light request is sent to both the buttons device and the lights
 * device.
 */
using com.telbeno.common.button;
using com.telbeno.common.events;
using com.telbeno.common.hal;
using com.telbeno.common.log;
using com.telbeno.common.model;
using com.telbeno.common.utils;
using System;
using System.Linq;

namespace com.telbeno.common.io
{
    public class ButtonSimulator : IButtonInput, HALInterface
    {
        private IOEventManager eventManager;
        public Type configClass
        {
            get
            {
                return typeof(ButtonConfig);
            }
        }

        /// <summary>
        /// LightSimulator also reads this name to send its button light commands to the same
        /// device.
        /// </summary>
        public static string deviceName = "buttons";
        private ButtonConfig config;

        public void initialize(IOEventManager eventManager, object config)
        {

            this.eventManager = eventManager;
            this.config = (ButtonConfig)config;
            // Registration comes before the config message, so replies for this device can already
            // be routed to onReceiveCommand.
            HardwareSimulatorBridge.instance.connect(deviceName, onReceiveCommand);

            HardwareSimulatorBridge.instance.sendCommand(deviceName, "enabled_buttons", Newtonsoft.Json.JsonConvert.SerializeObject(this.config));

        }

        void onReceiveCommand(string[] obj)
        {
            switch (obj[0])
            {
                case "btnChanged":
                case "keyChanged":
                    string buttonString = obj[1];
                    // First throws InvalidOperationException when no button has this name. The
                    // bridge's receive loop catches and logs that exception, and no event is
                    // dispatched.
                    ButtonInfo info = config.buttons.First(bt => bt.name == buttonString);
                    // Each message toggles the flag rather than setting it, so a press and a
                    // release arrive as two identical messages. The first sets enabled to true and
                    // dispatches BUTTON_PRESSED; the second sets it to false and dispatches
                    // BUTTON_RELEASED.
                    info.enabled = !info.enabled;
                    eventManager.dispatch(info.enabled ? IOEventType.BUTTON_PRESSED : IOEventType.BUTTON_RELEASED, info);
                    break;
            }
        }
        
        public bool isPressed(string name)
        {
            var button = config.buttons.FirstOrDefault(b => b.name == name);
            if (button == null)
            {
                return false;
            }
            return button.enabled;
        }

        public bool isPressed(ButtonEnum name)
        {
            return isPressed(name.ToString());
        }

        public bool isPressed(ButtonAction action)
        {
            // Only the first button with this action is checked; other buttons sharing the action
            // are not consulted.
            var button = config.buttons.FirstOrDefault(b=> b.action == action);
            if (button == null)
            {
                return false;
            }
            return button.enabled;


        }

        public void reset()
        {
            
        }

        public void dispose()
        {
            HardwareSimulatorBridge.instance.close(deviceName);
        }

        public int getButtonCount()
        {
            // Only entries whose name starts with "BUTTON" are counted, and a null name throws
            // here.
            return config.buttons.Where(x => x.name.StartsWith("BUTTON")).Count();
        }

        public ButtonInfo[] buttonList() => config.buttons;

        public void buttonLight(ButtonEnum buttonEnum, bool value)
        {
            HardwareSimulatorBridge.instance.sendCommand(deviceName, buttonEnum.ToString().ToLower() + "_light", value.ToString());
            // Sends a copy of the request to the lights simulator
            HardwareSimulatorBridge.instance.sendCommand("lights", buttonEnum.ToString().ToLower() + "_light", value.ToString());
        }
        /// <summary>
        /// Lights every button bound to the action, each through its parsed buttonEnum. A button
        /// name that is not a ButtonEnum member therefore throws.
        /// </summary>
        public void buttonLight(ButtonAction action, bool value)
        {
            foreach (ButtonInfo button in config.buttons)
            {
                if (button.action == action)
                {
                    buttonLight(button.buttonEnum, value);
                }
            }
        }


    }
}
