/*
 * Connects the lights tab to the host. initialize builds a white panel around a LightPage, and
 * toggling its autorefresh box sends light_refresh_enabled or light_refresh_disabled. Incoming
 * light_data is parsed into MainTabController.lights and redrawn only while that box is checked.
 * play_one_shot is answered with play_background_loop_callback carrying the same name.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace HardwareSimulator.lights
{
    public  class LightDevice : DeviceHandler
    {
        /// <summary>
        /// OnReceivedCommand and OnChecked read inner.autorefresh, so initialize must run before
        /// either.
        /// </summary>
        public LightPage inner;
        public override Panel initialize()
        {
            index = 5;
            Panel panel = new Panel();
            panel.Text = "Lights";
            panel.BackColor = Color.White;

            inner = new LightPage();
            inner.autorefresh.CheckedChanged += OnChecked;
            panel.Controls.Add(inner);
            panel.Height = inner.Height;
            panel.Width = inner.Width;
            return panel;
        }

        void OnChecked( Object sender, EventArgs e) {

            sendCommand(new String[] { inner.autorefresh.Checked ? "light_refresh_enabled" : "light_refresh_disabled" });

        }

        /// <summary>
        /// Applies gamma 1/2.2 to a 0 to 255 value, truncates and caps at 255: 64 gives about 136,
        /// and 255 gives 255.
        /// </summary>
        int lineartogamma(int value)
        {
            return Math.Min(255, (int)(255 * Math.Pow(value / 255.0f, 1 / 2.2f)));
        }

        public override void OnReceivedCommand(string[] commands)
        {
            switch (commands[0])
            {
                case "light_enabled":
                    break;
                case "light_data":
                    // While refresh is off, light data is dropped without storing or redrawing.
                    if (inner.autorefresh.Checked)
                    {
                        // Each argument is one light of comma-separated integers written into row
                        // lightIndex - 1: light_data 255,0,0 0,128,0 fills rows 0 and 1.
                        // Convert.ToInt32 throws on non-numeric parts.
                        for (int lightIndex = 1; lightIndex < commands.Length; lightIndex++)
                        {
                            String light = commands[lightIndex];
                            String[] colors = light.Split(',');
                            for (int colorIndex = 0; colorIndex < colors.Length; colorIndex++)
                            {
                                MainTabController.lights[lightIndex - 1][colorIndex] = Convert.ToInt32(colors[colorIndex]);
                            }
                        }
                        // Repaints once, after all lights are stored.
                        MainTabController.staticlights.Refresh();
                    }
                    break;    
                case "play_one_shot":
                    // The host runs the one-shot's completion when its name comes back.
                    sendCommand("play_background_loop_callback", commands[1]);
                    break;
                default:
                    break;
            }
        }
        public override void dispose()
        {
        }
    }
}
