using System;
using System.Windows.Forms;

namespace HardwareSimulator
{
    /// <summary>
    /// One simulated device. MainTabController sets its bridge name and sender before initialize,
    /// hands it the commands sent to that name and shows the panel it returns, ordered by index.
    /// </summary>
    public abstract class DeviceHandler
    {
        public int index;

        /// <summary>
        /// The device name the bridge uses, the first field of every message.
        /// </summary>
        public string name;

        /// <summary>
        /// Sends one whole message to the bridge.
        /// </summary>
        public Action<string> sender;

        public abstract Panel initialize();

        public abstract void OnReceivedCommand(string[] command);

        public abstract void dispose();

        /// <summary>
        /// Sends "name|cmd|args...", as in "billacceptor|escrow|500".
        /// </summary>
        protected void sendCommand(params string[] command)
        {
            string message = name + "|" + string.Join("|", command);
            Log.info("sent " + message);
            sender(message);
        }
    }
}
