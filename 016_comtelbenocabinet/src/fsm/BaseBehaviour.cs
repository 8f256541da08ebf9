/*
 * Collects the handlers shared by all cabinet state behaviours: it turns server, HTTP and offline
 * failures into a disable reason and a move to CABINET_DISABLED, reacts to bill acceptor and
 * printer IO events, and processes server state events for bill and voucher cash-in, site and
 * session notices, and remote terminal commands. Concrete states pass their incoming events to the
 * handleCommon... methods and to handleBillAcceptorCashinExit. The handlers change the global
 * Cabinet status and model and forward results to the game through gameFSM or gameEvents. A
 * cash-in is tracked through Cabinet.model.currentBillState, whose status moves to ACCEPTED,
 * STACKED or RETURNED. It is also tracked through the CASHIN hardware context, which BILL_INSERTED
 * enters and which the success, rejection and failed-stacking paths exit.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using com.telbeno.cabinet.context;
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.log;
using com.telbeno.cabinet.model;
using com.telbeno.cabinet.network;
using com.telbeno.common.clock;
using com.telbeno.common.fsm;
using com.telbeno.common.io;
using com.telbeno.common.log;
using com.telbeno.common.model;
using com.telbeno.common.utils;
using Newtonsoft.Json.Linq;
using UnityEngine;
using ILog = com.telbeno.common.log.ILog;
using com.telbeno.cabinet.compliance;
using com.telbeno.common.network;
using com.telbeno.cabinet.thread;

namespace com.telbeno.cabinet.fsm
{
    /// <summary>
    /// The inherited runInState is stored in each disable reason, so the reason records which
    /// concrete state raised it.
    /// </summary>
    public abstract class BaseBehaviour : FSMStateBehaviour<CabinetState, CabinetStateEvent>
    {
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(BaseBehaviour));
        private bool takingScreenshot;
        /// <summary>
        /// This field is static, so every behaviour instance shares it. It holds the cabinet FSM
        /// state that was current at the last bill acceptor status change, and it keeps the enum's
        /// default value until the first such event.
        /// </summary>
        private static CabinetState lastBillAcceptorEnabledState;

        /// <summary>
        /// A 401 becomes AUTHORIZATION_ERROR, which disableCabinet records even while offline. Any
        /// other code becomes GENERIC_HTTP_ERROR with the code and body in the message: code 500
        /// with data "x" gives "http error: 500 - x", and null data leaves a trailing " - ".
        /// </summary>
        protected void handleHttpError(NetworkManager.RequestResponse requestResponse)
        {
            if (requestResponse.code == 401)
            {
                disableCabinet(CabinetDisableReasonType.AUTHORIZATION_ERROR, "Unauthorized.  Please reconnect.");
            }
            else
            {
                disableCabinet(CabinetDisableReasonType.GENERIC_HTTP_ERROR,
                    string.Format("http error: {0}", requestResponse.code) + " - " +
                    requestResponse.data?.ToString());
            }
        }

        /// <summary>
        /// resp must be non-null. Only its Message is used, so ErrorDescription is dropped on this
        /// path.
        /// </summary>
        protected void disableCabinetWithReasonByMessage(Response resp)
        {
            disableCabinetWithReasonByMessage(resp.Message);
        }

        protected void disableCabinetWithReasonByMessage(string message)
        {
            logger.ERROR(LogCategory.CABINET_STATE, MethodBase.GetCurrentMethod().Name + " called with message \"" +
                                                    message + "\"!");

            // The cases compare exact, case-sensitive text. For example, "Location is Inactive"
            // maps to LOCATION_NOT_OPEN_ERROR, but "location is inactive" falls to the default
            // branch.
            switch (message)
            {
                case "Location not open":
                case "Location is Inactive":
                case "Location not found":
                    disableCabinet(CabinetDisableReasonType.LOCATION_NOT_OPEN_ERROR, message);
                    break;
                case "version_invalid":
                    disableCabinet(CabinetDisableReasonType.INVALID_VERSION, message);
                    break;
                default:
                    // This is a substring test, so any longer server text that contains the phrase
                    // maps to DEVICE_INACTIVE. A null message also reaches this line, and Contains
                    // then throws, so callers must pass a non-null message.
                    if (message.Contains("Edit this device on the portal"))
                    {
                        disableCabinet(CabinetDisableReasonType.DEVICE_INACTIVE, message);
                    }
                    else
                    {
                        logger.ERROR(LogCategory.CABINET_STATE, "Unknown error =>" + message);
                        disableCabinet(CabinetDisableReasonType.GENERIC_SERVER_ERROR, message);
                    }

                    break;
            }
        }

        protected void disableCabinet(CabinetDisableReasonType type, Response resp)
        {
            // An exact "Invalid Data." message overrides the caller's type with INVALID_DATA. It
            // also uses ErrorDescription rather than Message as the stored text.
            if (resp.Message == "Invalid Data.")
            {
                disableCabinet(CabinetDisableReasonType.INVALID_DATA, resp.ErrorDescription);
            }
            else
            {
                disableCabinet(type, resp.Message);
            }
        }

        public virtual void disableCabinet(CabinetDisableReasonType type, string message)
        {
            logger.ERROR(LogCategory.CABINET_STATE, "DISABLE REASON: ", message);

            if (type == CabinetDisableReasonType.LOCATION_NOT_OPEN_ERROR)
            {
                // This lobby request runs before the offline check, so the game leaves play on a
                // location error even when the reason itself is not recorded.
                Cabinet.gameFSM.DispatchEventInStates(GameEventType.GAME_REQUEST_LOBBY);
            }

            // While offline, any reason other than an authorization error leaves
            // currentDisabledReason unchanged, so the earlier reason is the one that is kept. The
            // state guard avoids re-entering CABINET_DISABLED when the cabinet is already there.
            if (Cabinet.status.Offline && type != CabinetDisableReasonType.AUTHORIZATION_ERROR)
            {
                if (!Cabinet.FSM.isInState(CabinetState.CABINET_DISABLED))
                {
                    Cabinet.FSM.Go(CabinetState.CABINET_DISABLED);
                }

                return;
            }

            // On this path Go runs without an isInState check, so an already disabled cabinet
            // transitions into CABINET_DISABLED again with the new reason.
            Cabinet.status.currentDisabledReason = new CabinetDisableReason(type, runInState, message);
            Cabinet.FSM.Go(CabinetState.CABINET_DISABLED);
        }

        public void handleCommonGameEvents(GameEvent gameEvent)
        {
            switch (gameEvent.EventType)
            {
                // A play request that arrives outside CABINET_ENABLED is answered with
                // GAME_GAMEPLAY_FORBIDDEN and the current balance rather than being ignored.
                case GameEventType.CABINET_CONSUME_TICKET:
                    if (!Cabinet.FSM.isInState(CabinetState.CABINET_ENABLED))
                    {
                        emitGamePlayForbidden("Cabinet is not enabled");
                    }

                    break;

                case GameEventType.CABINET_END_GAMEPLAY:
                    // Both flags are cleared together. The SITE_CLOSED handling later reads inGame
                    // to decide whether a jackpot lock can be confirmed automatically.
                    Cabinet.status.inGame = false;
                    Cabinet.status.playStarted = false;
                    break;
            }
        }

        public void handleCommonIOEvents(IOEvent ioEvent)
        {
            switch (ioEvent.EventType)
            {
                case IOEventType.BILL_INSERTED:
                    // This starts a cash-in. The CASHIN context entered here must be exited by
                    // getOutCashinBecauseOfRejection, cashinWasSuccessfull or one of the failed
                    // stacked-confirmation branches.
                    Cabinet.model.cashinStartTime = DateTime.Now;
                    Cabinet.hardwareControl.contextEnter(ControlContext.CASHIN);
                    Cabinet.gameFSM.DispatchEventInStates(GameEventType.GAME_STARTED_PROCESSING_BILL);
                    LogHelper.addBillOrVoucherInsertedLog();
                    break;

                case IOEventType.SECURE_STORAGE_CORRUPTED:
                    // For this event, ioEvent.Data must be a string, and the cast throws
                    // otherwise.
                    ComplianceChecks.markSecureStorageAsCorrupted((string)ioEvent.Data,
                        "Persistent Memory Not Compliant");
                    break;

                case IOEventType.BILLACCEPTOR_JAM:
                case IOEventType.BILLACCEPTOR_STACKING_PROBLEM:
                    GameTiltStatusSender.instance.sendTiltStatus();
                    break;

                case IOEventType.BILLACCEPTOR_STATUS_CHANGED:
                    // For this event, Data must be a boxed BillAcceptorStatus.
                    BillAcceptorStatus billAcceptorStatusChanged = (BillAcceptorStatus)ioEvent.Data;
                    switch (billAcceptorStatusChanged)
                    {
                        case BillAcceptorStatus.STACKING_PROBLEM:
                        case BillAcceptorStatus.DROP_CASSETTE_ALMOST_FULL:
                        case BillAcceptorStatus.JAM:
                        case BillAcceptorStatus.EXCEEDED_MAX_BILL:
                        case BillAcceptorStatus.INCOMPLETE_BILL_UNCONFIRMED:
                            // These error statuses are logged and reported as a tilt each time
                            // they occur, without checking lastBillAcceptorEnabledState.
                            LogHelper.addBillValidatorErrorLog(billAcceptorStatusChanged);
                            // There is a soft or hard error in the billacceptor OR tilt related to billacceptor. Send command to inform that.
                            GameTiltStatusSender.instance.sendTiltStatus();
                            break;

                        default:
                            // Any other status is audited and reported only when it is not one of
                            // the five listed statuses and the cabinet state differs from the one
                            // stored at the previous status change. For example, a first unlisted
                            // status in CABINET_ENABLED is reported, and a second one while still
                            // in CABINET_ENABLED is skipped.
                            if (!(billAcceptorStatusChanged == BillAcceptorStatus.DROP_CASSETTE_REMOVED ||
                                  billAcceptorStatusChanged == BillAcceptorStatus.DROP_CASSETTE_FULL ||
                                  billAcceptorStatusChanged == BillAcceptorStatus.BILLACCEPTOR_ENABLED ||
                                  billAcceptorStatusChanged == BillAcceptorStatus.BILLACCEPTOR_DISABLED ||
                                  billAcceptorStatusChanged == BillAcceptorStatus.POWER_UP ||
                                  lastBillAcceptorEnabledState == Cabinet.FSM.currentStateName))
                            {
                                LogHelper.saveBillValidatorAuditLog("BILLACCEPTOR " +
                                                                    Enum.GetName(typeof(BillAcceptorStatus),
                                                                        billAcceptorStatusChanged));
                                GameTiltStatusSender.instance.sendTiltStatus();
                            }

                            break;
                    }

                    // This assignment runs after every status-change event, including the error
                    // and listed statuses, so any of them resets the comparison used above.
                    lastBillAcceptorEnabledState =
                        Cabinet.FSM
                            .currentStateName; // lastBillAcceptorEnabledState is kept to avoid multiple updates with the same status
                    break;
                case IOEventType.BILLACCEPTOR_STACKED:
                    // Every stacked variant only marks the current bill state as STACKED.
                    // BILL_STACKED also logs its int amount as a cash-in metric.
                    stackedBillState();
                    break;
                case IOEventType.BILLACCEPTOR_BILLS_STACKED_WITH_POWER_DOWN:
                case IOEventType.BILLACCEPTOR_BILL_STACKED_WITH_POWER_DOWN:
                    logger.DEBUG(LogCategory.IO_BILL,
                        "Bill or voucher was stacked during power up");
                    stackedBillState();
                    break;

                case IOEventType.BILL_STACKED:
                    // For BILL_STACKED, Data must be a boxed int amount.
                    var billStacked = (int)ioEvent.Data;
                    stackedBillState();
                    updateBillStackedMetrics(billStacked);
                    break;
                case IOEventType.TICKET_PRINTED:
                    PrinterHelper.updateSuccessPrintStats();
                    break;
                case IOEventType.TICKET_PRINTER_ERROR:
                    // The failed-print stats are updated for every printer error. The historical
                    // log line is written only when the last printed ticket was a reprint.
                    PrinterHelper.updateFailedPrintStats((TicketPrinterStatus)ioEvent.Data);
                    var ticket = Cabinet.model.lastTicketPrinted.Value;
                    if (ticket.reprint)
                    {
                        LogHelper.saveHistoricalLog(string.Format("{0} TICKET {1}: ({2}",
                            ticket.reprint ? "FAILED TO REPRINT" : "FAILED TO PRINT", ticket.barcode,
                            MoneyUtils.centsToDollarString(ticket.amountInCents).ToUpper()));
                    }

                    break;
            }
        }

        private void stackedBillState()
        {
            var billState = Cabinet.model.currentBillState.Value;
            // A null bill state means no bill is being tracked, so a stacked event then changes
            // nothing.
            if (billState == null)
            {
                return;
            }

            billState.status = BillState.BillStateStatus.STACKED;
            // Assigning the same object back to Value runs the holder's setter after the status
            // was changed in place.
            Cabinet.model.currentBillState.Value = billState;
        }

        /// <summary>
        /// CASHIN_FAIL only asks the acceptor to return the bill, and the cash-in stays open.
        /// CASHIN_FINISHED_STACKED leaves cash-in without touching the bill state. A removed or
        /// rejected bill leaves cash-in and also marks the bill RETURNED.
        /// </summary>
        protected void handleBillAcceptorCashinExit(IOEvent ioEvent)
        {
            switch (ioEvent.EventType)
            {
                case IOEventType.CASHIN_FAIL:
                    Cabinet.HAL.billacceptor.returnBill();
                    break;
                case IOEventType.CASHIN_FINISHED_STACKED:
                    getOutCashinBecauseOfRejection();
                    break;
                case IOEventType.BILLACCEPTOR_BILL_REMOVED:
                case IOEventType.BILLACCEPTOR_BILL_REJECTED:
                    getOutCashinBecauseOfRejection();
                    markBillStateAsReturned();
                    break;
            }
        }

        /// <summary>
        /// This clears both cash-in timestamps, exits CASHIN and tells the game that bill
        /// processing is finished. It does not change currentBillState, so callers that need
        /// RETURNED call markBillStateAsReturned afterwards.
        /// </summary>
        private void getOutCashinBecauseOfRejection()
        {
            Cabinet.model.cashinStartTime = null;
            Cabinet.model.timestampFirstAttempConfirmBillVoucherStackedInServer = null;
            Cabinet.hardwareControl.contextExit(ControlContext.CASHIN);
            Cabinet.gameFSM.DispatchEventInStates(GameEventType.GAME_FINISHED_PROCESSING_BILL);
            LogHelper.addBillOrVoucherRejectedLog();
        }

        private void updateBillStackedMetrics(int amount)
        {
            LogHelper.addBillValidatorCashInLog(amount, true);
        }

        /// <summary>
        /// After the switch, checkForInvalidSessionErrors runs for every event. The one exception
        /// is the RESET_BUNDLE_GRAPHICS early return, which leaves the whole method before that
        /// check.
        /// </summary>
        protected void handleCommonStateEvents(CabinetStateEvent stateEvent)
        {
            switch (stateEvent.EventType)
            {
                case CabinetStateEventType.SEND_GAME_PIX_GET_BALANCE_RESPONSE_SUCCEDED:
                    var pixGetBalanceResponse = (PixGetBalanceAnswer)stateEvent.Data;
                    // The server's session cash becomes the credit meter value and is then
                    // forwarded to the game with the same number.
                    Cabinet.model.updateCredits(pixGetBalanceResponse.Session.Cash);
                    Cabinet.gameFSM.DispatchEventInStates(GameEventType.PIX_CREDITS_UPDATED,
                        pixGetBalanceResponse.Session.Cash);
                    break;
                case CabinetStateEventType.SEND_GAME_PIX_GET_BALANCE_RESPONSE_FAILED:
                    logger.DEBUG(LogCategory.BUSSINESS, "Pix get balance failed");
                    Cabinet.gameFSM.DispatchEventInStates(GameEventType.PIX_CREDITS_UPDATED_FAILED);
                    break;

                case CabinetStateEventType.REQUEST_SOFTWARE_COMMAND_NOTIFICATION:
                    var notif = (RequestSoftwareCommandNotification)stateEvent.Data;
                    if (notif.commandEnum == TerminalCommand.TAKE_METER_SNAPSHOT)
                    {
                        // Only an exact "DAILY" in data1 gives the DAILY reason. Any other value,
                        // null included, is sent as requested by the operator.
                        var reason = notif.data1 == "DAILY"
                            ? NDConst.MeterReason.DAILY
                            : NDConst.MeterReason.MANUALLY_REQUESTED_BY_OPERATOR;
                        MetersSender.instance.sendMeters(Cabinet.ramManager.Meters, reason);
                    }
                    else if (notif.commandEnum == TerminalCommand.UPLOAD_DEBUG_LOGS)
                    {
                        UploadLog.uploadLogs();
                    }
                    else if (notif.commandEnum == TerminalCommand.RESET_BUNDLE_GRAPHICS)
                    {
                        // A reset that is already pending makes repeated commands no-ops.
                        if (Cabinet.model.resetGraphicsRequested)
                        {
                            return;
                        }

                        // The reset is sent to the game at once only while the lobby is idle.
                        // Otherwise it is left pending through the flag, and the contexts are
                        // evaluated again.
                        if (Cabinet.hardwareControl.ContextOwner == ControlContext.LOBBY_IDLE)
                        {
                            Cabinet.gameEvents.dispatch(GameEventType.SERVER_RESET_BUNDLE_GRAPHICS);
                        }
                        else
                        {
                            Cabinet.model.resetGraphicsRequested = true;
                            Cabinet.hardwareControl.EvaluateContexts();
                        }
                    }
                    else if (notif.commandEnum == TerminalCommand.REACTIVATE_DEVICE)
                    {
                        reactivateDevice();
                    }
                    else if (notif.commandEnum == TerminalCommand.GAME_PLAY_RESULTS)
                    {
                        // data1 must hold a GUID string. Guid's constructor throws on null or
                        // badly formatted text.
                        CabinetHelpers.sendGamePlayResults(new Guid(notif.data1));
                    }
                    else if (notif.commandEnum == TerminalCommand.SCREEN_SNAPSHOT)
                    {
                        // Taking GAMERECALL_GLOBAL_LOCK keeps this upload from running at the same
                        // time as other code that holds the same lock. The file name is the temp
                        // directory plus "snap", the current Unix time in milliseconds and ".png".
                        lock (ScreenSaveToFileThread.GAMERECALL_GLOBAL_LOCK)
                        {
                            string filePath = Path.GetTempPath() + "snap" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
                                .ToString() + ".png";

                            CabinetHelpers.uploadScreenshot(filePath);
                        }
                    }                    
                    else
                    {
                        // Commands not matched above, such as printer or bill acceptor resets, go
                        // to the hardware handler with printerError left false.
                        handleSoftwareCommandHardwareRelatedNotification(notif);
                    }

                    break;
                    
                case CabinetStateEventType.GENERIC_NOTIFICATION:
                    var genericNotification = (GenericNotification)stateEvent.Data;
                    
                    if (genericNotification.nameEnum == GenericNotificationType.FORCE_LOGOUT)
                    {
                        Cabinet.gameFSM.DispatchEventInStates(GameEventType.GAME_REQUEST_LOBBY);
                    }
                    else if (genericNotification.nameEnum == GenericNotificationType.SITE_CLOSED)
                    {
                        // Closing the site clears siteStatus in every state, but the steps below
                        // are skipped in OPERATOR. When the jackpot is not locked, one of three
                        // moves follows. Out of a game and with a JACKPOT context, the lock is
                        // confirmed automatically. Otherwise, outside PIX_OPERATION, credits of
                        // 500 lead to PIX_OPERATION with the cashout sound pending, and credits of
                        // 0 lead to PREPARE_TO_ENABLE.
                        Cabinet.model.siteStatus = null;
                        if (!Cabinet.FSM.isInState(CabinetState.OPERATOR))
                        {
                            if (!Cabinet.model.jackpotLocked)
                            {
                                if (!Cabinet.status.inGame && Cabinet.hardwareControl.containsAny(ControlContext.JACKPOT))
                                {
                                    Cabinet.gameFSM.DispatchEventInStates(
                                        GameEventType.GAME_JACKPOT_LOCK_CONFIRM_AUTOMATICALLY);
                                }
                                else if (!Cabinet.FSM.isInState(CabinetState.PIX_OPERATION))
                                {
                                    if (Cabinet.model.credit_meter > 0)
                                    {
                                        Cabinet.model.completeCashoutSoundPendingPlay = true;
                                        Cabinet.FSM.Go(CabinetState.PIX_OPERATION);
                                    }
                                    else
                                    {
                                        Cabinet.FSM.Go(CabinetState.PREPARE_TO_ENABLE);
                                    }
                                }
                            }

                            // The lobby request is sent whenever the cabinet is not in OPERATOR,
                            // whichever branch ran above, including when the jackpot is locked.
                            Cabinet.gameFSM.DispatchEventInStates(GameEventType.GAME_REQUEST_LOBBY);
                        }
                    }
                    else if (genericNotification.nameEnum == GenericNotificationType.PLAYER_SESSION_CHANGE)
                    {
                        // The session is requested again before the game is sent back to the
                        // lobby.
                        Cabinet.network.getCurrentSession();
                        Cabinet.gameFSM.DispatchEventInStates(GameEventType.GAME_REQUEST_LOBBY);
                    }
                    else if (genericNotification.nameEnum == GenericNotificationType.GET_LOBBY_INFO)
                    {
                        Cabinet.gameEvents.dispatch(GameEventType.GAME_LOBBY_INFO_CHANGED);
                    }
                    else if (genericNotification.nameEnum == GenericNotificationType.START_DROP)
                    {
                        // From CABINET_ENABLED the drop starts at once; otherwise it waits for the
                        // next ticket the server confirms (PENDING_TICKET_CONFIRMATION).
                        Cabinet.model.dropRequested = true;
                        if (Cabinet.FSM.isInState(CabinetState.CABINET_ENABLED))
                        {
                            Cabinet.FSM.Go(CabinetState.DROP);
                        }
                    }

                    break;

                case CabinetStateEventType.CONSUME_TICKET_FAILED:
                    // This branch and the next act only outside CABINET_ENABLED, and in
                    // CABINET_ENABLED these events pass through here unhandled.
                    if (!Cabinet.FSM.isInState(CabinetState.CABINET_ENABLED))
                    {
                        handleConsumeTicketFailed((Response)stateEvent.Data);
                    }

                    break;

                case CabinetStateEventType.CONSUME_TICKET_SUCEEDED:
                    if (!Cabinet.FSM.isInState(CabinetState.CABINET_ENABLED))
                    {
                        Cabinet.gameFSM.DispatchEventInStates(GameEventType.GAME_CONSUME_TICKET_SUCCEEDED,
                            stateEvent.Data);
                    }

                    break;

                case CabinetStateEventType.AUTOPLAY_ADD_CASH_FAILED:
                case CabinetStateEventType.AUTOPLAY_ADD_CASH_STACKED_FAILED:
                    Cabinet.gameEvents.dispatch(GameEventType.GAME_AUTOPLAY_ADD_CASH_FAILED);
                    break;

                case CabinetStateEventType.AUTOPLAY_ADD_CASH_SUCCEEDED:
                    // autoplayBillState must have been set before this event arrives. Its amount
                    // is logged as a stacked bill, and then amount and guid are sent as strings to
                    // confirm stacking.
                    BillState billState = Cabinet.model.autoplayBillState;
                    updateBillStackedMetrics(billState.amount);
                    Cabinet.network.autoplayAddCashStacked(billState.amount.ToString(), billState.guid.ToString(), true);
                    break;

                case CabinetStateEventType.AUTOPLAY_ADD_CASH_STACKED_SUCCEEDED:
                    Cabinet.gameEvents.dispatch(GameEventType.GAME_AUTOPLAY_ADD_CASH_SUCCEEDED);
                    break;

                case CabinetStateEventType.VOUCHER_INSERTED_CONFIRMATION_SUCCEEDED:
                    // The server's voucher amount replaces whatever amount the bill state held.
                    // The state is marked ACCEPTED with a timestamp before escrow is accepted, and
                    // a null currentBillState would throw here.
                    var voucher = (VoucherRecordAnswer)stateEvent.Data;
                    var voucherBillState = Cabinet.model.currentBillState.Value;
                    voucherBillState.amount = voucher.amount;
                    voucherBillState.status = BillState.BillStateStatus.ACCEPTED;
                    voucherBillState.timestamp = DateTime.Now;
                    Cabinet.model.currentBillState.Value = voucherBillState;
                    Cabinet.HAL.billacceptor.acceptEscrow();
                    break;

                case CabinetStateEventType.VOUCHER_INSERTED_CONFIRMATION_FAILED:
                    var voucherBillInsertedState = Cabinet.model.currentBillState.Value;
                    var voucherResponse = (Response)stateEvent.Data;

                    // The exact over-limit message alerts the player, returns the voucher, leaves
                    // cash-in and marks it RETURNED, but it does not request help.
                    if (voucherResponse.Message == "Bill inserted takes credit meter over limit.")
                    {
                        Cabinet.gameEvents.dispatch(
                            GameEventType.GAME_ALERT, "Bill inserted takes credit meter over limit."
                        );
                        Cabinet.HAL.billacceptor.returnBill();
                        getOutCashinBecauseOfRejection();
                        markBillStateAsReturned();
                    }
                    else
                    {
                        // Only a TIMEOUT description writes the timeout audit. Every
                        // non-over-limit failure then returns the voucher, leaves cash-in, marks
                        // it RETURNED and requests help, and it alerts the player only when a
                        // description exists.
                        if (voucherResponse.ErrorDescription != null &&
                            voucherResponse.ErrorDescription == CabinetErrorReason.TIMEOUT)
                        {
                            LogHelper.saveVoucherRejectedByTimeoutAuditLog(voucherBillInsertedState.amount);
                        }

                        Cabinet.HAL.billacceptor.returnBill();
                        getOutCashinBecauseOfRejection();
                        markBillStateAsReturned();
                        CabinetHelpers.requestHelpCashin();
                        if (voucherResponse.ErrorDescription != null)
                        {
                            Cabinet.gameEvents.dispatch(GameEventType.GAME_ALERT, voucherResponse.ErrorDescription);
                            LogHelper.addVoucherNotConfirmedLog(voucherResponse.ErrorDescription);
                        }
                    }

                    break;

                case CabinetStateEventType.VOUCHER_STACKED_CONFIRMATION_SUCCEDEED:
                    var voucherStackedBillState = Cabinet.model.currentBillState.Value;
                    // If the bill was marked RETURNED before the server confirmed stacking, the
                    // cabinet leaves cash-in without crediting anything. Both branches finish with
                    // resetBillState.
                    if (voucherStackedBillState.status == BillState.BillStateStatus.RETURNED)
                    {
                        Cabinet.model.cashinStartTime = null;
                        Cabinet.model.timestampFirstAttempConfirmBillVoucherStackedInServer = null;
                        Cabinet.hardwareControl.contextExit(ControlContext.CASHIN);

                        Cabinet.model.resetBillState();
                    }
                    else
                    {
                        int amount = voucherStackedBillState.amount;
                        // The amount credited is the one stored earlier from the voucher-inserted
                        // confirmation.
                        cashinWasSuccessfull(amount);
                        LogHelper.addVoucherStackedLog(amount);
                        Cabinet.model.resetBillState();
                    }

                    break;

                case CabinetStateEventType.VOUCHER_STACKED_CONFIRMATION_FAILED:
                    // This path clears cashinStartTime here. The confirm timestamp is cleared only
                    // inside markBillStateAsReturned, and only when a bill state exists.
                    Response voucherResponseFailedStacked = (Response)stateEvent.Data;
                    Cabinet.model.cashinStartTime = null;
                    Cabinet.hardwareControl.contextExit(ControlContext.CASHIN);
                    LogHelper.addVoucherNotStackedLog(voucherResponseFailedStacked.ErrorDescription);
                    CabinetHelpers.requestHelpCashin();
                    markBillStateAsReturned();
                    break;

                case CabinetStateEventType.BILL_INSERTED_CONFIRMATION_SUCCEEDED:
                    var insertedBillState = Cabinet.model.currentBillState.Value;
                    // Unlike the voucher path, this keeps the bill's existing amount and only sets
                    // ACCEPTED and the timestamp before accepting escrow.
                    insertedBillState.status = BillState.BillStateStatus.ACCEPTED;
                    insertedBillState.timestamp = DateTime.Now;
                    Cabinet.model.currentBillState.Value = insertedBillState;
                    Cabinet.HAL.billacceptor.acceptEscrow();
                    break;

                case CabinetStateEventType.BILL_INSERTED_CONFIRMATION_FAILED:
                    var failed = (Response)stateEvent.Data;

                    // Here the over-limit case only alerts and returns the bill. It neither exits
                    // CASHIN nor marks the bill state.
                    if (failed.Message == "Bill inserted takes credit meter over limit.")
                    {
                        Cabinet.gameEvents.dispatch(
                            GameEventType.GAME_ALERT, "Bill inserted takes credit meter over limit."
                        );
                        Cabinet.HAL.billacceptor.returnBill();
                    }
                    else
                    {
                        if (failed.ErrorDescription == CabinetErrorReason.TIMEOUT)
                        {
                            var currentBillState = Cabinet.model.currentBillState.Value;
                            LogHelper.saveBillValidatorRejectedByTimeoutAuditLog(currentBillState.amount);
                        }

                        // Any other insert failure disables the cabinet before the bill is
                        // returned and help is requested. Through the Response overload, "Invalid
                        // Data." becomes INVALID_DATA instead of BILLACCEPTOR_ERROR.
                        disableCabinet(CabinetDisableReasonType.BILLACCEPTOR_ERROR, failed);
                        Cabinet.HAL.billacceptor.returnBill();
                        CabinetHelpers.requestHelpCashin();
                    }

                    break;

                case CabinetStateEventType.BILL_STACKED_CONFIRMATION_SUCCEDEED:
                    // Data must be a boxed int amount. It is credited and the bill state is reset.
                    int billAmount = (int)stateEvent.Data;
                    cashinWasSuccessfull(billAmount);
                    Cabinet.model.resetBillState();
                    break;

                case CabinetStateEventType.BILL_STACKED_CONFIRMATION_FAILED:
                    Cabinet.model.cashinStartTime = null;
                    Cabinet.hardwareControl.contextExit(ControlContext.CASHIN);
                    Response failedStacked = (Response)stateEvent.Data;
                    // The bill is marked RETURNED only for messages listed in
                    // ErrorConst.billWarnings. For any other message the bill state is left
                    // unchanged, and help is requested in both cases.
                    if (failedStacked.Message != null && ErrorConst.billWarnings.Contains(failedStacked.Message))
                    {
                        markBillStateAsReturned();                        
                    }
                    
                    CabinetHelpers.requestHelpCashin();
                    break;

                case CabinetStateEventType.INTERNET_CONNECTIVITY_CHANGED:
                    // This only records the flag and stops polling on a loss. A reconnection does
                    // not restart polling here.
                    bool connected = (bool)stateEvent.Data;
                    Cabinet.networkPoll.Connected = connected;
                    if (!connected)
                    {
                        Cabinet.networkPoll.StopPolling();
                    }

                    break;
            }

            checkForInvalidSessionErrors(stateEvent);
        }

        protected virtual void checkForInvalidSessionErrors(CabinetStateEvent stateEvent)
        {
            // This matches any event whose Data is a Response with exactly "Comm session not
            // found". The event type does not matter, so events already handled in the switch can
            // also trigger reactivation.
            if (stateEvent.Data != null && stateEvent.Data is Response &&
                ((Response)stateEvent.Data).Message == "Comm session not found")
            {
                reactivateDevice();
            }
        }

        private void reactivateDevice()
        {
            // Polling stops first. The move to ACTIVATION happens at once only while the lobby is
            // idle, and otherwise reactivation is left pending through the flag and the contexts
            // are evaluated again.
            Cabinet.networkPoll.StopPolling();
            if (Cabinet.hardwareControl.ContextOwner == ControlContext.LOBBY_IDLE)
            {
                Cabinet.FSM.Go(CabinetState.ACTIVATION);
            }
            else
            {
                Cabinet.model.reactivateDeviceRequested = true;
                Cabinet.hardwareControl.EvaluateContexts();
            }
        }

        private void markBillStateAsReturned()
        {
            var billState = Cabinet.model.currentBillState.Value;
            // With no tracked bill this does nothing, and the confirm timestamp is left as it was.
            if (billState != null)
            {
                billState.status = BillState.BillStateStatus.RETURNED;
                Cabinet.model.currentBillState.Value = billState;
                Cabinet.model.timestampFirstAttempConfirmBillVoucherStackedInServer = null;
            }
        }

        /// <summary>
        /// This clears the timers, exits CASHIN and sends the credited amount to the game. It does
        /// not reset the bill state, so each caller calls resetBillState itself.
        /// </summary>
        private void cashinWasSuccessfull(int amount)
        {
            Cabinet.model.cashinStartTime = null;
            Cabinet.model.timestampFirstAttempConfirmBillVoucherStackedInServer = null;
            Cabinet.hardwareControl.contextExit(ControlContext.CASHIN);
            Cabinet.gameEvents.dispatch(GameEventType.GAME_CASHIN_SUCCESSFULLY, amount);
        }

        protected void handleConsumeTicketFailed(Response ticketFailedResponse)
        {
            ConsumeTicketFailedResponse failed = new ConsumeTicketFailedResponse();
            if (ticketFailedResponse != null)
            {
                failed.copyResponse(ticketFailedResponse);
            }
            else
            {
                failed.CurrentTime = GlobalClock.Now();
                failed.ErrorDescription = failed.Message = "Offline";
            }

            // The balance always comes from the local credit meter, whether or not a server
            // response exists.
            failed.balance = Cabinet.model.credit_meter;
            var logMessage = "game play Failed: " + failed.Message + ", " + failed.ErrorDescription;
            logger.INFO(LogCategory.GAME_SSF, logMessage);
            // The game is told of the failure before any disable or session refresh below.
            Cabinet.gameFSM.DispatchEventInStates(GameEventType.GAME_CONSUME_TICKET_FAILED, failed);

            // "Location not open" disables the cabinet, and disableCabinet also sends the game to
            // the lobby. The early return skips the "Not found." check.
            if (failed.Message == "Location not open")
            {
                disableCabinet(CabinetDisableReasonType.LOCATION_NOT_OPEN_ERROR, "Location not open");
                return;
            }

            if (failed.Message == "Not found.")
            {
                // A "Not found." failure refreshes the player session and leaves the cabinet state
                // unchanged.
                Cabinet.network.getCurrentSession();
            }
        }

        /// <summary>
        /// This builds a failed-ticket response with no server call. The forbid text fills both
        /// Message and ErrorDescription, and the balance is the current credit meter.
        /// </summary>
        protected void emitGamePlayForbidden(string forbidMessage)
        {
            var failed = new ConsumeTicketFailedResponse();
            failed.balance = Cabinet.model.credit_meter;
            failed.CurrentTime = GlobalClock.Now();
            failed.ErrorDescription = failed.Message = forbidMessage;
            logger.DEBUG(LogCategory.GAME_SSF, "forbidden: " + forbidMessage);
            logger.PLAYER_DEBUG(LogCategory.GAME_SSF, "forbidden: " + forbidMessage);
            Cabinet.gameFSM.DispatchEventInStates(GameEventType.GAME_GAMEPLAY_FORBIDDEN, failed);
        }

        protected void handleCommonNetworkErrors(CabinetStateEvent stateEvent)
        {
            switch (stateEvent.EventType)
            {
                case CabinetStateEventType.NETWORK_HTTP_ERROR:
                    NetworkManager.RequestResponse networkFailed = (NetworkManager.RequestResponse)stateEvent.Data;
                    handleHttpError(networkFailed);
                    break;

                case CabinetStateEventType.NETWORK_FAILED:
                    // Data names the request that failed, so the disable message reads "OFFLINE -
                    // " followed by that enum name.
                    CabinetStateEventType restSource = (CabinetStateEventType)stateEvent.Data;
                    handleOffline(Enum.GetName(typeof(CabinetStateEventType), restSource));
                    break;

                case CabinetStateEventType.POLL_NETWORK_FAILED:
                    // Polling stops for every poll failure before the cause is examined.
                    Cabinet.networkPoll.StopPolling();

                    // If Data is not an HttpError, the cast throws. If it is null, the member
                    // access throws. Either way, and also when a handler below throws, the catch
                    // disables the cabinet as offline with the exception text.
                    try
                    {
                        HttpError httpError = (HttpError)stateEvent.Data;

                        // An exact "Comm session not found" from the server leads to reactivation.
                        // A transport failure is treated as offline and carries its HTTP code. Any
                        // other server error goes through handleHttpError with only the code set,
                        // so a 401 still becomes AUTHORIZATION_ERROR.
                        if (!httpError.networkError && "Comm session not found".Equals(httpError.message))
                        {
                            reactivateDevice();
                        }
                        else if (httpError.networkError)
                        {
                            handleOffline(string.Format("HTTP CODE {0}", httpError.httpCode));
                        }
                        else
                        {
                            var data = new NetworkManager.RequestResponse();
                            data.code = httpError.httpCode;
                            handleHttpError(data);
                        }
                    }
                    catch (Exception e)
                    {
                        handleOffline(e.Message);
                    }

                    break;
                case CabinetStateEventType.INTERNET_CONNECTIVITY_CHANGED:
                    break;
            }
        }

        private void handleOffline(string reason)
        {
            // Offline reasons share one prefix, so "LOST CONNECTION"-style text from other callers
            // is distinguishable from these: for example, reason "HTTP CODE 0" yields "OFFLINE -
            // HTTP CODE 0".
            disableCabinet(CabinetDisableReasonType.OFFLINE_ERROR, "OFFLINE - " + reason);
        }

        protected void handleSoftwareCommandHardwareRelatedNotification(
            RequestSoftwareCommandNotification notif,
            bool printerError = false
        )
        {
            if (notif.commandEnum != null)
            {
                switch (notif.commandEnum)
                {
                    case TerminalCommand.REPRINT_LAST_TICKET:
                        // When printerError is true, the reprint request is dropped silently. The
                        // two reset commands run regardless of that flag.
                        if (!printerError)
                        {
                            PrinterHelper.printLastTicket(true);
                        }

                        break;
                    case TerminalCommand.RESET_PRINTER:
                        LogHelper.savePrinterLog("PRINTER REMOTE RESET");
                        Cabinet.HAL.ticketprinter.reset();
                        break;
                    case TerminalCommand.RESET_BILLACCEPTOR:
                        LogHelper.saveBillValidatorAuditLog("BILLACCEPTOR REMOTE RESET");
                        Cabinet.HAL.billacceptor.reset();
                        break;
                }
            }
        }

        public static void sendTiltStatusToGame(TiltStatus previous, TiltStatus immutable)
        {
            // The game receives a two-element array with previous first and immutable second.
            Cabinet.gameEvents.dispatch(GameEventType.GAME_CABINET_TILTS_STATUS, new[] { previous, immutable });
        }

        public static void handlePrinterStatusChanged(TicketPrinterStatus ticketPrinterStatus)
        {
            // Outside CASHOUT, soft or hard errors and intermediate states all count as errors.
            // During CASHOUT only hard errors count, so a soft error there takes the ready path.
            bool isErrorOrTilt = ticketPrinterStatus.isSoftOrHardError() || ticketPrinterStatus.isIntermediateState();
            if (Cabinet.FSM.isInState(CabinetState.CASHOUT))
            {
                isErrorOrTilt = ticketPrinterStatus.isHardError();
            }
            
            if (isErrorOrTilt)
            {
                // The error path only records failed-print stats and returns, so no tilt update is
                // sent for it.
                PrinterHelper.updateFailedPrintStats(ticketPrinterStatus, !Cabinet.status.session_active);
                return;
            }
            
            GameTiltStatusSender.instance.sendTiltStatus();
            
            // "PRINTER READY" is logged on every non-error status change, not only when recovering
            // from an error.
            LogHelper.savePrinterLog("PRINTER READY");
        }

        protected void resetCreditsMeter()
        {
            // This zeroes the credit meter through updateCredits rather than setting the field
            // directly.
            Cabinet.model.updateCredits(0);
        }

        protected void disableCabinetIfLostInternetConnectivity(CabinetStateEvent stateEvent)
        {
            // Only a loss of connectivity disables the cabinet. Regaining it does not re-enable
            // anything here, and Data must be a boxed bool.
            if (stateEvent.EventType == CabinetStateEventType.INTERNET_CONNECTIVITY_CHANGED)
            {
                bool connected = (bool)stateEvent.Data;
                if (!connected)
                {
                    disableCabinet(CabinetDisableReasonType.OFFLINE_ERROR, "LOST CONNECTION");
                }
            }
        }
    }
}
