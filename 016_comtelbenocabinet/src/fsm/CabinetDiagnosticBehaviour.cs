/*
 * Runs the start-up checks that come before activation. On entry it starts a checksum check whose
 * result callbacks dispatch game events, and OnGameEvent picks those events up: success records
 * the checksum and version and brings up the hardware, while failure hands the expected and actual
 * checksums to the invalid-checksum path. Hardware start-up runs through HAL, clock, device logs,
 * secure storage, meters, network and the background senders in a fixed order, and most outcomes
 * reach the game as GAME_START_HAL_SUCCEEDED, GAME_START_HAL_ERROR or GAME_START_FATAL_ERROR. The
 * switch to ACTIVATION waits for a game event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using com.telbeno.cabinet.compliance;
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.log;

using com.telbeno.common.clock;
using com.telbeno.common.fsm;
using com.telbeno.common.log;
using com.telbeno.common.storage;
using com.telbeno.common.utils;

namespace com.telbeno.cabinet.fsm
{
    class CabinetDiagnosticBehaviour : FSMStateBehaviour<CabinetState, CabinetStateEvent>
    {
        static readonly ILog logger = LoggerFactory.getLogger(typeof(CabinetDiagnosticBehaviour));


        public override CabinetState runInState { get => CabinetState.DIAGNOSTIC; }

        DateTime today { get; set; }
        string printerlog { get; set; }


        public override void OnStateEnter()
        {

            // Registered before the checksum check starts, so the result events dispatched from
            // its callbacks reach OnGameEvent.
            Cabinet.gameEvents.registerCallback(OnGameEvent);

            ComplianceChecks.performeChecksumCheck(
                checksumresult =>
                {
                    Cabinet.gameEvents.dispatch(GameEventType.GAME_CHECKSUM_SUCCESS, checksumresult);
                },
                checksumresult =>
                {
                    Cabinet.gameEvents.dispatch(GameEventType.GAME_CHECKSUM_FAILED, checksumresult);
                }
            );

        }

        void OnGameEvent(GameEvent gameEvent)
        {
            switch (gameEvent.EventType)
            {
                case GameEventType.GAME_CHECKSUM_SUCCESS:

                    logger.DEBUG(LogCategory.CABINET, "RESET");
                    HashUtils.ChecksumResult result = (HashUtils.ChecksumResult)gameEvent.Data;
                    // The file checksum is stored on both outcomes, so the model holds the
                    // computed value even when the check failed.
                    Cabinet.model.currentChecksum = result.fileGlobalChecksum;


                    Cabinet.persister.save("Version", Application.version);
                    Cabinet.persister.save("Last Checksum Success", Application.version);
                    LogHelper.saveHistoricalLog("CHECKSUM OK - Application Directory Consistent");

                    InitializeHardware();

                    break;
                case GameEventType.GAME_CHECKSUM_FAILED:
                    result = (HashUtils.ChecksumResult)gameEvent.Data;
                    Cabinet.model.currentChecksum = result.fileGlobalChecksum;
                    // Hardware is not initialized on this path.
                    ComplianceChecks.goToInvalidChecksumState(result.expectedGlobalChecksum, result.fileGlobalChecksum);
                    Cabinet.persister.save("Last Checksum Fail", Application.version);
                    LogHelper.saveHistoricalLog("CHECKSUM FAILED - Application Directory Inconsistent");

                    break;
                // The game asks for activation once it has seen the hardware come up.
                case GameEventType.CABINET_START_ACTIVATION:
                    Cabinet.FSM.Go(CabinetState.ACTIVATION);
                    break;
            }

        }



        void InitializeHardware()
        {
            List<string> result = null;
            try
            {
                // Without a profile nothing is initialized and the game receives a fatal error
                // naming the missing profile.
                if (string.IsNullOrEmpty(Cabinet.model.profile.Value))
                {
                    Cabinet.gameEvents.dispatch(GameEventType.GAME_START_FATAL_ERROR, "NO PROFILE SET UP");
                    return;
                }

                // The returned list is used as the names of devices that did not initialize; the
                // checks below remove the ones that can run on a dummy.
                result = Cabinet.HAL.initialize(Cabinet.ioEvents, Cabinet.model.profile.Value, Cabinet.model.halOverride.Value);
                // The clock is configured from the HAL clock right after HAL start, before the
                // device logs and stats that take that clock.
                GlobalClock.configure(Cabinet.ioEvents, Cabinet.HAL.clock, Cabinet.model.checkRTCClockSkewTimeInMillis.Value);
                logger.DEBUG(LogCategory.CABINET, "INITIALIZED");
                DeviceLogUtils.configureDeviceLog("printer", Cabinet.HAL.ticketprinter, Cabinet.HAL.clock);
                DeviceLogUtils.configureDeviceLog("billacceptor", Cabinet.HAL.billacceptor, Cabinet.HAL.clock);
                LogHelper.initializeHistoricalLog();
                if (Cabinet.model.debugStatsEnabled.Value)
                {
                    StatsLog.initialize(Cabinet.HAL.clock, Cabinet.model.debugStatsIntervalMilisseconds.Value);
                }
                Cabinet.HAL.reset();


                //BIG HACK!
                if (result != null && result.Contains("lights"))
                {
                    result.Remove("lights");
                    Cabinet.HAL.lights = new com.telbeno.common.light.DummyErrorLight();
                }

                // Pattern lights also get a dummy when the HAL leaves the device null, even if the
                // name is not in the list.
                if ((result != null && result.Contains("patternlights")) || Cabinet.HAL.patternlights == null)
                {
                    result.Remove("patternlights");
                    Cabinet.HAL.patternlights = new com.telbeno.common.light.DummyPatternLight();
                }

                if (result != null && result.Contains("touchbar"))
                {
                    result.Remove("touchbar");
                    Cabinet.HAL.touchbar = new com.telbeno.common.touchbar.DummyErrorTouchBar();
                }



                // Any other name left means a required device failed: the method logs and returns
                // before storage, meters and network are touched, and no start event is sent to
                // the game.
                if (result.Count > 0)
                {
                   logger.ERROR(LogCategory.CABINET, "HAL FAILED: some devices could not be initialized");
                   return;
                }

                //need to open after HAL so we get the information of what error is
                Cabinet.HAL.storage.open();
                if (Cabinet.HAL.storage.isCorrupted())
                {
                    // Storage already marked corrupted stops start-up here; the exception goes to
                    // the SecurityException handler below.
                    throw new SecurityException("STORAGE ALREADY CORRUPTED", null, false);
                }
                Cabinet.ramManager.initialize(Cabinet.HAL.storage, new com.telbeno.common.meters.CommonMeter());

                // Meters are zeroed only on the first start; setting the flag keeps the stored
                // meter values on every later start.
                if ( !Cabinet.model.metersInitialized.Value) {

                   //zeroing all ram memory for meters
                   Cabinet.ramManager.clearMeters();
                   Cabinet.model.metersInitialized.Value = true;
                }
              

                CabinetUtils.updateRegistryApplicationData();


                Cursor.visible = Cabinet.model.mouseVisible.Value;

                // Network pieces are configured before the sender services below are started.
                Cabinet.network.configure();
                Cabinet.networkPoll.configure();
                Cabinet.networkCallbacks.configure();
              

                //HERE STARTS THE SENDER SERVICES
                var eventLogDispatcher = EventLogSender.instance;
                eventLogDispatcher.start();


                var tiltDispatcher = GameTiltStatusSender.instance;
                tiltDispatcher.start();



                var metersDispatcher = MetersSender.instance;
                metersDispatcher.start();


                var billFlow = BillAcceptorFlow.instance;
                billFlow.start();

                var printerReset = PrinterAutoReset.instance;
                printerReset.start();

                var sysInfoLogger = SystemInfoLogger.instance;
                sysInfoLogger.start();




                // The audit and historical entries are written only after all services have
                // started.
                LogHelper.saveAuditLogEvent(EventLog.LogType.SECURITY, EventLog.LogCode.APP_START, "APP STARTED - VERSION " + Application.version);
                LogHelper.saveHistoricalLog("GAMETERMINAL STARTED");

                Cabinet.hardwareControl.initHardware();

                Cabinet.gameEvents.dispatch(GameEventType.GAME_START_HAL_SUCCEEDED);
                Cabinet.HAL.isHardwareInitialized = true;

                // The touch bar controller is attached only when a touch bar exists and reports
                // itself enabled; this can be the dummy assigned above.
                if (Cabinet.HAL.touchbar != null && Cabinet.HAL.touchbar.isEnabled())
                {
                    CabinetTouchBarController.Instance.configure(Cabinet.ioEvents);
                }

            }
            catch (SecurityException ex)
            {
                // Only the storage and hardware types are handled; both mark secure storage
                // corrupted with a reason and screen text, and any other type ends here with no
                // log or event.
                switch (ex.type)
                {
                    case SecurityExceptionType.SECURE_STORAGE_ERROR:
                        logger.EXCEPTION(LogCategory.CABINET, ex, "SECURE STORAGE FAILED: ");
                        ComplianceChecks.markSecureStorageAsCorrupted("STORAGE INITIALIZATION", "Persistent Memory Not Compliant");

                        break;
                    case SecurityExceptionType.HARDWARE_ERROR:
                        logger.EXCEPTION(LogCategory.CABINET, ex, "HARDWARE CHECK FAILED: ");
                        ComplianceChecks.markSecureStorageAsCorrupted("HARDWARE CHECK", ex.screenMessage);
                        break;
                }

            }
            catch (Exception ex)
            {
                logger.EXCEPTION(LogCategory.CABINET, ex, "HAL FAILED");
                // The game receives the device list as it stood; it is null if HAL.initialize
                // itself threw.
                Cabinet.gameEvents.dispatch(GameEventType.GAME_START_HAL_ERROR, result);
            }

        }




        /// <summary>
        /// Compares the disk serial with the one stored in the model, only for an enrolled cabinet;
        /// an empty value on either side counts as a mismatch and throws a HARDWARE_ERROR
        /// SecurityException whose screenMessage is the text the HARDWARE_ERROR case in
        /// InitializeHardware passes on.
        /// </summary>
        void verifyHarddiskHardwareSerial()
        {
            string serial = SystemUtil.getHardDiskSerial();
            logger.DEBUG(LogCategory.CABINET, "CURRENT HD SERIAL => " + serial);
            if (Cabinet.model.enrolled.Value)
            {
                string serialReg = Cabinet.model.harddiskManufacturerSerial.Value;
                if (!string.IsNullOrEmpty(serial) && !string.IsNullOrEmpty(serialReg) && serial.Equals(serialReg))
                {
                    logger.DEBUG(LogCategory.CABINET, "REGISTRY SERIAL AND HARDWARE SERIAL MATCH");
                }
                else
                {
                    logger.ERROR(LogCategory.CABINET, "REGISTRY SERIAL AND HARDWARE SERIAL DONT MATCH!!!!");
                    throw new SecurityException("REGISTRY SERIAL AND HARDWARE SERIAL DONT MATCH!!!!", null, false)
                    {
                        type = SecurityExceptionType.HARDWARE_ERROR,
                        screenMessage = "HARDDISK NOT COMPLIANT"
                    };
                }
            }
        }


        /// <summary>
        /// Stops the device logging that InitializeHardware configured for the printer and bill
        /// acceptor.
        /// </summary>
        public void OnDestroy()
        {
            DeviceLogUtils.StopAllDevicesLogging();
        }
    }
}
