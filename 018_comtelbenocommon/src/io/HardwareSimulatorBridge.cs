/*
 * Singleton UDP link between the simulated devices and an external simulator process. Outgoing
 * commands go as ASCII "session|device|arg|..." to local port 6969, with a GUID session that is
 * fixed per instance. A background thread listens on port 6970 and routes each datagram, by its
 * first field, to the callback that a device registered with connect. close drops a device's
 * callback. The static dispose stops the loop and closes both sockets.
 */
using com.telbeno.common.log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace com.telbeno.common.io
{
    public class HardwareSimulatorBridge
    {
        static readonly ILog logger = LoggerFactory.getLogger(typeof(HardwareSimulatorBridge));

        Thread receiver;
        UdpClient receiveClient;
        UdpClient sendClient;
        IPEndPoint sendEP;
         static IPEndPoint receiveEP;

        private static HardwareSimulatorBridge _instance;
        public static HardwareSimulatorBridge instance
        {
            get
            {
                // The first access creates the instance, which opens the sockets and starts the
                // receiver thread. After dispose, the next access builds a new instance.
                if (_instance == null)
                {
                    _instance = new HardwareSimulatorBridge();
                }
                return _instance;
            }
        }

        /// <summary>
        /// This GUID is prefixed to every outgoing command; incoming datagrams are not checked
        /// against it.
        /// </summary>
        String session = Guid.NewGuid().ToString();

        /// <summary>
        /// The receive loop checks this flag before each receive and in its error handler, so
        /// errors caused by shutdown are not logged.
        /// </summary>
        private static bool disposing = false;

        /// <summary>
        /// Maps each device name to its callback; a second connect for the same name replaces the
        /// first callback.
        /// </summary>
        Dictionary<string, Action<string[]>> receiverMap = new Dictionary<string, Action<string[]>>();

        private HardwareSimulatorBridge()
        {
            receiveEP = new IPEndPoint(IPAddress.Any, 6970);
            // Binding port 6970 throws SocketException if another socket already holds that port.
            receiveClient = new UdpClient(6970);
            sendEP = new IPEndPoint(IPAddress.Parse("127.0.0.1"),6969);
            sendClient = new UdpClient();
            // Connect fixes the destination, so the two-argument Send calls below go to port 6969.
            sendClient.Connect(sendEP);
            receiver = new Thread(() =>
            {
                Receiver();
            });
            receiver.IsBackground = true;
            receiver.Start();
        }

        public void connect(String device, Action<string[]> callback)
        {
            logger.debug("SIMULATOR REGISTER: " + device);
            receiverMap[device] = callback;
            // Each registration announces the device with an "OK" command.
            sendCommand(device, "OK");
        }

        public void sendCommand(String device, params String[] commands)
        {
            // Example: session S, device "door" and commands "set_config","A|B" give
            // "S|door|set_config|A|B". Bars inside arguments are not escaped.
            String fullCommand = session + "|" + device + "|" + string.Join("|", commands);
            byte[] data = Encoding.ASCII.GetBytes(fullCommand);
            sendClient.Send(data, data.Length);
            
        }

        private void Receiver()
        {
        
            while(!disposing)
            {
                try
                {
                    byte[] data = receiveClient.Receive(ref receiveEP);

                    if (data != null && data.Length > 0)
                    {
                        String command = Encoding.ASCII.GetString(data);
                        // An incoming "door|door_open|X" splits into the key "door" and the
                        // parameters ["door_open","X"]. Incoming messages have no session field.
                        string[] parts = command.Split(new String[] { "|" }, StringSplitOptions.None);
                        string[] parameters = new string[parts.Length - 1];
                        Array.Copy(parts, 1, parameters, 0, parts.Length - 1);
                        // An unknown device key throws KeyNotFoundException. That exception, like
                        // any thrown by a callback, is caught below, logged, and the loop
                        // continues.
                        receiverMap[parts[0]].Invoke(parameters);
                    }
                }
                catch (Exception e)
                {
                    if (!disposing)
                    {
                        logger.error(e.Message);
                        logger.error(e.StackTrace);
                    }
                    // A short pause after each failure, including a closed socket during shutdown,
                    // keeps the loop from spinning.
                    Thread.Sleep(10);
                }

            }
        }

        internal void close(string devicename)
        {
            receiverMap.Remove(devicename);
        }

        /// <summary>
        /// Closing receiveClient makes the blocked Receive throw. disposing is already true at that
        /// point, so the loop exits without logging the error.
        /// </summary>
        public static void dispose()
        {
            disposing = true;
            if (_instance != null)
            {
                try
                {
                    if (_instance.receiveClient != null)
                    {
                        _instance.receiveClient.Close();
                        _instance.receiveClient = null;
                    }
                    if (_instance.sendClient != null)
                    {
                        _instance.sendClient.Close();
                        _instance.sendClient = null;
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            _instance = null;

        }

        ~HardwareSimulatorBridge()
        {
        }

    }


    
}
