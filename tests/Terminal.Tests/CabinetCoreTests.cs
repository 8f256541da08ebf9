/*
 * Runs the cabinet's core in-process with the frame loop pumped by hand. CabinetRig fills the
 * static Cabinet fields the way start does, registers each concrete state behaviour found by
 * reflection, and sends the state machine into DIAGNOSTIC. Tests then send hardware messages with
 * Simulate and advance with Frame, Frames or RunUntil, each of which runs one fixed sequence of
 * event processing and transitions. Whatever the cabinet sends to the simulator port is collected
 * by a background thread, so a test can check a command such as returning a bill. Disposing the
 * rig stops the senders, the HAL, the socket and the server before the next test binds the same
 * port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using com.telbeno.cabinet;
using com.telbeno.cabinet.context;
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.fsm;
using com.telbeno.cabinet.network;
using com.telbeno.common.fsm;
using com.telbeno.common.model;
using com.telbeno.common.network;
using com.telbeno.common.persistence;
using com.telbeno.hardware;
using UnityEngine;
using Xunit;

namespace Terminal.Tests
{
    /// <summary>
    /// The cabinet's jobs through its root, state machine and hardware control, started as the
    /// program starts it: DIAGNOSTIC with the simulator profile, which checks this test run's
    /// folder against the manifest its build wrote. A UDP socket on 127.0.0.1:6969 plays the
    /// hardware simulator, an HTTP listener on 127.0.0.1 the manufacturer's server.
    /// </summary>
    [Collection("Simulator ports")]
    public class CabinetCoreTests
    {
        /// <summary>
        /// The rig is started with activation on, so the lobby's request follows hardware success
        /// and the machine moves on from DIAGNOSTIC.
        /// </summary>
        [Fact]
        public void TheStateMachineGoesFromDiagnosticToActivationWithTheSimulatorProfile()
        {
            using (CabinetRig rig = CabinetRig.Start())
            {
                rig.RunUntil(() => Cabinet.FSM.isInState(CabinetState.ACTIVATION));
                Assert.Equal(CabinetState.DIAGNOSTIC, Cabinet.FSM.previousState);
                Assert.True(Cabinet.HAL.isHardwareInitialized);

                // The server's request list is copied with ToArray before the search, so the
                // search runs over a fixed snapshot while frames keep running.
                rig.RunUntil(() => rig.server.Requests.ToArray().Any(r => r.StartsWith("POST /device/activate_5_0/")));
            }
        }

        [Fact]
        public void ABillEscrowedWithThePrinterOutOfPaperIsReturnedAndTheCabinetDisabled()
        {
            // With activate off, no activation is requested; Enable moves the machine straight
            // into CABINET_ENABLED instead.
            using (CabinetRig rig = CabinetRig.Start(activate: false))
            {
                rig.Enable();
                // The printer is reported out of paper before the bill reaches escrow, so the
                // escrow is handled with the printer already failing.
                rig.Simulate("ticketprinter|status|PAPER_OUT");
                rig.Simulate("billacceptor|escrow|500");
                rig.RunUntil(() => Cabinet.FSM.isInState(CabinetState.CABINET_DISABLED));

                // The cabinet must have told the simulator to return the bill, and never to hold
                // it.
                rig.RunUntil(() => rig.SentToSimulator("billacceptor|return"));
                Assert.False(rig.SentToSimulator("billacceptor|hold"));
            }
        }

        [Fact]
        public void ADoorOpenedDisablesTheCabinetWithItsTiltAndClosedLetsItRecover()
        {
            using (CabinetRig rig = CabinetRig.Start(activate: false))
            {
                rig.Enable();
                // Opening the main door is a tilt, which should disable the cabinet with
                // TILT_ERROR as its reason.
                rig.Simulate("door|door_open|main");
                rig.RunUntil(() => Cabinet.FSM.isInState(CabinetState.CABINET_DISABLED));
                Assert.True(Cabinet.status.tilts.openDoorMain);
                Assert.Equal(CabinetDisableReasonType.TILT_ERROR, Cabinet.status.currentDisabledReason.type);

                rig.Simulate("door|door_closed|main");
                // Recovery after the door closes passes through PREPARE_TO_ENABLE, and by then no
                // tilts remain.
                rig.RunUntil(() => Cabinet.FSM.isInState(CabinetState.PREPARE_TO_ENABLE));
                Assert.False(Cabinet.status.tilts.hasTilts);
            }
        }

        [Fact]
        public void AContextGetsTheButtonsOnlyWhileItOwnsThem()
        {
            using (CabinetRig rig = CabinetRig.Start(activate: false))
            {
                rig.RunUntil(() => Cabinet.HAL.isHardwareInitialized);
                List<ControlEvent> lobby = new List<ControlEvent>();
                List<ControlEvent> cashout = new List<ControlEvent>();
                // Both contexts get callbacks; CASHOUT, entered last, is expected to be the owner.
                Cabinet.hardwareControl.contextEnter(ControlContext.LOBBY_IDLE, lobby.Add);
                Cabinet.hardwareControl.contextEnter(ControlContext.CASHOUT, cashout.Add);
                Assert.Equal(ControlContext.CASHOUT, Cabinet.hardwareControl.ContextOwner);

                // One btnChanged on BUTTON1 is expected to arrive as a BUTTON_DOWN with the
                // CASHOUT action, and only to the owner.
                rig.Simulate("buttons|btnChanged|BUTTON1");
                rig.RunUntil(() => cashout.Any(e => e.type == ControlEventType.BUTTON_DOWN));
                Assert.Equal(ButtonAction.CASHOUT, cashout.Last(e => e.type == ControlEventType.BUTTON_DOWN).action);
                Assert.DoesNotContain(lobby, e => e.type == ControlEventType.BUTTON_DOWN);

                // After CASHOUT leaves, containsAny is false for CASHOUT alone but true once
                // LOBBY_IDLE, still entered, is in the list.
                Cabinet.hardwareControl.contextExit(ControlContext.CASHOUT);
                Assert.False(Cabinet.hardwareControl.containsAny(ControlContext.CASHOUT));
                Assert.True(Cabinet.hardwareControl.containsAny(ControlContext.CASHOUT, ControlContext.LOBBY_IDLE));
                // The second change on BUTTON1 is expected to be a release; waiting for the key
                // event, sent after it, gives the release time to arrive before the lobby's list
                // is checked.
                rig.Simulate("buttons|btnChanged|BUTTON1");
                rig.Simulate("buttons|btnChanged|key1");
                rig.RunUntil(() => lobby.Any(e => e.type == ControlEventType.KEY_ON));
                Assert.Contains(lobby, e => e.type == ControlEventType.BUTTON_UP && e.action == ButtonAction.CASHOUT);
                Assert.DoesNotContain(cashout, e => e.type == ControlEventType.BUTTON_UP);
            }
        }

        [Fact]
        public void AReactivationLeftForLaterRunsWhenTheIdleLobbyOwnsTheButtonsAgain()
        {
            using (CabinetRig rig = CabinetRig.Start(activate: false))
            {
                rig.Enable();
                // GAME_IDLE is entered after LOBBY_IDLE, so the idle lobby does not own the
                // buttons when the reactivation command arrives.
                Cabinet.hardwareControl.contextEnter(ControlContext.LOBBY_IDLE);
                Cabinet.hardwareControl.contextEnter(ControlContext.GAME_IDLE);
                Cabinet.FSM.DispatchEventInStates(CabinetStateEventType.REQUEST_SOFTWARE_COMMAND_NOTIFICATION,
                    new RequestSoftwareCommandNotification { commandEnum = TerminalCommand.REACTIVATE_DEVICE }, Guid.NewGuid());
                // After three frames the cabinet is still enabled and only records the request.
                rig.Frames(3);
                Assert.True(Cabinet.FSM.isInState(CabinetState.CABINET_ENABLED));
                Assert.True(Cabinet.model.reactivateDeviceRequested);

                // Leaving GAME_IDLE gives the buttons back to the idle lobby, which is when the
                // recorded reactivation runs and the flag is cleared.
                Cabinet.hardwareControl.contextExit(ControlContext.GAME_IDLE);
                rig.RunUntil(() => Cabinet.FSM.isInState(CabinetState.ACTIVATION));
                Assert.False(Cabinet.model.reactivateDeviceRequested);
            }
        }
    }

    /// <summary>
    /// The cabinet as its start fills it, the simulator's socket and the server, for one test.
    /// The game's part is played as the lobby plays it: once the hardware is up it asks for
    /// activation.
    /// </summary>
    internal sealed class CabinetRig : IDisposable
    {
        /// <summary>
        /// The local server; tests read its recorded requests.
        /// </summary>
        public readonly LocalHttpServer server;
        private readonly UdpClient simulator;
        /// <summary>
        /// Messages the cabinet sent to the simulator, with the part up to the first '|' cut off;
        /// the reader thread and SentToSimulator share it under a lock.
        /// </summary>
        private readonly List<string> sent = new List<string>();
        private readonly Thread reader;

        private CabinetRig()
        {
            simulator = new UdpClient(new IPEndPoint(IPAddress.Loopback, 6969));
            reader = new Thread(() =>
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                try
                {
                    while (true)
                    {
                        // Receive blocks until a datagram comes; closing the client in Dispose
                        // makes it throw, which ends the loop through the empty catch.
                        string message = Encoding.ASCII.GetString(simulator.Receive(ref from));
                        // The text after the first '|' is stored: "x|billacceptor|return" becomes
                        // "billacceptor|return"; with no '|', IndexOf gives -1 and the whole
                        // message is kept.
                        lock (sent)
                            sent.Add(message.Substring(message.IndexOf('|') + 1));
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true };
            reader.Start();
            // Every request to this server gets status 500 with body "{}", so requests are
            // recorded but none succeeds.
            server = new LocalHttpServer((request, body) => Tuple.Create(500, "{}"));
        }

        /// <summary>
        /// Sleeps until about 10 ms into the next second (at 400 ms past it sleeps 610 ms), then
        /// replaces every static the cabinet uses with fresh objects, so nothing carries over from
        /// a previous rig.
        /// </summary>
        public static CabinetRig Start(bool activate = true)
        {
            // The device logs are named after the second they start in.
            Thread.Sleep(1010 - DateTime.Now.Millisecond);
            CabinetRig rig = new CabinetRig();
            Cabinet.model = new CabinetModel();
            Cabinet.model.profile.Value = "simulator";
            Cabinet.model.lastSDResponse.Value = "{\"config\":{\"properties\":[" +
                "{\"key\":\"expand.manufacturer.useSSL\",\"value\":\"false\"}," +
                "{\"key\":\"expand.manufacturer.port\",\"value\":\"" + new Uri(rig.server.Url).Port + "\"}," +
                "{\"key\":\"machine.manufacturer.host.name\",\"value\":\"127.0.0.1\"}]}}";
            Cabinet.status = new CabinetStatus();
            Cabinet.gameModel = new GameModel();
            Cabinet.gameEvents = new GameEventManager();
            Cabinet.ioEvents = new CabinetIOEventManager();
            Cabinet.HAL = new SimpleCabinetHAL();
            Cabinet.ramManager = new RAMManager();
            Cabinet.persister = new RegistryPersister();
            Cabinet.hardwareControl = new HardwareControl();
            Cabinet.eventLogs = new EventLogs();
            NetworkManager networkManager = NetworkManager.AddToScene();
            Cabinet.network = new CabinetNetwork(networkManager);
            Cabinet.networkPoll = CabinetLongPoll.AddToScene();
            Cabinet.networkPoll.SetNetworkManager(networkManager);
            Cabinet.networkCallbacks = new CabinetNetworkCallbacks(networkManager);
            Cabinet.gameFSM = GameFSM.AddToScene();
            Cabinet.FSM = new GameObject("CabinetFSM").AddComponent<CabinetFSM>();
            // Registers each non-abstract type in the FSM's assembly that derives from
            // FSMStateBehaviour for the cabinet's states and events.
            foreach (Type behaviour in typeof(CabinetFSM).Assembly.GetTypes().Where(t => !t.IsAbstract &&
                typeof(FSMStateBehaviour<CabinetState, CabinetStateEvent>).IsAssignableFrom(t)))
            {
                Cabinet.FSM.registerBehaviour(behaviour);
            }

            // This callback is registered whether or not activate is set; with activate off,
            // hardware success requests nothing.
            Cabinet.gameEvents.registerCallback(gameEvent =>
            {
                if (activate && gameEvent.EventType == GameEventType.GAME_START_HAL_SUCCEEDED)
                    Cabinet.gameEvents.dispatch(GameEventType.CABINET_START_ACTIVATION);
            });
            // Go only selects the first state; nothing runs until a frame is pumped.
            Cabinet.FSM.Go(CabinetState.DIAGNOSTIC);
            return rig;
        }

        /// <summary>
        /// Once the hardware is up, goes on into CABINET_ENABLED as a completed activation would,
        /// with the printer working.
        /// </summary>
        public void Enable()
        {
            RunUntil(() => Cabinet.HAL.isHardwareInitialized);
            Simulate("ticketprinter|status|WORKING");
            // The tokens and the completion flag are set before entering CABINET_ENABLED, so the
            // state sees what a finished activation would have left.
            Cabinet.model.session_token = "session";
            Cabinet.model.comm_token = "comm";
            Cabinet.model.completeActivationSucceeded = true;
            Cabinet.FSM.Go(CabinetState.CABINET_ENABLED);
            RunUntil(() => Cabinet.FSM.isInState(CabinetState.CABINET_ENABLED));
            // Three more frames let the enabled state's entry work settle before the test acts.
            Frames(3);
        }

        public void Simulate(string message)
        {
            byte[] data = Encoding.ASCII.GetBytes(message);
            // The datagram goes from the rig's bound port 6969 to 6970; the 50 ms pause gives the
            // cabinet side time to receive it before the next frame runs.
            simulator.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, 6970));
            Thread.Sleep(50);
        }

        /// <summary>
        /// An exact match on the stored text, after the prefix has been cut off.
        /// </summary>
        public bool SentToSimulator(string message)
        {
            lock (sent)
                return sent.Contains(message);
        }

        /// <summary>
        /// One frame of the cabinet, in the order its start keeps them going.
        /// </summary>
        public void Frame()
        {
            // Network, IO and game events are processed before the FSM handles its events and
            // transitions, so an event raised earlier in a frame can cause a transition in the
            // same frame; Engine.Tick comes last.
            Cabinet.network.networkManager.processRequests();
            Cabinet.ioEvents.ProcessEvents();
            Cabinet.gameEvents.ProcessEvents();
            Cabinet.FSM.processEvents();
            Cabinet.FSM.transition();
            Engine.Tick();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// The condition is checked before each frame, so it returns at once if it already holds;
        /// after 20 seconds the assertion fails, naming the current state.
        /// </summary>
        public void RunUntil(Func<bool> done)
        {
            Stopwatch waited = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(waited.Elapsed < TimeSpan.FromSeconds(20), "timed out in " + Cabinet.FSM.currentStateName);
                Frame();
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            // The checker and the singleton senders are stopped before the HAL is disposed;
            // closing the socket then ends the reader thread, and the server goes last.
            Cabinet.status.stopChecker();
            foreach (Sender sender in new Sender[] { EventLogSender.instance, GameTiltStatusSender.instance, MetersSender.instance, BillAcceptorFlow.instance, PrinterAutoReset.instance })
                sender.stop();
            Cabinet.HAL.dispose();
            simulator.Close();
            server.Dispose();
        }
    }
}
