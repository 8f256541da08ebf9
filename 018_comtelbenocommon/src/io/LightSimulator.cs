/*
 * Light output forwarded to the external simulator under the "lights" device. initialize registers
 * with the bridge and turns the lights on. While lightEnabled is false, button lights, background
 * loops, one-shots and frames are dropped, but stopBackgroundLoop is sent in every case.
 * playOneShot stores its completion callback under the animation name, and a
 * play_background_loop_callback message with that name invokes it. setEnabled acts only when the
 * value changes, and switching off stops the loop and turns off the first three button lights.
 */
using com.telbeno.common.hal;
using com.telbeno.common.light;
using System;
using System.Collections.Generic;

namespace com.telbeno.common.io
{
    public class LightSimulator : ILight, HALInterface
    {
        string deviceName = "lights";
        /// <summary>
        /// Button light commands also go to the buttons device, just as ButtonSimulator.buttonLight
        /// copies its own commands to this device.
        /// </summary>
        static string buttonDeviceName = ButtonSimulator.deviceName;
        bool lightEnabled;
        private IOEventManager _eventManager;
        /// <summary>
        /// Keyed by animation name, so a later playOneShot with the same name replaces the earlier
        /// callback.
        /// </summary>
        Dictionary<string, Action> callbackMap = new Dictionary<string, Action>();

        public Type configClass
        {
            get
            {
                return typeof(DummyConfig);
            }
        }

        public void initialize(IOEventManager eventManager, object config)
        {
            this._eventManager = eventManager;
            HardwareSimulatorBridge.instance.connect(deviceName, onReceiveCommand);

            lightEnabled = true;
            HardwareSimulatorBridge.instance.sendCommand(deviceName, "light_enabled", "true");

        }

        private void onReceiveCommand(string[] command)
        {
            switch(command[0])
            {
                case "play_background_loop_callback":
                    string name = command[1];
                    // The indexer throws KeyNotFoundException for a name never played as a
                    // one-shot, and the bridge loop logs it. A null callback that was stored is
                    // skipped by the ?. operator.
                    var callback = callbackMap[name];
                    callback?.Invoke();
                    break;
                    
            }
        }

        public void buttonLight(int number, bool value)
        {
            if (!lightEnabled)
            {
                return;
            }
        
            internalButtonLight(number, value);
        }

        private void internalButtonLight(int number, bool value)
        {
            if (!lightEnabled)
            {
                return;
            }
            // number is zero-based: number 0 sends "button1_light", so the simulator receives
            // one-based names.
            HardwareSimulatorBridge.instance.sendCommand(deviceName, String.Format("button{0}_light", (number + 1)), value.ToString());
            HardwareSimulatorBridge.instance.sendCommand(buttonDeviceName, String.Format("button{0}_light", (number + 1)), value.ToString());
        }

        public void reset()
        {
            
        }

        public void dispose()
        {
            HardwareSimulatorBridge.instance.close(deviceName);
        }

        public void playBackgroundLoop(string name)
        {
            if(!lightEnabled)
            {
                return;
            }
            HardwareSimulatorBridge.instance.sendCommand(deviceName, "play_background_loop", name);
        }

        public void playOneShot(string name, Action onPlayCompleted)
        {

            if (!lightEnabled)
            {
                return;
            }
            
            callbackMap[name] = onPlayCompleted;

            HardwareSimulatorBridge.instance.sendCommand(deviceName, "play_one_shot", name);
        }

        /// <summary>
        /// rgbvalues holds three bytes (red, green, blue) per light; the simulator gets them as
        /// "light_data|r,g,b|r,g,b...", light 1 first.
        /// </summary>
        public void writeFrame(ref byte[] rgbvalues)
        {
            if (!lightEnabled)
            {
                return;
            }
            // The light count uses integer division, so with seven bytes two lights are sent and
            // the seventh byte is ignored. An empty array sends "light_data" alone.
            string[] command = new string[1 + rgbvalues.Length / 3];
            command[0] = "light_data";
            for (int light = 0; light < rgbvalues.Length / 3; light++)
            {
                command[light + 1] = String.Format("{0},{1},{2}", rgbvalues[light * 3], rgbvalues[light * 3 + 1], rgbvalues[light * 3 + 2]);
            }
            HardwareSimulatorBridge.instance.sendCommand(deviceName, command);
        }

        public void stopBackgroundLoop()
        {
            HardwareSimulatorBridge.instance.sendCommand(deviceName, "stop_background_loop");
        }

        public int getSchema()
        {
            return 0;
        }

        public void setEnabled(bool enabled)
        {
            if (lightEnabled != enabled)
            {
                HardwareSimulatorBridge.instance.sendCommand(deviceName, "light_enabled", enabled.ToString());

                // These off commands run while lightEnabled is still true. internalButtonLight
                // checks that flag, so the commands would be dropped if the flag were cleared
                // first.
                if (!enabled)
                {
                    stopBackgroundLoop();
                    internalButtonLight(0, false);
                    internalButtonLight(1, false);
                    internalButtonLight(2, false);
                }
                lightEnabled = enabled;
            }
        }

        public class DummyConfig
        {

        }
    }
}
