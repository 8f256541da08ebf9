/*
 * Runs end-to-end tests of the terminal against the hardware simulator's window and an HTTP server
 * in the same process. TerminalRun picks a free loopback port, starts the server with its routes,
 * opens the simulator on its own UI thread, writes the settings the start reads and then creates
 * the CabinetMain component. TerminalFixture answers the game-side start events and runs the
 * engine's frame loop until the hardware is initialized. The xunit class fixture shares that one
 * running terminal across the tests, so every test starts by waiting in Enabled and works on
 * whatever state the tests before it left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using com.telbeno.cabinet;
using com.telbeno.cabinet.context;
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.fsm;
using com.telbeno.cabinet.network;
using com.telbeno.common.io;
using com.telbeno.common.meters;
using com.telbeno.common.model;
using com.telbeno.common.network;
using HardwareSimulator;
using StandInServer;
using Xunit;
using GameObject = UnityEngine.GameObject;
using Engine = UnityEngine.Engine;

namespace Terminal.Tests
{
    /// <summary>
    /// The terminal started as its host starts it (CabinetMain on the engine stand-in's frame
    /// loop), with the settings in this run's registry, the hardware simulator's window and the
    /// server stand-in in this process.
    /// </summary>
    public abstract class TerminalRun : IDisposable
    {
        public readonly Server server;
        public readonly CabinetRoutes cabinet;
        public MainTabController simulator;
        private readonly Thread ui;

        protected TerminalRun(string serial)
        {
            // Binding to port 0 lets the system choose a free port; the listener is stopped at
            // once so the server can bind that port itself.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // Set before the cabinet is created, so any configuration it writes under this
            // variable lands in this run's folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(TestRun.Folder, "config"));
            server = new Server(port);
            AgentRoutes agent = new AgentRoutes(server);
            cabinet = new CabinetRoutes(server, agent) { PollWaitMilliseconds = 500 };
            // The cabinet is registered with the same key the settings below carry;
            // StartUpActivates… checks that activation replaced it.
            cabinet.AddCabinet(serial, "first-key");
            // This virtual call runs before any subclass constructor body, so TerminalFixture's
            // lobby field is assigned here, before its own constructor runs. It comes before Start
            // so the extra routes exist when the first request arrives.
            AddRoutes();
            server.Start();

            // The simulator is opened before CabinetMain so the window is there when the cabinet
            // starts.
            simulator = TestRun.OpenSimulator(out ui);

            // The settings the start reads, as README writes them.
            CabinetModel settings = new CabinetModel();
            settings.profile.Value = "simulator";
            settings.serial_number.Value = serial;
            settings.security_key.Value = "first-key";
            settings.enrolled.Value = true;
            // Downloaded from the server started above, so this line depends on server.Start
            // having run first.
            settings.lastSDResponse.Value = new WebClient().DownloadString(server.HttpAddress + "/config/cab-" + serial + ".json");

            // Creating the component starts the terminal, so every setting above must already be
            // written.
            new GameObject("CabinetMain").AddComponent<CabinetMain>();
        }

        /// <summary>Routes the server stand-in answers beside the cabinet's, and its state before it starts.</summary>
        protected virtual void AddRoutes()
        {
        }

        /// <summary>Does something on the simulator's window, as a user clicking it.</summary>
        public void OnSimulator(Action<IEnumerable<Control>> action)
        {
            // Control.Invoke runs the action on the simulator's UI thread and blocks until it
            // returns. The control list is built there too, because WinForms controls belong to
            // the thread that created them. Exceptions from the action are rethrown to the caller.
            simulator.Invoke((Action)(() => action(All(simulator).ToList())));
        }

        /// <summary>
        /// Recursive flattening: each control comes before its children, depth first.
        /// </summary>
        private static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        public void Dispose()
        {
            // Shutdown order: stop the cabinet's checker and the senders, quit the engine, close
            // the window on its own thread, and only then stop the server.
            Cabinet.status.stopChecker();
            foreach (Sender sender in new Sender[] { EventLogSender.instance, GameTiltStatusSender.instance, MetersSender.instance, BillAcceptorFlow.instance, PrinterAutoReset.instance })
                sender.stop();
            Engine.Quit();
            simulator.Invoke((Action)(() => simulator.Close()));
            // Waits at most ten seconds; the UI thread is a background thread, so it cannot keep
            // the process alive.
            ui.Join(10000);
            server.Stop();
        }
    }

    /// <summary>
    /// The terminal without the lobby: the test plays the game's side of the start as the lobby
    /// does, and a cash-out button pressed in the lobby asks for the cash-out.
    /// </summary>
    public sealed class TerminalFixture : TerminalRun
    {
        public const string Serial = "TEST0001";
        public LobbyRoutes lobby;

        public TerminalFixture() : base(Serial)
        {
            // Plays the lobby's part of the start. A successful hardware start asks for
            // activation, and activation reports that the game is ready to enable.
            Cabinet.gameEvents.registerCallback(gameEvent =>
            {
                if (gameEvent.EventType == GameEventType.GAME_START_HAL_SUCCEEDED)
                    Cabinet.gameEvents.dispatch(GameEventType.CABINET_START_ACTIVATION);
                if (gameEvent.EventType == GameEventType.GAME_CABINET_ACTIVATED)
                    Cabinet.gameEvents.dispatch(GameEventType.CABINET_GAME_READY_TO_ENABLE);
            });
            // Runs the frame loop until the hardware is up, so each test receives a terminal that
            // has already started.
            RunUntil(() => Cabinet.HAL.isHardwareInitialized);
        }

        protected override void AddRoutes()
        {
            lobby = new LobbyRoutes(server);
            new PixRoutes(server, cabinet, lobby);
        }

        public void RunUntil(Func<bool> done)
        {
            // Engine.Run returns false when the time runs out; the message names the state the
            // machine was left in.
            Assert.True(Engine.Run(done, TimeSpan.FromSeconds(30)), "timed out in " + Cabinet.FSM.currentStateName);
        }

        /// <summary>
        /// Waits for CABINET_ENABLED and the bill acceptor that the cabinet turns on with it.
        /// </summary>
        public void Enabled()
        {
            RunUntil(() => Cabinet.FSM.isInState(CabinetState.CABINET_ENABLED) && Cabinet.HAL.billacceptor.status() == BillAcceptorStatus.ENABLED);
            // The status may come from an earlier enable: let the simulator take the last toggle.
            Engine.Run(() => false, TimeSpan.FromMilliseconds(500));
        }
    }

    /// <summary>
    /// Test classes in the same xunit collection never run in parallel with one another.
    /// </summary>
    [Collection("Simulator ports")]
    public class TerminalJobsTests : IClassFixture<TerminalFixture>
    {
        private readonly TerminalFixture t;

        public TerminalJobsTests(TerminalFixture fixture)
        {
            t = fixture;
        }

        [Fact]
        public void StartUpActivatesWithTheServerAndEnablesTheCabinet()
        {
            t.Enabled();
            Assert.NotEqual("first-key", Cabinet.model.security_key.Value);
            Assert.False(string.IsNullOrEmpty(Cabinet.model.comm_token));
        }

        [Fact]
        public void ANoteIsConfirmedStackedAndCreditedButReturnedWithThePrinterOutOfPaper()
        {
            t.Enabled();
            int before = t.cabinet.Credit;
            t.OnSimulator(c => c.OfType<BillAcceptorPage>().First().button3.PerformClick());
            t.RunUntil(() => Cabinet.model.credit_meter == before + 500);
            Assert.Equal(before + 500, t.cabinet.Credit);

            bool returned = false;
            // The |= keeps the flag true once a return has been seen, even if later events arrive.
            Action<IOEvent> watch = e => returned |= e.EventType == IOEventType.BILL_RETURNED_EVENT;
            Cabinet.ioEvents.registerCallback(watch);
            // By hand (the simulator's manual mode) the note reaches escrow just as the paper runs out.
            BillAcceptorPage page = null;
            t.OnSimulator(c => page = c.OfType<BillAcceptorPage>().First());
            // With automatic mode off, the note stops at escrow and waits for the escrow button.
            t.OnSimulator(c => { page.autoCheckbox.Checked = false; page.button3.PerformClick(); });
            // The button state is read on the UI thread on each check, and the frame loop keeps
            // running between checks.
            t.RunUntil(() => { bool ready = false; t.OnSimulator(c => ready = page.escrowButton.Enabled); return ready; });
            t.OnSimulator(c => { ((RadioButton)c.First(x => x.Name == "rbOutOfPaper")).Checked = true; page.escrowButton.PerformClick(); });
            t.RunUntil(() => returned);
            Cabinet.ioEvents.unregisterCallback(watch);
            // Running out of paper disables the cabinet, and the returned note adds nothing: the
            // credit is still before + 500.
            Assert.True(Cabinet.FSM.isInState(CabinetState.CABINET_DISABLED));
            Assert.Equal(before + 500, t.cabinet.Credit);
            // Restores automatic mode and a ready printer so that Enabled, and the tests after
            // this one, find the cabinet enabled again.
            t.OnSimulator(c => { page.autoCheckbox.Checked = true; ((RadioButton)c.First(x => x.Name == "rbReady")).Checked = true; });
            t.Enabled();
        }

        [Fact]
        public void AVoucherInsertedByBarcodeCreditsItsValue()
        {
            t.Enabled();
            int before = t.cabinet.Credit;
            // A voucher of this server, as one printed on another cabinet.
            t.cabinet.Vouchers[555000111] = 1500;
            t.OnSimulator(c =>
            {
                BillAcceptorPage page = c.OfType<BillAcceptorPage>().First();
                page.barcodeValue.Text = "555000111";
                page.insertButton.PerformClick();
            });
            t.RunUntil(() => Cabinet.model.credit_meter == before + 1500);
            // The long literal matches the element type of PaidVouchers; with an int, Contains
            // would not match.
            Assert.Contains(555000111L, t.cabinet.PaidVouchers);
        }

        [Fact]
        public void TheCashOutButtonPrintsAVoucherThatTheServerConfirmsAndTheCreditGoesToZero()
        {
            t.Enabled();
            t.OnSimulator(c => c.OfType<BillAcceptorPage>().First().button2.PerformClick());
            t.RunUntil(() => Cabinet.model.credit_meter > 0);
            int credit = Cabinet.model.credit_meter;
            // The lobby, idle once the cabinet is enabled, owns the buttons and asks for the cash-out.
            Cabinet.hardwareControl.contextEnter(ControlContext.LOBBY_IDLE, control =>
            {
                if (control.type == ControlEventType.BUTTON_DOWN && control.action == ButtonAction.CASHOUT)
                    Cabinet.gameEvents.dispatch(GameEventType.CABINET_PERFORM_CASHOUT);
            });
            // Toggling with ^= changes the box whatever its earlier state, so the simulator always
            // reports a button event.
            t.OnSimulator(c => c.OfType<CheckBox>().First(x => x.Text == "BUTTON1").Checked ^= true);
            t.RunUntil(() => Cabinet.model.credit_meter == 0 && Cabinet.FSM.isInState(CabinetState.CABINET_ENABLED));
            Assert.Equal(0, t.cabinet.Credit);
            // The voucher the server holds carries exactly the credit read before the cash-out.
            Assert.Contains(credit, t.cabinet.Vouchers.Values);
            // This assert runs on the UI thread, and a failure reaches the test through Invoke.
            t.OnSimulator(c => Assert.Contains(c.OfType<ListBox>().SelectMany(l => l.Items.Cast<object>()), i => i.ToString().StartsWith("print_ticket")));
            // A first print reaches the historical log.
            Assert.Contains(LogHelper.readHistoricalLog(), line => line.Contains(" - PRINTED TICKET " + Cabinet.model.lastTicketPrinted.Value.barcode + ":"));
        }

        [Fact]
        public void AnOpenDoorDisablesTheCabinetWithItsTiltAndClosingItEnablesItAgain()
        {
            t.Enabled();
            // The main door box is the first check box in the first group whose caption starts
            // with "main", ignoring case.
            Func<IEnumerable<Control>, CheckBox> main = c => c.OfType<GroupBox>().First(g => g.Text.StartsWith("main", StringComparison.OrdinalIgnoreCase)).Controls.OfType<CheckBox>().First();
            t.OnSimulator(c => main(c).Checked = true);
            t.RunUntil(() => Cabinet.FSM.isInState(CabinetState.CABINET_DISABLED));
            Assert.True(Cabinet.status.tilts.openDoorMain);
            Assert.Equal(CabinetDisableReasonType.TILT_ERROR, Cabinet.status.currentDisabledReason.type);
            // The tilt status with the open door reaches the server.
            t.RunUntil(() => { lock (t.cabinet.Statuses) return t.cabinet.Statuses.Any(s => (int)s["mainDoorStatus"] == 1); });
            t.OnSimulator(c => main(c).Checked = false);
            t.Enabled();
        }

        [Fact]
        public void MetersAndEventLogsReachTheServer()
        {
            t.Enabled();
            // The queued notification is delivered in a long-poll answer, and the cabinet answers
            // it by sending meters.
            t.cabinet.QueueNotification("meter-snapshot");
            t.RunUntil(() => { lock (t.cabinet.Meters) return t.cabinet.Meters.Count > 0; });
            t.RunUntil(() => { lock (t.cabinet.Logs) return t.cabinet.Logs.Count > 0; });
            lock (t.cabinet.Logs)
                Assert.Contains(t.cabinet.Logs, log => (string)log["serial_number"] == TerminalFixture.Serial);
        }

        [Fact]
        public void ATerminalDisableFromTheLongPollDisablesTheCabinetUntilEnabledAgain()
        {
            t.Enabled();
            t.cabinet.SetEnabled(false);
            t.RunUntil(() => Cabinet.FSM.isInState(CabinetState.CABINET_DISABLED));
            Assert.Equal(CabinetDisableReasonType.TERMINAL_DISABLED, Cabinet.status.currentDisabledReason.type);
            t.cabinet.SetEnabled(true);
            t.Enabled();
            // The long poll runs again: a notification queued now reaches the cabinet.
            int meters;
            // The count is taken before queuing, so any growth shows that a snapshot arrived after
            // the re-enable.
            lock (t.cabinet.Meters) meters = t.cabinet.Meters.Count;
            t.cabinet.QueueNotification("meter-snapshot");
            t.RunUntil(() => { lock (t.cabinet.Meters) return t.cabinet.Meters.Count > meters; });
        }

        [Fact]
        public void TwoNewSessionsInOneLongPollAnswerAreBothMetered()
        {
            t.Enabled();
            long before = Cabinet.ramManager.getMeterValue(SecureStorageKey.EFT_OUT_VALUE_TOTAL);
            // Two sessions of 100 and 200 in one answer should raise EFT_OUT_VALUE_TOTAL by 300 if
            // both are metered.
            NotificationData[] answer =
            {
                new NotificationData { notification = "new-session", body = "{\"session\":{\"token\":\"a\",\"cash\":100}}" },
                new NotificationData { notification = "new-session", body = "{\"session\":{\"token\":\"b\",\"cash\":200}}" },
            };
            // Reflection calls the private processNotifications on the running poll directly. This
            // runs on the test thread and skips the HTTP round trip.
            typeof(CabinetLongPoll).GetMethod("processNotifications", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Cabinet.networkPoll, new object[] { answer });
            Assert.Equal(before + 300, Cabinet.ramManager.getMeterValue(SecureStorageKey.EFT_OUT_VALUE_TOTAL));
        }
    }
}
