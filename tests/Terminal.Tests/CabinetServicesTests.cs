/*
 * Exercises the cabinet's compliance checksum check and its audit event log against real files and
 * a local HTTP server. The checksum tests build a folder and write its manifest with
 * HashUtils.createChecksumFile. They then run ComplianceChecks.performeChecksumCheck through a
 * helper that turns its callbacks into a blocking result. The event log tests first rebuild the
 * static Cabinet parts with useCabinet, then save logs through LogHelper. They either read the
 * logs back from Cabinet.eventLogs or start EventLogSender and inspect what the server received.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using com.telbeno.cabinet;
using com.telbeno.cabinet.compliance;
using com.telbeno.cabinet.log;
using com.telbeno.cabinet.network;
using com.telbeno.cabinet.storage;
using com.telbeno.common.network;
using com.telbeno.common.utils;
using com.telbeno.hardware;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Terminal.Tests
{
    public class ComplianceChecksTests
    {
        [Fact]
        public void InstallFolderMadeByTheBuildPasses()
        {
            // Passing null makes the helper call the overload without a folder; the fail list is
            // joined into the assertion message so a failing run names each mismatched file.
            HashUtils.ChecksumResult result = check(null);

            Assert.True(result.success, string.Join("\n", result.failList));
        }

        [Fact]
        public void UnchangedFolderPassesAndAChangedOrMissingManifestFails()
        {
            string folder = TestRun.NewFolder();
            Directory.CreateDirectory(Path.Combine(folder, "data"));
            File.WriteAllText(Path.Combine(folder, "game.dll"), "code");
            File.WriteAllText(Path.Combine(folder, "data", "table.json"), "{}");
            HashUtils.createChecksumFile(folder, null);

            Assert.True(check(folder).success);

            // Changed content in data/table.json must produce a FAIL line that starts with the
            // data subfolder and names the file.
            File.WriteAllText(Path.Combine(folder, "data", "table.json"), "{\"win\":1}");
            HashUtils.ChecksumResult changed = check(folder);
            Assert.False(changed.success);
            Assert.Contains(changed.failList, line => line.StartsWith("FAIL|data") && line.Contains("table.json"));

            // Without its manifest the check reports failure rather than passing.
            File.Delete(Path.Combine(folder, ComplianceChecks.CHECKSUM_FILE));
            Assert.False(check(folder).success);
        }

        /// <summary>
        /// The result the check hands on; null checks the install folder.
        /// </summary>
        private static HashUtils.ChecksumResult check(string folder)
        {
            HashUtils.ChecksumResult result = null;
            // The check reports through callbacks, so the event blocks the test until one of them
            // has stored the result.
            ManualResetEvent done = new ManualResetEvent(false);
            // The same action is passed as both callbacks, so success and failure alike set the
            // event; the result's success flag tells them apart.
            Action<HashUtils.ChecksumResult> end = r =>
            {
                result = r;
                done.Set();
            };
            if (folder == null)
                ComplianceChecks.performeChecksumCheck(end, end);
            else
                ComplianceChecks.performeChecksumCheck(folder, end, end);
            // Waits at most 60 seconds, so a callback that never fires fails the test instead of
            // hanging the run.
            Assert.True(done.WaitOne(60000));
            return result;
        }
    }

    [Collection("Engine")]
    public class EventLogTests
    {
        [Fact]
        public void LoggedEventIsPostedToTheServer()
        {
            using (LocalHttpServer server = new LocalHttpServer((request, body) => Tuple.Create(200, "{\"status\":\"OK\"}")))
            {
                useCabinet(server.Url);
                // The log is saved before the sender starts, so it must be picked up from what is
                // already queued.
                LogHelper.saveAuditLogEvent(EventLog.LogType.SECURITY, EventLog.LogCode.APP_START, "APP STARTED");

                EventLogSender.instance.start();
                try
                {
                    // Polls for up to 10 seconds because posting happens in the sender's own loop,
                    // not in this call.
                    Assert.True(SpinWait.SpinUntil(() => sentLog(server) != null, 10000));
                }
                finally
                {
                    // Stopping in finally keeps the sender from running on into later tests even
                    // when the wait fails.
                    EventLogSender.instance.stop();
                }

                string request = sentLog(server);
                // The path carries the token set by useCabinet; the JSON body is cut from the
                // first brace of the captured request text.
                Assert.StartsWith("POST /device/send_logs/token-1/", request);
                JObject sent = JObject.Parse(request.Substring(request.IndexOf('{')));
                Assert.Equal("SN-1", (string)sent["serial_number"]);
                JToken log = Assert.Single(sent["logs"]);
                Assert.Equal(Cabinet.model.currentIdLog.Value, (int)log["id_log"]);
                Assert.Equal("SECURITY", (string)log["type"]);
                // The code is sent as its display text, "Application Start" for APP_START, not as
                // the enum name.
                Assert.Equal("Application Start", (string)log["code"]);
                Assert.Equal("APP STARTED", (string)log["description"]);
            }
        }

        [Fact]
        public void LogTheServerRejectsIsSentAgain()
        {
            int posts = 0;
            // Thanks to && short-circuiting, posts counts only bodies containing DOOR OPEN; the
            // first two of these get 500 and later ones get 200.
            using (LocalHttpServer server = new LocalHttpServer((request, body) =>
                Tuple.Create(body.Contains("DOOR OPEN") && ++posts <= 2 ? 500 : 200, "{\"status\":\"OK\"}")))
            {
                useCabinet(server.Url);
                LogHelper.saveAuditLogEvent(EventLog.LogType.SECURITY, EventLog.LogCode.DOOR_OPEN, "DOOR OPEN");

                EventLogSender.instance.start();
                try
                {
                    // A third DOOR OPEN post means the rejected log was sent again after each 500;
                    // the handler increments posts on the server's thread, hence Volatile.Read.
                    Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref posts) >= 3, 20000));
                }
                finally
                {
                    EventLogSender.instance.stop();
                }
            }
        }

        /// <summary>
        /// The post of the APP STARTED log (logs queued by other tests may come first).
        /// </summary>
        private static string sentLog(LocalHttpServer server)
        {
            // The server adds requests from its own thread, so the list is read under its lock.
            lock (server.Requests)
                return server.Requests.FirstOrDefault(request => request.Contains("APP STARTED"));
        }

        [Fact]
        public void LogsTakeTheNextIdsAndAreListedByTypeNewestFirst()
        {
            // The sender is never started here, so the URL only configures the network.
            useCabinet("http://127.0.0.1:9/");
            // Each new log takes the next id: the two cash-ins get lastId + 1 and + 2, the voucher
            // + 3, the printer error + 4.
            int lastId = Cabinet.model.currentIdLog.Value;

            LogHelper.addBillValidatorCashInLog(500, false);
            LogHelper.addBillValidatorCashInLog(500, true);
            LogHelper.addVoucherStackedLog(1250);
            LogHelper.savePrinterErrorLog("PAPER OUT");

            EventLog[] cash = Cabinet.eventLogs.getEventLogs(EventLog.LogType.CASH, 10, 0, false);
            Assert.Equal(new long[] { lastId + 2, lastId + 1 }, cash.Select(log => log.id_log));
            Assert.Equal(EventLog.LogCode.CASH_IN, cash[0].code);
            Assert.Equal(2, Cabinet.eventLogs.eventLogsCountForType(EventLog.LogType.CASH));
            // One log after skipping one gives only the older cash-in, lastId + 1.
            Assert.Equal(lastId + 1, Cabinet.eventLogs.getEventLogs(EventLog.LogType.CASH, 1, 1, false).Single().id_log);
            Assert.Equal(lastId + 3, Cabinet.eventLogs.listVoucherAuditLogs().Single().id_log);
            // The printer error is filed under TICKET_PRINTER with code PRINTER_TILT, whatever
            // text it carries.
            Assert.Equal(EventLog.LogCode.PRINTER_TILT, Cabinet.eventLogs.getEventLogs(EventLog.LogType.TICKET_PRINTER, 10, 0, false).Single().code);
        }

        /// <summary>
        /// The parts of the cabinet that logging and sending use: a storage of its own, the model,
        /// the event logs and the network pointed at serverUrl.
        /// </summary>
        private static void useCabinet(string serverUrl)
        {
            FileStorage storage = new FileStorage();
            // A new folder per call means every test starts with an empty storage file.
            storage.initialize(null, new FileStorage.FileStorageConfig { file = Path.Combine(TestRun.NewFolder(), "storage.dat") });
            storage.open();
            Cabinet.HAL = new SimpleCabinetHAL { storage = storage };
            Cabinet.model = new CabinetModel { comm_token = "token-1", session_token = "token-1" };
            Cabinet.model.serial_number.Value = "SN-1";
            Cabinet.eventLogs = new EventLogs();
            Cabinet.network = new CabinetNetwork(NetworkManager.AddToScene());
            Cabinet.network.configure();
            Cabinet.network.changeServerUrl(serverUrl.TrimEnd('/'));
            // Marks the network available so the sender attempts its posts.
            Cabinet.network.networkManager.isNetworkAvailable = true;
        }
    }
}
