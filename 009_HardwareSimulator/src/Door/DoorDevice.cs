/*
 * Simulates doors for the host. initialize builds a panel around a DoorBackgroundPanel holding a
 * flow layout, and set_config adds one DoorPage per new door name into that layout. Each door's
 * checkbox reports door_open or door_closed with the door name through sendCommand. doormap keys
 * pages by name, so repeated configs reuse the existing pages.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace HardwareSimulator.Door
{
    class DoorDevice : DeviceHandler
    {
        private DoorBackgroundPanel page = new DoorBackgroundPanel();
        private FlowLayoutPanel doorpanel;

        /// <summary>
        /// Maps each door name from set_config to its page, so a repeated name reuses that page
        /// instead of adding a second one.
        /// </summary>
        private Dictionary<string, HardwareSimulator.Door.DoorPage> doormap = new Dictionary<string, HardwareSimulator.Door.DoorPage>();

        public override Panel initialize()
        {
            index = 2;
            Panel panel = new Panel();
            panel.Controls.Add(page);
            panel.Width = page.Width;
            panel.Height = page.Height;


            // The flow panel fills the background page and lays door pages out in turn; set_config
            // adds to it, so initialize must run first.
            doorpanel = new FlowLayoutPanel();
            doorpanel.Height = panel.Height;
            doorpanel.Width = panel.Width;
            page.Controls.Add(doorpanel);

            return panel;
        }
        private DoorPage addDoorGUI(string type)
        {
            DoorPage inner = new DoorPage();
            // A checked box means open, so checking it sends door_open with this door's name.
            inner.doorOpenCheckbox.CheckedChanged += (object sender, EventArgs e) => changeButtonStatus(!inner.doorOpenCheckbox.Checked, type);
            inner.gbDoor.Text = type+ " door";
            doorpanel.Controls.Add(inner);
            return inner;
        }

        public override void OnReceivedCommand(string[] commands)
        {
            Log.info("Door received command " + commands[0]);
            switch (commands[0])
            {
                case "set_config":
                    {
                        String[] values = commands;

                        // Arguments after the command are door names: set_config front back yields
                        // pages titled "front door" and "back door".
                        for (int i = 1; i < commands.Length; i++)
                        {
                            String arg = values[i];
                            if (!doormap.ContainsKey(arg))
                            {
                                doormap.Add(arg, addDoorGUI(arg));
                            }
                            // Resetting to unchecked fires CheckedChanged only when the box was
                            // checked, which then sends door_closed; doors not listed keep their
                            // pages and state.
                            doormap[arg].doorOpenCheckbox.Checked = false;
                        }
                        break;
                    }
            }
        }
        public override void dispose()
        {
           
        }

        /// <summary>
        /// closed true sends door_closed and false sends door_open, each followed by the door name.
        /// </summary>
        public void changeButtonStatus(bool closed, String type)
        {
            sendCommand(new String[] { closed ? "door_closed" : "door_open", type});
        }
    }
}
