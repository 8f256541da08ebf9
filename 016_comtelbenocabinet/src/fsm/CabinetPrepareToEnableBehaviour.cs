/*
 * State behaviour for PREPARE_TO_ENABLE. Entry subscribes to IO and game events, starts the tilt
 * checker and network polling, and then runs a chain of network requests. The chain is: current
 * session, then next voucher tokens if they are not yet held, then Pix authentication and balance
 * when Pix is installed, and finally device status. Each request returns a Guid stored in step_1
 * to step_5. A success response is acted on only when its Id matches the stored step, which
 * ignores answers to requests made elsewhere. Device status decides whether the cabinet goes to
 * enabled, cashout, jackpot lock or disabled. Any failed request disables the cabinet with the
 * server message.
 */
using Cabinet = com.telbeno.cabinet.CabinetRoot;
using CabinetState = com.telbeno.cabinet.fsm.CabinetState;
using CabinetStateEvent = com.telbeno.cabinet.fsm.CabinetStateEvent;
using CabinetStateEventType = com.telbeno.cabinet.fsm.CabinetStateEventType;

using System;

using com.telbeno.cabinet.compliance;
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.network;
using com.telbeno.common.fsm;
using com.telbeno.common.io;
using com.telbeno.common.log;
using com.telbeno.common.network;


namespace com.telbeno.cabinet.fsm
{
    public class CabinetPrepareToEnableBehaviour : BaseBehaviour
    {
        readonly ILog logger = LoggerFactory.getLogger(typeof(CabinetPrepareToEnableBehaviour));

        public override CabinetState runInState { get { return CabinetState.PREPARE_TO_ENABLE; } }

        Guid step_1;
        Guid step_2;
        Guid step_3;
        Guid step_4;
        Guid step_5;

        /// <summary>
        /// Set on the first device status answer and never reset, so it stays true for later
        /// entries into this state on the same object.
        /// </summary>
        bool terminalInitialized = false;

        public override void OnStateEnter()
        {
            Cabinet.ioEvents.registerCallback(OnIoEvent);
            Cabinet.gameEvents.registerCallback(OnGameEvent);

            // network polling
            TiltsHelper.startChecker();
            Cabinet.networkPoll.StartPolling(Cabinet.model.comm_token);

            // A pending ticket takes priority: the state switches to ticket confirmation before
            // any network request is sent.
            if (PrinterHelper.checkAndUpdatePendingTicket())
            {
                Cabinet.FSM.Go(CabinetState.PENDING_TICKET_CONFIRMATION);
                return;
            }

            // The session request starts the chain only if no tilt disabled the cabinet first.
            if (!processTilts())
            {
                step_1 = Cabinet.network.getCurrentSession();
            }
        }

        private bool processTilts()
        {
            // Tilts disable the cabinet only after the terminal has been initialized by a device
            // status answer and the site status is initialized. Before that, tilts are ignored
            // here.
            if (terminalInitialized && Cabinet.model.siteStatusInitialized() && Cabinet.status.tilts.hasTilts)
            {
                disableCabinet(CabinetDisableReasonType.TILT_ERROR, "tilt spotted");
                return true;
            }
            return false;
        }

        private void OnGameEvent(GameEvent obj)
        {
            handleCommonGameEvents(obj);

            switch (obj.EventType)
            {
                case GameEventType.CABINET_PERFORM_CASHOUT:
                    // Cashout goes to the offline path when the cabinet is offline or the printer
                    // has issues.
                    if (Cabinet.status.Offline || Cabinet.status.HasPrinterIssues)
                    {
                        Cabinet.FSM.Go(CabinetState.CASHOUT_OFFLINE);
                    } 
                    else
                    {
                        Cabinet.FSM.Go(CabinetState.CASHOUT);
                    }
                    break;

                case GameEventType.GAME_CABINET_TILTS_STATUS:
                    processTilts();
                    break;
            }
        }

        private void OnIoEvent(IOEvent ioEvent)
        {
            handleCommonIOEvents(ioEvent);
            handleBillAcceptorCashinExit(ioEvent);

            // A locked collect shows the ticket print on screen, leaves the cashout-processing
            // hardware context, resets the credits meter and disables the cabinet.
            if (ioEvent.EventType == IOEventType.JOYSTICK_COLLECT_LOCKED)
            {
                PrinterHelper.showTicketPrintInScreen();
                Cabinet.hardwareControl.contextExit(context.ControlContext.PROCESSING_CASHOUT);
                resetCreditsMeter();
                Cabinet.FSM.Go(CabinetState.CABINET_DISABLED);
            }
        }

        public override void OnStateEvent(CabinetStateEvent stateEvent)
        {
            handleCommonStateEvents(stateEvent);
            handleCommonNetworkErrors(stateEvent);
            disableCabinetIfLostInternetConnectivity(stateEvent);

            switch (stateEvent.EventType)
            {
                case CabinetStateEventType.GET_CURRENT_SESSION_SUCEEDED:
                    if (stateEvent.Id == step_1)
                    {
                        CabinetSessionAnswer getCurrentSessionAnswer =
                            (CabinetSessionAnswer)stateEvent.Data;

                        // Voucher tokens already held skip the getNextVoucher request. The chain
                        // goes straight to Pix authentication, or to device status when Pix is not
                        // installed.
                        if (Cabinet.model.hasNextVoucherAlready())
                        {
                            if (Cabinet.model.IsPixInstalled)
                            {
                                step_3 = Cabinet.network.pixAuth();
                            }
                            else
                            {
                                step_5 = Cabinet.network.getDeviceStatus();
                            }
                        }
                        else
                        {
                            step_2 = Cabinet.network.getNextVoucher();
                        }
                    }
                    break;

                case CabinetStateEventType.GET_CURRENT_SESSION_FAILED:
                    disableCabinetWithReasonByMessage((Response)stateEvent.Data);
                    break;

                case CabinetStateEventType.GET_NEXT_VOUCHER_SUCEEDED:
                    if (stateEvent.Id == step_2)
                    {
                        CabinetGetNextVoucherAnswer getNextVoucherAnswer =
                            (CabinetGetNextVoucherAnswer)stateEvent.Data;

                        // Both voucher tokens are converted to long before being stored.
                        Cabinet.model.nextVoucherToken.Value = Convert.ToInt64(getNextVoucherAnswer.next_voucher);
                        Cabinet.model.nextJackpotVoucherToken.Value = Convert.ToInt64(getNextVoucherAnswer.next_jackpot_voucher);

                        if (Cabinet.model.IsPixInstalled)
                        {
                            step_3 = Cabinet.network.pixAuth();
                        }
                        else
                        {
                            step_5 = Cabinet.network.getDeviceStatus();
                        }
                    }
                    break;

                case CabinetStateEventType.GET_PIX_AUTHENTICATION_SUCEEDED:
                    if (stateEvent.Id == step_3)
                    {
                        PixAuthAnswer pixAuthAnswer = (PixAuthAnswer)stateEvent.Data;
                        // Authentication counts as successful only with error code 0 and a
                        // non-empty token. Otherwise Pix is uninstalled and the chain continues to
                        // device status without Pix.
                        if (pixAuthAnswer.Error == 0 && !string.IsNullOrEmpty(pixAuthAnswer.Token))
                        {
                            Cabinet.model.pixToken = pixAuthAnswer.Token;
                            // This interval later paces the keep-alive loop in PIX_OPERATION.
                            Cabinet.model.pixKeepAliveInterval = pixAuthAnswer.Keepinterval;
                            step_4 = Cabinet.network.pixGetBalance();
                        }
                        else
                        {
                            Cabinet.model.PixUninstall();
                            step_5 = Cabinet.network.getDeviceStatus();
                        }
                    }
                    break;

                case CabinetStateEventType.GET_PIX_GETBALANCE_SUCEEDED:
                    if (stateEvent.Id == step_4)
                    {
                        // The balance answer itself is not read; its arrival only moves the chain
                        // on to device status.
                        step_5 = Cabinet.network.getDeviceStatus();
                    }
                    break;

                case CabinetStateEventType.GET_NEXT_VOUCHER_FAILED:
                    // Both voucher tokens are zeroed before the cabinet is disabled.
                    Cabinet.model.nextVoucherToken.Value = 0;
                    Cabinet.model.nextJackpotVoucherToken.Value = 0;
                    disableCabinetWithReasonByMessage((Response)stateEvent.Data);
                    break;

                case CabinetStateEventType.GET_DEVICE_STATUS_SUCCEEDED:
                    if (stateEvent.Id == step_5)
                    {
                        DeviceStatusAnswer answer = (DeviceStatusAnswer)stateEvent.Data;

                        // terminalEnabled and siteStatus are stored before any decision, so they
                        // are kept even when the state switches afterwards.
                        Cabinet.status.terminalEnabled = answer.answer.enabled == 1;
                        Cabinet.model.siteStatus = answer;

                        // The tilt check runs only on the first device status answer. That is the
                        // earliest moment processTilts can act, since terminalInitialized has just
                        // become true.
                        if (!terminalInitialized)
                        {
                            terminalInitialized = true;
                            if (processTilts())
                            {
                                return;
                            }
                        }

                        if (answer.answer.enabled != 1)
                        {
                            disableCabinet(CabinetDisableReasonType.TERMINAL_DISABLED, "Device disabled");
                            break;
                        }

                        // With the location closed, remaining credits force a payout. A pending
                        // jackpot ticket goes to JACKPOT_LOCKED; otherwise the state moves to
                        // CASHOUT with the completion sound flagged. With zero credits the cabinet
                        // is disabled instead.
                        if (!answer.locationOpen)
                        {
                            if (Cabinet.model.credit_meter > 0)
                            {
                                if (Cabinet.model.pendingJackpotTicketPrint.Value)
                                {
                                    Cabinet.FSM.Go(CabinetState.JACKPOT_LOCKED);
                                    break;
                                }

                                Cabinet.model.completeCashoutSoundPendingPlay = true;
                                Cabinet.FSM.Go(CabinetState.CASHOUT);
                                break;
                            }

                            disableCabinet(CabinetDisableReasonType.LOCATION_NOT_OPEN_ERROR, "Location not open");
                            break;
                        }

                        // Reached only when the device is enabled, no tilt disabled the cabinet
                        // and the location is open.
                        Cabinet.FSM.Go(CabinetState.CABINET_ENABLED);
                    }
                    break;

                case CabinetStateEventType.GET_DEVICE_STATUS_FAILED:
                    disableCabinetWithReasonByMessage((Response)stateEvent.Data);
                    break;
            }
        }

        /// <summary>
        /// Exit stops the tilt checker and removes both event subscriptions.
        /// </summary>
        public override void OnStateExit()
        {
            TiltsHelper.stopChecker();

            Cabinet.ioEvents.unregisterCallback(OnIoEvent);
            Cabinet.gameEvents.unregisterCallback(OnGameEvent);
        }
    }
}
