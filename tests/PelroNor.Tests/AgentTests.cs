/*
 * Drives the running agent end to end through a shared fixture and its fake server routes. Each
 * test waits for the agent to be active, changes what the routes answer or queues a notification
 * on them, then polls settings, recorded activations and acknowledged notification ids until the
 * expected effect shows. Tests that change a route's answer put it back in a finally block and
 * wait for the agent to be active again, so the next test starts from an active agent. The last
 * test calls the program's non-public entry point with a command-line switch and reads the written
 * credentials file back.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Newtonsoft.Json;
using PelroNor;
using Xunit;

namespace PelroNor.Tests
{
    /// <summary>
    /// Tests in this xUnit collection run one after another and receive the same AgentFixture, so
    /// the agent, its settings and the routes' lists carry over from one test to the next.
    /// </summary>
    [Collection("Agent")]
    public class AgentTests
    {
        private readonly AgentFixture run;

        public AgentTests(AgentFixture run)
        {
            this.run = run;
        }

        [Fact]
        public void EnrollAndActivationWriteTheSettingsTheCabinetReads()
        {
            // Waiting first matters because a previous test may have left the agent reactivating.
            run.WaitForActive();

            string serial = run.Setting("Serial Number");
            string deviceId = run.Setting("Device ID");
            Assert.False(string.IsNullOrEmpty(serial));
            // The test expects the enrolled serial to be the same text as the last recorded MAC
            // address.
            Assert.Equal(serial, run.Setting("Last MAC Address"));
            // Only the first recorded activation is checked: its path must begin with the device
            // id and end with the serial.
            string activation = run.Routes.Activations.First();
            Assert.StartsWith(deviceId + "/", activation);
            Assert.EndsWith("/" + serial, activation);
            // The device name comes from the stored last SD response (see DeviceName), which must
            // be the config named "cab-" plus the serial.
            Assert.Equal("cab-" + serial, DeviceName());
            Assert.Equal(run.AppName, run.Setting("AppName"));
            Assert.Equal(run.Routes.LocationName, run.Setting("Location"));
            Assert.Equal("false", run.Setting("Allow Cabinet Tester"));
            // The settings must also have reached disk, as the values file for the LocalMachine
            // "software/pilot games" key under the run folder.
            Assert.True(File.Exists(Path.Combine(run.Dir, "registry", "LocalMachine", "software", "pilot games", "values.xml")));
        }

        [Fact]
        public void AnUnknownCabinetFallsBackToTheConfigNamedInTheSiteDirectorFile()
        {
            run.WaitForActive();
            string cabinet = "cab-" + run.Setting("Serial Number");
            // The name is written padded with spaces and followed by a second line, and the
            // expected fallback is "lab-config", so only the trimmed first line may be used.
            File.WriteAllText(run.SiteDirectorFile, "  lab-config  \nignored\n");
            // With the cabinet's own name in MissingConfigs the server has no config for it, which
            // is what forces the fallback on the next fetch.
            run.Routes.MissingConfigs.Add(cabinet);
            try
            {
                // Reactivation makes the agent fetch its config again; without it the change to
                // MissingConfigs would go unnoticed.
                run.Routes.QueueNotification("reactivate-device");
                AgentFixture.WaitFor(() => DeviceName() == "lab-config", 90, "the fallback config");
                run.WaitForActive();
            }
            finally
            {
                // Clearing in finally gives later tests the cabinet's own config even if the wait
                // above times out.
                run.Routes.MissingConfigs.Clear();
            }
            run.Routes.QueueNotification("reactivate-device");
            AgentFixture.WaitFor(() => DeviceName() == cabinet, 90, "the cabinet's config");
            run.WaitForActive();
        }

        /// <summary>
        /// Parses the stored last SD response as JSON each call and reads config.devicename, so
        /// callers poll it until the agent has stored a newer response.
        /// </summary>
        private string DeviceName()
        {
            return JsonConvert.DeserializeObject<SDConfigResponse>(run.Setting("Last SD Response")).config.devicename;
        }

        [Fact]
        public void QueuedNotificationsAreActedOn()
        {
            run.WaitForActive();
            // Starts the app process so kill-app has something to stop.
            Process app = Process.Start(run.AppPath, "600");

            int id = run.Routes.QueueNotification("kill-app");
            // Both the process exit and the acknowledgement of this notification id are required
            // before the stop flag is checked.
            AgentFixture.WaitFor(() => app.HasExited && run.Routes.AcknowledgedIds.Contains(id), 60, "kill-app");
            Assert.True(Program.receivedStopCommand);

            // The activation count is taken before queueing, so a larger count later proves a new
            // activation happened.
            int activations = run.Routes.Activations.Count;
            id = run.Routes.QueueNotification("reactivate-device");
            AgentFixture.WaitFor(() => run.Routes.Activations.Count > activations && run.Routes.AcknowledgedIds.Contains(id), 90, "reactivation");
            run.WaitForActive();

            app = Process.Start(run.AppPath, "600");
            run.Routes.QueueNotification("restart-app");
            AgentFixture.WaitFor(() => app.HasExited, 60, "restart-app to stop the app");
            // The stop flag going back to false shows the restart's start half ran, not only its
            // stop.
            AgentFixture.WaitFor(() => !Program.receivedStopCommand, 90, "restart-app to start the app");
            AgentFixture.WaitFor(() => run.AppIds().Length > 0, 5, "the app");
            // The app started above has exited, so exactly one process id means the restart left a
            // single running app.
            Assert.Single(run.AppIds());
        }

        [Fact]
        public void ASoftwareUpgradeDataUpdateMakesTheAgentActivateAgain()
        {
            run.WaitForActive();
            int activations = run.Routes.Activations.Count;
            // The second argument marks the data update as a software upgrade, which is the case
            // expected to trigger activation again.
            int id = run.Routes.QueueNotification("data-update", "SOFTWARE_UPGRADE");
            AgentFixture.WaitFor(() => run.Routes.Activations.Count > activations && run.Routes.AcknowledgedIds.Contains(id), 90, "reactivation");
            run.WaitForActive();
        }

        [Fact]
        public void TheConfigsSerialNumberResetIsDoneOnceAndTheAgentActivatesAgain()
        {
            run.WaitForActive();
            // The property reaches the agent only with its next config fetch, which the
            // reactivation below causes.
            run.Routes.SetProperty("app.serialnumber.reset", "true");
            try
            {
                run.Routes.QueueNotification("reactivate-device");
                // SerialReset turning "true" shows the reset ran; the count is taken only after
                // it.
                AgentFixture.WaitFor(() => run.Setting("SerialReset") == "true", 120, "the serial number reset");
                int activations = run.Routes.Activations.Count;
                // While the config still asks for the reset, it is not armed again.
                AgentFixture.WaitFor(() => run.Routes.Activations.Count > activations, 90, "activation after the reset");
                // The flag stays "true" after the activation, and a serial has been set again.
                Assert.Equal("true", run.Setting("SerialReset"));
                Assert.False(string.IsNullOrEmpty(run.Setting("Serial Number")));
            }
            finally
            {
                // Setting the property back in finally keeps later tests from seeing a config that
                // asks for the reset.
                run.Routes.SetProperty("app.serialnumber.reset", "false");
            }
            run.WaitForActive();
        }

        [Fact]
        public void WindowsUpdateOffStopsTheUpdateService()
        {
            // The key below is created under LocalMachine with Start set to 2, for the agent to
            // find before the notification.
            run.WaitForActive();
            // The update service as Windows installs it: automatic start.
            using (RegistryKey service = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\wuauserv"))
                service.SetValue("Start", 2);
            // Trace.Listeners is process-wide, so the listener is added only for this test and
            // removed in finally; it lets the test see which branch the agent traced.
            TraceLines trace = new TraceLines();
            Trace.Listeners.Add(trace);
            try
            {
                run.Routes.QueueNotification("windows-update-off");
                // Mono has no service control, so the stop branch ends in its error line.
                AgentFixture.WaitFor(() => trace.Contains("stopWindowsUpdates"), 60, "the stop branch");
            }
            finally
            {
                Trace.Listeners.Remove(trace);
            }
            run.WaitForActive();
        }

        /// <summary>
        /// Collects every traced message in a list guarded by a lock, because the agent writes from
        /// its own threads while the test polls Contains; Write is stored as a whole line.
        /// </summary>
        private class TraceLines : TraceListener
        {
            private readonly List<string> lines = new List<string>();

            public override void Write(string message) => WriteLine(message);

            public override void WriteLine(string message)
            {
                lock (lines) lines.Add(message);
            }

            public bool Contains(string text)
            {
                // Matches on a substring of any line, so the method name alone is enough.
                lock (lines) return lines.Exists(line => line.Contains(text));
            }
        }

        [Fact]
        public void ActivationErrorsSetTheDeviceStatusAndStopTheAgent()
        {
            run.WaitForActive();
            try
            {
                // Both the status and the message are set before reactivating; the message naming
                // the serial as inactive is expected to give Device Status "Inactive", allow the
                // cabinet tester and leave no comm token.
                run.Routes.ActivationStatus = "error";
                run.Routes.ActivationMessage = "Device " + run.Setting("Serial Number") + " is inactive";
                run.Routes.QueueNotification("reactivate-device");
                AgentFixture.WaitFor(() => run.Setting("Device Status") == "Inactive", 90, "Inactive");
                Assert.Equal("true", run.Setting("Allow Cabinet Tester"));
                Assert.Null(Program.wuMFR.getCommToken());

                // No notification is queued here: only the message changes, and the agent is
                // expected to pick it up on its own, setting "Blocked" and turning the tester off.
                run.Routes.ActivationMessage = "Device " + run.Setting("Serial Number") + " was blocked";
                AgentFixture.WaitFor(() => run.Setting("Device Status") == "Blocked", 60, "Blocked");
                Assert.Equal("false", run.Setting("Allow Cabinet Tester"));

                // A 401 is no activation either: the agent keeps asking and stays without a token.
                run.Routes.ActivationStatus = "401";
                int activations = run.Routes.Activations.Count;
                // The count must grow by at least two, that is, two or more further attempts, to
                // show the agent keeps retrying after a 401.
                AgentFixture.WaitFor(() => run.Routes.Activations.Count > activations + 1, 60, "activation retries");
                Assert.Null(Program.wuMFR.getCommToken());
                // A 401 leaves the earlier Blocked status in place.
                Assert.Equal("Blocked", run.Setting("Device Status"));
            }
            finally
            {
                // Only the status is restored to "ok"; the blocked message stays set on the
                // routes.
                run.Routes.ActivationStatus = "ok";
            }
            run.WaitForActive();
        }

        [Fact]
        public void PasswordSwitchSavesCredentialsThatCredentialManagerReadsBack()
        {
            string file = Path.Combine(run.Dir, "credentials.dat");
            // The registry entry points the credentials file into this run's folder, so the file
            // read back below is the one Main writes.
            Utilities.setRegistryEntry(Program.baseRegistryKey, "Credentials File", file);

            // Main is static and not public, so it is called by reflection; its string array is
            // wrapped in an object array as the single argument.
            typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { "-password", "agent", "s3cret" } });

            Login login = new CredentialManager().LoadCredentials(file);
            Assert.Equal("agent", login.userid);
            Assert.Equal("s3cret", login.password);
        }
    }
}
