/*
 * Tests the hardware abstraction layer built from a profile, the persistence classes that write
 * through the static storage it sets, the file-backed secure storage on its own, the ticket
 * printer's status kinds and one network call. Storage tests make a file in a fresh folder with
 * NewStorage and reopen it with OpenStorage, so a value read back must have come from disk and not
 * from the object that wrote it. HAL tests hold the simulator socket for their whole run and
 * dispose the HAL in finally. The persistence test puts the shared static storage back to null
 * when it ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using com.telbeno.cabinet.io.Persistence;
using com.telbeno.cabinet.storage;
using com.telbeno.common.battery;
using com.telbeno.common.billacceptor;
using com.telbeno.common.clock;
using com.telbeno.common.events;
using com.telbeno.common.hal;
using com.telbeno.common.io;
using com.telbeno.common.light;
using com.telbeno.common.meters;
using com.telbeno.common.network;
using com.telbeno.common.storage;
using com.telbeno.common.touchbar;
using com.telbeno.hardware;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Terminal.Tests
{
    /// <summary>
    /// The cabinet's HAL, and the persistence that shares its storage (a static), one test at a time
    /// with the other users of the simulator's ports. A socket on 127.0.0.1:6969 stands for the
    /// hardware simulator: with nothing there, the simulator classes fail on their second send.
    /// </summary>
    [Collection("Simulator ports")]
    public class CabinetHALTests
    {
        [Fact]
        public void SimulatorProfileBuildsEverySlot()
        {
            SimpleCabinetHAL hal = new SimpleCabinetHAL();
            // The using without braces covers the whole try/finally, so the socket stays bound
            // until after the HAL is disposed.
            using (new UdpClient(new IPEndPoint(IPAddress.Loopback, 6969)))
            try
            {
                // initialize returns the names of the slots it could not fill; with no override it
                // builds the simulator profile as it is.
                List<string> failed = hal.initialize(new IOEventManager(), "simulator", null);

                Assert.Empty(failed);
                Assert.IsType<BillAcceptorSimulator>(hal.billacceptor);
                Assert.IsType<TicketPrinterSimulator>(hal.ticketprinter);
                Assert.IsType<DoorSimulator>(hal.doors);
                Assert.IsType<ButtonSimulator>(hal.buttons);
                Assert.IsType<LightSimulator>(hal.lights);
                Assert.IsType<EventSimulator>(hal.events);
                Assert.IsType<MockClock>(hal.clock);
                Assert.IsType<MockBattery>(hal.battery);
                Assert.IsType<FileStorage>(hal.storage);
                Assert.IsType<DummyPatternLight>(hal.patternlights);
                Assert.IsType<DummyErrorTouchBar>(hal.touchbar);
                Assert.Equal(BatteryStatus.CORRECT, hal.battery.getBatteryStatus(1));
                // Initializing the HAL also makes its storage the static one the
                // NVRAM-and-registry persistence uses.
                Assert.Same(hal.storage, PersistedInNVRAMandRegistry.storage);
            }
            finally
            {
                hal.dispose();
            }
        }

        [Fact]
        public void ASlotThatCannotStartGetsItsFallbackAndWithoutOneIsReported()
        {
            SimpleCabinetHAL hal = new SimpleCabinetHAL();
            SimpleCabinetHAL.HALOverride halOverride = new SimpleCabinetHAL.HALOverride();
            // The bill acceptor's class does not exist but it names a fallback type; the clock's
            // class does not exist and it has none.
            halOverride.devices["billacceptor"] = new HALInterfaceConfig { clazz = "No.Such.BillAcceptor", fallback = typeof(DummyErrorBillAcceptor).FullName, parameters = new JObject() };
            halOverride.devices["clock"] = new HALInterfaceConfig { clazz = "No.Such.Clock", parameters = new JObject() };
            IOEventManager events = new IOEventManager();
            List<IOEvent> received = new List<IOEvent>();
            // Events are queued, so the callback sees them only when ProcessEvents runs below.
            events.registerCallback(received.Add);
            using (new UdpClient(new IPEndPoint(IPAddress.Loopback, 6969)))
            try
            {
                List<string> failed = hal.initialize(events, "simulator", halOverride);
                events.ProcessEvents();

                // Only the slot with no fallback is reported, and it is left null; the bill
                // acceptor quietly gets its fallback, which reports an ERROR status.
                Assert.Equal(new[] { "clock" }, failed);
                Assert.Null(hal.clock);
                Assert.IsType<DummyErrorBillAcceptor>(hal.billacceptor);
                Assert.Contains(received, e => e.EventType == IOEventType.BILLACCEPTOR_STATUS_CHANGED && (BillAcceptorStatus)e.Data == BillAcceptorStatus.ERROR);
                Assert.True(hal.billacceptor.status().isError());
                // An unknown profile name makes initialize throw FileNotFoundException.
                Assert.Throws<FileNotFoundException>(() => new SimpleCabinetHAL().initialize(events, "no-such-profile", null));
            }
            finally
            {
                hal.dispose();
            }
        }

        [Fact]
        public void EachPersistenceFamilyReadsBackThroughANewObject()
        {
            FileStorage storage = CabinetStorageTests.NewStorage(out string file);
            // The NVRAM-and-registry classes write through this static, so it must be set before
            // any of them is created.
            PersistedInNVRAMandRegistry.storage = storage;
            // A fresh suffix keeps this run's names apart from values that earlier runs left
            // behind.
            string run = Guid.NewGuid().ToString("N");

            // An unset integer reads as its default, 100 here.
            Assert.Equal(100, new PersistedInRegistryInteger("skew " + run, 100).Value);
            new PersistedInRegistryString("string " + run).Value = "lab";
            new PersistedInRegistryBool("bool " + run).Value = true;
            new PersistedInRegistryInteger("int " + run).Value = -7;
            new PersistedInRegistryFloat("float " + run, 1f).Value = 0.25f;
            new PersistedInRegistryList<string>("list " + run).Value = new List<string> { "xr", "ct" };
            new PersistedInPilotSettingsRegistryString("profile " + run, true).Value = "simulator";
            new PersistedInPilotSettingsRegistryBoolean("mouse " + run, false, false).Value = true;
            new PersistedInPilotSettingsHardwareRegistryObject<SimpleCabinetHAL.HALOverride>("hal " + run).Value = new SimpleCabinetHAL.HALOverride { devices = { ["clock"] = new HALInterfaceConfig { clazz = "C" } } };
            new PersistedInNVRAMandRegistryString("serial " + run, GlobalDefs.AES_ADDRESS_SITE_SERIAL_NUMBER).Value = "SN-1";
            new PersistedInNVRAMandRegistryBool("confirmed " + run, GlobalDefs.AES_ADDRESS_TOKEN_BILLCOLLECTED_IN_SERVER).ThreadSafeValue = true;
            new PersistedInNVRAMandRegistryLong("voucher " + run, GlobalDefs.AES_ADDRESS_BILL_SEQUENCE).Value = 9000000001L;
            new PersistedInNVRAMandRegistryObject<List<int>>("summary " + run, GlobalDefs.AES_KEY_CACHED_PLAY_SUMMARY).Value = new List<int> { 500, 1500 };

            // Each read uses a new object, so the values must come from where they were stored,
            // not from the writer.
            Assert.Equal("lab", new PersistedInRegistryString("string " + run).Value);
            Assert.True(new PersistedInRegistryBool("bool " + run).Value);
            // The stored -7 wins over the default 3 given here.
            Assert.Equal(-7, new PersistedInRegistryInteger("int " + run, 3).Value);
            Assert.Equal(0.25f, new PersistedInRegistryFloat("float " + run, 1f).Value);
            Assert.Equal(new[] { "xr", "ct" }, new PersistedInRegistryList<string>("list " + run).Value);
            // A list that was never written reads as empty.
            Assert.Empty(new PersistedInRegistryList<string>("none " + run).Value);
            Assert.Equal("simulator", new PersistedInPilotSettingsRegistryString("profile " + run, true).Value);
            Assert.True(new PersistedInPilotSettingsRegistryBoolean("mouse " + run, false, false).Value);
            Assert.False(new PersistedInPilotSettingsRegistryBoolean("mouse " + run, false, true).Value);
            Assert.Equal("C", new PersistedInPilotSettingsHardwareRegistryObject<SimpleCabinetHAL.HALOverride>("hal " + run).Value.devices["clock"].clazz);
            Assert.Equal("SN-1", new PersistedInNVRAMandRegistryString("serial " + run, GlobalDefs.AES_ADDRESS_SITE_SERIAL_NUMBER).Value);
            Assert.True(new PersistedInNVRAMandRegistryBool("confirmed " + run, GlobalDefs.AES_ADDRESS_TOKEN_BILLCOLLECTED_IN_SERVER).ThreadSafeValue);
            // TryGetValue returns true and the value for a stored long, and false for one never
            // written.
            Assert.True(new PersistedInNVRAMandRegistryLong("voucher " + run, GlobalDefs.AES_ADDRESS_BILL_SEQUENCE).TryGetValue(out long voucher));
            Assert.Equal(9000000001L, voucher);
            Assert.False(new PersistedInNVRAMandRegistryLong("unset " + run, GlobalDefs.AES_ADDRESS_JACKPOT_SEQUENCE).TryGetValue(out _));
            Assert.Equal(new[] { 500, 1500 }, new PersistedInNVRAMandRegistryObject<List<int>>("summary " + run, GlobalDefs.AES_KEY_CACHED_PLAY_SUMMARY).Value);

            // Reopening the file shows that three of the values written through GlobalDefs
            // addresses reached storage under STORAGE_PATH with these SecureStorageKey names.
            FileStorage reopened = CabinetStorageTests.OpenStorage(file);
            Assert.Equal("SN-1", reopened.get<string>(PersistedInNVRAMandRegistry.STORAGE_PATH, SecureStorageKey.SERIAL));
            Assert.Equal(9000000001L, reopened.get<long>(PersistedInNVRAMandRegistry.STORAGE_PATH, SecureStorageKey.NEXT_VOUCHER_TOKEN));
            Assert.True(reopened.get<bool>(PersistedInNVRAMandRegistry.STORAGE_PATH, SecureStorageKey.TICKET_CONFIRMED_IN_SERVER));
            PersistedInNVRAMandRegistry.storage = null;
        }
    }

    public class CabinetStorageTests
    {
        /// <summary>
        /// Each call gets a new test-run folder, so a test never reads another test's file.
        /// </summary>
        internal static FileStorage NewStorage(out string file)
        {
            file = Path.Combine(TestRun.NewFolder(), "securestorage.dat");
            return OpenStorage(file);
        }

        /// <summary>
        /// Initialize with the file path, then open; the storage is returned already open.
        /// </summary>
        internal static FileStorage OpenStorage(string file)
        {
            FileStorage storage = new FileStorage();
            storage.initialize(new IOEventManager(), new FileStorage.FileStorageConfig { file = file });
            storage.open();
            return storage;
        }

        [Fact]
        public void ValuesAndCircularListsSurviveCloseAndOpen()
        {
            FileStorage storage = NewStorage(out string file);
            storage.set("CABINET", SecureStorageKey.SERIAL, "SN-7");
            // Incrementing from nothing by 2 stores 2, so the +1 after reopening returns 3.
            storage.increment("COMMON", SecureStorageKey.POWER_ON, 2);
            // Four entries go into a circular list of size 3, so after reopening p1 is gone and
            // p2, p3, p4 read back oldest first, with index 0 and a count of 3.
            foreach (string play in new[] { "p1", "p2", "p3", "p4" })
                storage.setCircular("LOG", SecureStorageKey.AUDITLOG_PLAYS, play, 3);
            storage.dispose();

            FileStorage reopened = OpenStorage(file);

            Assert.False(reopened.isCorrupted());
            Assert.Equal("SN-7", reopened.get<string>("CABINET", SecureStorageKey.SERIAL));
            Assert.Equal(3L, reopened.increment("COMMON", SecureStorageKey.POWER_ON, 1));
            Assert.Equal(new[] { "p2", "p3", "p4" }, reopened.getAllCircular("LOG", SecureStorageKey.AUDITLOG_PLAYS, 3));
            Assert.Equal(0, reopened.currentCircularIndex("LOG", SecureStorageKey.AUDITLOG_PLAYS));
            Assert.Equal(3, reopened.countCircular("LOG", SecureStorageKey.AUDITLOG_PLAYS, 3));
            // Clearing one key and opening the file again shows the clear reached disk.
            reopened.clear<string>("CABINET", SecureStorageKey.SERIAL);
            Assert.Null(OpenStorage(file).get<string>("CABINET", SecureStorageKey.SERIAL));
        }

        [Fact]
        public void ADamagedFileReadsAsCorruptedAndIsNotResetByAWrite()
        {
            FileStorage storage = NewStorage(out string file);
            storage.set("COMMON", SecureStorageKey.CREDITS, 500L);
            // The file's text is edited behind the storage's back, changing the stored 500 to 900.
            File.WriteAllText(file, File.ReadAllText(file).Replace("500", "900"));
            string damaged = File.ReadAllText(file);

            FileStorage reopened = OpenStorage(file);

            // The edited file must read as corrupted: reads give 0 and a write throws
            // SecurityException.
            Assert.True(reopened.isCorrupted());
            Assert.Equal(0L, reopened.get<long>("COMMON", SecureStorageKey.CREDITS));
            Assert.Throws<SecurityException>(() => reopened.set("COMMON", SecureStorageKey.CREDITS, 1L));
            // The failed write must leave the damaged file byte for byte as it was.
            Assert.Equal(damaged, File.ReadAllText(file));
            // clear() with no arguments resets the file, so a fresh open no longer reports
            // corruption.
            reopened.clear();
            Assert.False(OpenStorage(file).isCorrupted());
        }

        [Fact]
        public void AMeterIncrementLandsInStorage()
        {
            FileStorage storage = NewStorage(out string file);
            IMeterAPI meters = new CommonMeter();
            // The meter reads and writes through the storage given here, which is why a second
            // meter on the reopened file sees the counts.
            meters.initialize(storage);

            meters.incrementMeterValue(SecureStorageKey.TOTAL_PRINT_COUNT_TOTAL);
            meters.increaseGameMeter("xr", "1", SecureStorageKey.GAME_METER_COUNT_PLAYED);

            FileStorage reopened = OpenStorage(file);
            IMeterAPI reread = new CommonMeter();
            reread.initialize(reopened);
            Assert.Equal(1L, reread.getMeterValue(SecureStorageKey.TOTAL_PRINT_COUNT_TOTAL));
            Assert.Equal(1L, reread.getGameMeter("xr", "1", SecureStorageKey.GAME_METER_COUNT_PLAYED));
            // getGames maps each game name to the list of ids that have game meters, here "xr" to
            // "1".
            Assert.Equal(new[] { "1" }, reread.getGames()["xr"]);
        }
    }

    public class TicketPrinterStatusTests
    {
        [Fact]
        public void HardSoftAndIntermediateStates()
        {
            // Sorts a status type into "hard", "soft" or "none", with hard checked first because
            // isSoftOrHardError is also true for hard errors; for example PAPER_LOW is not hard
            // but soft-or-hard, giving "soft".
            Func<TicketPrinterStatusType, string> kind = type =>
            {
                TicketPrinterStatus status = new TicketPrinterStatus(type);
                return (status.isHardError() ? "hard" : status.isSoftOrHardError() ? "soft" : "none") + (status.isIntermediateState() ? "+intermediate" : "");
            };

            // A status made with no arguments is expected to hold a type that is neither an error
            // nor intermediate.
            Assert.Equal("none", kind(new TicketPrinterStatus().type));
            Assert.Equal("none", kind(TicketPrinterStatusType.BUSY));
            Assert.Equal("soft", kind(TicketPrinterStatusType.PAPER_LOW));
            Assert.Equal("hard", kind(TicketPrinterStatusType.PaperOut));
            Assert.Equal("hard", kind(TicketPrinterStatusType.JAM));
            Assert.Equal("hard", kind(TicketPrinterStatusType.ERROR_GENERIC));
            Assert.Equal("hard", kind(TicketPrinterStatusType.NotAvailable));
            Assert.Equal("none+intermediate", kind(TicketPrinterStatusType.SEARCHING));
            Assert.Equal("none+intermediate", kind(TicketPrinterStatusType.NOT_READY));
        }
    }

    [Collection("Engine")]
    public class CabinetCallTests
    {
        [Fact]
        public void CabinetFormMakesOneAttemptWhenItAsksForNoneAndPostsTheBody()
        {
            // Every request gets status 500 with body "down", so a retrying caller would send more
            // than once.
            using (LocalHttpServer server = new LocalHttpServer((request, body) => Tuple.Create(500, "down")))
            {
                NetworkManager.RequestResponse answer = null;
                NetworkManager network = HostUpdate.NetworkManagerWithRoute(server, "bill_inserted", RequestMethod.POST, "/bill/{comm_token}/{value}", response => answer = response);

                // The path parameters fill the route's template, giving /bill/t1/500, and the
                // dictionary body is posted; maxTransportAttempts is 0.
                network.CALL<Response>("server", "bill_inserted", pathParameters: new Dictionary<string, string> { { "comm_token", "t1" }, { "value", "500" } },
                    body: new Dictionary<string, string> { { "guid", "g-1" } }, maxTransportAttempts: 0, timeoutTime: 9800, expireTime: 9800);
                // Engine.Run pumps until the callback has stored an answer or 10 seconds pass.
                Assert.True(Engine.Run(() => answer != null, TimeSpan.FromSeconds(10)));

                // Exactly one request despite the 500, and the answer carries that code.
                Assert.Equal(1, server.RequestCount);
                Assert.StartsWith("POST /bill/t1/500 ", server.Requests[0]);
                Assert.Contains("g-1", server.Requests[0]);
                Assert.Equal(500L, answer.code);
                // The network object is destroyed so it does not outlive the test.
                UnityEngine.Object.Destroy(network.gameObject);
            }
        }
    }
}
