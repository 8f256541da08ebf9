/*
 * Checks the UDP link between DoorSimulator and the hardware simulator. A test socket on loopback
 * port 6969 receives the door's hello and its configuration, then sends a door_open message to
 * port 6970. The door must then report MAIN open and deliver one DOOR_OPENED event to the
 * registered callback. Tests in the Simulator ports collection run one at a time, so the fixed
 * ports are never contended.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using com.telbeno.common.io;
using com.telbeno.common.model;
using Xunit;

namespace Terminal.Tests
{
    [CollectionDefinition("Simulator ports", DisableParallelization = true)]
    public class SimulatorPorts
    {
    }

    /// <summary>
    /// A socket on 127.0.0.1:6969 stands for the hardware simulator.
    /// </summary>
    [Collection("Simulator ports")]
    public class HardwareSimulatorBridgeTests
    {
        [Fact]
        public void DoorSimulatorAnnouncesItselfAndTheSimulatorsAnswerReachesIt()
        {
            using (UdpClient simulator = new UdpClient(new IPEndPoint(IPAddress.Loopback, 6969)))
            {
                // Receive gives up after five seconds instead of blocking forever when the door
                // sends nothing.
                simulator.Client.ReceiveTimeout = 5000;
                IOEventManager events = new IOEventManager();
                List<IOEvent> received = new List<IOEvent>();
                events.registerCallback(received.Add);
                DoorSimulator door = new DoorSimulator();
                try
                {
                    door.initialize(events, new DoorSimulator.DoorConfig { doors = new[] { new DoorSimulator.DoorConfig.DoorInfo { type = DoorType.MAIN } } });
                    IPEndPoint from = null;
                    string hello = Encoding.ASCII.GetString(simulator.Receive(ref from));
                    string config = Encoding.ASCII.GetString(simulator.Receive(ref from));
                    Assert.EndsWith("|door|OK", hello);
                    Assert.EndsWith("|door|set_config|MAIN", config);
                    // Both messages must carry the same leading field.
                    Assert.Equal(hello.Split('|')[0], config.Split('|')[0]);
                    byte[] answer = Encoding.ASCII.GetBytes("door|door_open|main");
                    simulator.Send(answer, answer.Length, new IPEndPoint(IPAddress.Loopback, 6970));
                    Stopwatch waited = Stopwatch.StartNew();
                    // The door state is polled for up to five seconds, since the answer may not be
                    // handled yet when Send returns.
                    while (!door.isOpen(DoorType.MAIN) && waited.Elapsed < TimeSpan.FromSeconds(5))
                        Thread.Sleep(10);
                    // The callback list is checked only after ProcessEvents hands on the event
                    // raised by the open message.
                    events.ProcessEvents();
                    Assert.True(door.isOpen(DoorType.MAIN));
                    IOEvent opened = Assert.Single(received);
                    Assert.Equal(IOEventType.DOOR_OPENED, opened.EventType);
                    Assert.Equal(DoorType.MAIN, opened.Data);
                }
                finally
                {
                    // Disposed in finally so the door is shut down even when an assertion fails.
                    door.dispose();
                }
            }
        }
    }
}
