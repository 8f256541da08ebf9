/*
 * Simulates input events for the host. initialize places an InputEventPage in a panel, wires its
 * four buttons to one-word commands and wires its two battery boxes to battery_status.
 * OnReceivedCommand sets the battery boxes from set_battery_status and records setup_inputs and
 * close in a flag. The page is created with the device, so its controls exist before initialize
 * subscribes to them.
 */
using System;
using System.Windows.Forms;

namespace HardwareSimulator.inputevent
{
    internal class InputEventDevice : DeviceHandler
    {
        private InputEventPage page = new InputEventPage();
        /// <summary>
        /// Set false by setup_inputs and true by close.
        /// </summary>
        bool closed = false;
        public override Panel initialize()
        {
            index = 3;
            Panel panel = new Panel();
            panel.Height = 204;
            panel.Controls.Add(page);
            panel.Width = page.Width;
            panel.Height = page.Height;
            panel.Text = "Events";
            // The box reads "OK", so low is the inverse of Checked. Unchecking Battery 1 OK sends
            // "battery_status", "1", "False".
            page.battery1ok.CheckedChanged += (object sender, EventArgs e) =>
            {
                CheckBox ch = (sender as CheckBox);
                sendBatteryStatusChangeCommand(1, !ch.Checked);
            };
            page.battery2ok.CheckedChanged += (object sender, EventArgs e) =>
            {
                CheckBox ch = (sender as CheckBox);
                sendBatteryStatusChangeCommand(2, !ch.Checked);
            };

            page.btnTemperature.Click += BtnTemperature_Click;
            // The page's own empty btnHWReset_Click also stays attached, so both handlers run on
            // each click.
            page.btnHWReset.Click += BtnHWReset_Click;
            page.btnPowerfail.Click += BtnPowerfail_Click;
            page.btnSecureStorageCorrupted.Click += SecureStorageCorrupted_Click;
            
            return panel;
        }

        /// <summary>
        /// Each button handler sends a single-element command with no arguments.
        /// </summary>
        private void SecureStorageCorrupted_Click(object sender, EventArgs e)
        {
            sendCommand(new string[] { "secure_storage_corrupted" });
        }

        private void BtnPowerfail_Click(object sender, EventArgs e)
        {
            sendCommand(new string[] { "powerfail" });
        }

        private void BtnHWReset_Click(object sender, EventArgs e)
        {
            sendCommand(new string[] { "reset" });
        }

        private void BtnTemperature_Click(object sender, EventArgs e)
        {
            sendCommand(new string[] { "temperature" });
        }

        public void sendBatteryStatusChangeCommand(int batteryNumber, bool low)
        {
            // Sends "True" while the battery is OK, as the host reads it.
            sendCommand(new string[] { "battery_status", $"{batteryNumber}", $"{!low}" });
        }

        public override void OnReceivedCommand(string[] commands)
        {
            // Unknown commands are ignored; an empty array throws at commands[0].
            switch (commands[0])
            {
                case "setup_inputs":
                    closed = false;
                    break;
                case "set_battery_status":
                    // int.Parse throws on a non-numeric value. Here 0 selects Battery 1 and 1
                    // selects Battery 2; other numbers change nothing, and any state except
                    // exactly "LOW" checks the box.
                    int batteryNumber = int.Parse(commands[1]);
                    // Setting Checked fires CheckedChanged when the value changes, so
                    // set_battery_status 0 LOW on a checked box unchecks it and sends
                    // battery_status 1 False.
                    if (batteryNumber == 0)
                        page.battery1ok.Checked = (commands[2] != "LOW");
                    else if (batteryNumber == 1)
                        page.battery2ok.Checked = (commands[2] != "LOW");                    
                    break;
                case "close":
                    closed = true;
                    break;

            }

        }
        public override void dispose()
        {

        }
    }
}
