using System;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace HardwareSimulator.buttons
{
    /// <summary>
    /// The cabinet's buttons and keys. The host names them in enabled_buttons; each is a toggle
    /// that reports every change, pressed while checked.
    /// </summary>
    class ButtonDevice : DeviceHandler
    {
        private ButtonPage page = new ButtonPage();

        public override Panel initialize()
        {
            index = 4;
            Panel panel = new Panel();
            panel.Text = "Buttons";
            panel.Controls.Add(page);
            panel.Width = page.Width;
            panel.Height = page.Height;
            return panel;
        }

        public override void OnReceivedCommand(string[] commands)
        {
            Log.info("Buttons received command " + commands[0]);
            switch (commands[0])
            {
                case "enabled_buttons":
                    // commands[1] is the host's ButtonConfig as JSON: {"buttons":[{"name":"BUTTON1",...}]}.
                    // A new list replaces the buttons shown.
                    page.buttonsPanel.Controls.Clear();
                    foreach (JToken button in JObject.Parse(commands[1])["buttons"])
                    {
                        addButton((string)button["name"]);
                    }
                    break;
            }
        }

        private void addButton(string name)
        {
            CheckBox button = new CheckBox();
            button.Appearance = Appearance.Button;
            button.AutoSize = true;
            button.Text = name;
            // The host flips its state on every change message: keys (key1, key2) report
            // keyChanged, the others btnChanged.
            button.CheckedChanged += (object sender, EventArgs e) => sendCommand(name.StartsWith("key") ? "keyChanged" : "btnChanged", name);
            page.buttonsPanel.Controls.Add(button);
        }

        public override void dispose()
        {
        }
    }
}
