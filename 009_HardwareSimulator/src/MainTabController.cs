/*
 * Runs the simulator window and its UDP traffic. The constructor builds the devices, gives each
 * its name and the send delegate before initialize, then lays out their panels in index order with
 * the lights strip last. On load, a background thread blocks on the receive socket, splits each
 * datagram and queues the command to the UI thread, where OnCommand runs the handler and logs any
 * exception. Closing saves the window position, sets closing, closes both sockets to end the
 * blocked receive, then disposes each device.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using HardwareSimulator.Properties;

namespace HardwareSimulator
{
    /// <summary>
    /// The main window: one panel per device. Commands from the bridge ("session|device|cmd|args")
    /// arrive on port 6969 and go to the device of that name on the UI thread; devices send theirs to
    /// the bridge on 127.0.0.1:6970.
    /// </summary>
    public partial class MainTabController : Form
    {
        /// <summary>
        /// Channel values of each light, painted by staticlights.
        /// </summary>
        public static int[][] lights = Enumerable.Range(0, 20).Select(i => new int[3]).ToArray();
        /// <summary>
        /// Set to lightsPanel in the constructor, giving static access to the strip that paints
        /// lights.
        /// </summary>
        public static Control staticlights;

        /// <summary>
        /// Keyed by the device field of incoming messages; each key also becomes that device's
        /// name, the first field of what it sends.
        /// </summary>
        private Dictionary<string, DeviceHandler> devices = new Dictionary<string, DeviceHandler>();
        private UdpClient receiveClient;
        private UdpClient sendClient = new UdpClient();
        private IPEndPoint sendEP = new IPEndPoint(IPAddress.Loopback, 6970);
        private Thread receiver;
        /// <summary>
        /// Set only on closing; Receiver reads it to leave its loop and to keep the closed socket's
        /// exception out of the log.
        /// </summary>
        private bool closing = false;

        public MainTabController()
        {
            InitializeComponent();
            // Binding here means a port already in use throws from the constructor, before the
            // window shows.
            receiveClient = new UdpClient(6969);

            devices["billacceptor"] = new BillAcceptorDevice();
            devices["ticketprinter"] = new ticketprinter.TicketPrinterDevice();
            devices["door"] = new Door.DoorDevice();
            devices["events"] = new inputevent.InputEventDevice();
            devices["buttons"] = new buttons.ButtonDevice();
            devices["lights"] = new lights.LightDevice();

            var panels = new List<Tuple<int, Panel>>();
            foreach (var device in devices)
            {
                device.Value.name = device.Key;
                device.Value.sender = send;
                Panel panel = device.Value.initialize();
                // index is read only after initialize because devices set it there; ButtonDevice,
                // for example, sets 4.
                panels.Add(Tuple.Create(device.Value.index, panel));
            }
            // OrderBy is stable, so panels with equal index keep the order they were added in.
            foreach (var panel in panels.OrderBy(p => p.Item1))
            {
                devicesPanel.Controls.Add(panel.Item2);
            }
            staticlights = lightsPanel;
            // Added after the sorted panels, so the lights strip is always last.
            devicesPanel.Controls.Add(lightsPanel);
        }

        private void send(string message)
        {
            // Encoding.ASCII turns any non-ASCII character into '?'.
            byte[] data = Encoding.ASCII.GetBytes(message);
            sendClient.Send(data, data.Length, sendEP);
        }

        private void MainTabController_Load(object sender, EventArgs e)
        {
            // StartPosition is Manual, so the saved location is used as set.
            Location = Settings.Default.WindowLocation;
            receiver = new Thread(Receiver);
            // A background thread does not keep the process alive after the window closes.
            receiver.IsBackground = true;
            receiver.Start();
        }

        private void Receiver()
        {
            IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
            while (!closing)
            {
                try
                {
                    string message = Encoding.ASCII.GetString(receiveClient.Receive(ref from));
                    Log.info("received " + message);
                    // The session field is dropped; the device field picks the handler, which gets
                    // the rest: "id|door|set_config|MAIN" passes ["set_config","MAIN"].
                    string[] parts = message.Split('|');
                    DeviceHandler device;
                    // Messages with fewer than three fields or an unknown device are dropped
                    // silently; "id|lights" has only two parts.
                    if (parts.Length > 2 && devices.TryGetValue(parts[1], out device))
                    {
                        string[] command = parts.Skip(2).ToArray();
                        // BeginInvoke queues without waiting, so receiving goes on while the UI
                        // thread runs the handler, which touches controls and must run there.
                        BeginInvoke((Action)(() => OnCommand(device, command)));
                    }
                }
                catch (Exception ex)
                {
                    if (!closing)
                        Log.info(ex.Message);
                }
            }
        }

        private void OnCommand(DeviceHandler device, string[] command)
        {
            try
            {
                device.OnReceivedCommand(command);
            }
            catch (Exception ex)
            {
                // command[0] always exists, since a message passes only with at least three parts.
                Log.info(device.name + " failed on " + command[0] + ": " + ex.Message);
            }
        }

        private void MainTabController_FormClosing(object sender, FormClosingEventArgs e)
        {
            Settings.Default.WindowLocation = Location;
            Settings.Default.Save();

            // Set before the socket closes, so when Receive throws the loop already sees closing
            // and exits without logging.
            closing = true;
            receiveClient.Close();
            sendClient.Close();
            foreach (DeviceHandler device in devices.Values)
            {
                device.dispose();
            }
        }

        private void lightsPanel_Paint(object sender, PaintEventArgs e)
        {
            for (int i = 0; i < lights.Length; i++)
            {
                // Color.FromArgb throws unless each channel is 0 to 255.
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(lights[i][0], lights[i][1], lights[i][2])))
                {
                    // 20-pixel squares every 24 pixels from x=3: light 2 starts at x=51, and light
                    // 19 ends at x=479, inside the 510-wide panel.
                    e.Graphics.FillRectangle(brush, 3 + i * 24, 3, 20, 20);
                }
            }
        }
    }
}
