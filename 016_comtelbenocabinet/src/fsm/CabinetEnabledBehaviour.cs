/*
 * Runs the cabinet while it is open for play. Entry subscribes to game and IO events, announces
 * the enabled state, starts the checker, clears any leftover disable reason, sends a first Pix
 * keepalive and enters the CABINET_ENABLED hardware context; OnStateExit reverses the
 * subscriptions and the context. Bill acceptor events are checked against cashout and printer
 * status before a bill is held. Play requests are validated, then sent to the server or logged
 * locally, and server results are audited and forwarded to the game FSM. OnStateUpdate and two
 * fields form a millisecond timer for Pix keepalives that pauses while a request is outstanding.
 */
using com.telbeno.cabinet.context;
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.log;
using com.telbeno.cabinet.network;
using com.telbeno.common.clock;
using com.telbeno.common.io;
using com.telbeno.common.log;
using com.telbeno.common.model;
using com.telbeno.common.network;
using UnityEngine;

namespace com.telbeno.cabinet.fsm
{
    public class CabinetEnabledBehaviour : BaseBehaviour
    {
        private readonly ILog logger = LoggerFactory.getLogger(typeof(CabinetEnabledBehaviour));

        public override CabinetState runInState => CabinetState.CABINET_ENABLED;

        /// <summary>
        /// Milliseconds accumulated since the keepalive timer was last restarted.
        /// </summary>
        private float pixKeepAliveElapsedTime;
        /// <summary>
        /// False while a keepalive request awaits its response; OnStateUpdate stops counting until
        /// RestartPixKeepAliveTimer sets it back.
        /// </summary>
        private bool isPixKeepAliveActive = true;

        public override void OnStateEnter()
        {
            Cabinet.gameEvents.registerCallback(OnGameEvent);
            Cabinet.ioEvents.registerCallback(OnIOEvent);
            Cabinet.gameEvents.dispatch(GameEventType.GAME_CABINET_ENABLED);
            Cabinet.status.startChecker();
            // Removes any disable reason left over from a previous disabled state.
            Cabinet.status.currentDisabledReason = null;

            // Tries a keepalive immediately on entry instead of waiting a full interval.
            SendPixKeepAliveRequest();

            Cabinet.hardwareControl.contextEnter(ControlContext.CABINET_ENABLED, null);
        }

        /// <summary>
        /// Common handling runs first, then the cases below, then the cash-in exit handling for
        /// every event.
        /// </summary>
        private void OnIOEvent(IOEvent ioEvent)
        {
            handleCommonIOEvents(ioEvent);
            switch (ioEvent.EventType)
            {
                case IOEventType.BILLACCEPTOR_ESCROW_REQUEST:
                    // Printer status is read once up front, even though the cashout branch does
                    // not use it.
                    var status = Cabinet.HAL.ticketprinter.status();
                    // Check order: a cashout in progress returns the bill without disabling. Paper
                    // out, paper jam or an unavailable printer disables with BILLACCEPTOR_ERROR
                    // and returns the bill. Only when none of these apply is the bill recorded and
                    // held.
                    if (Cabinet.hardwareControl.containsAny(ControlContext.CASHOUT))
                    {
                        logger.DEBUG(LogCategory.CABINET_ENABLED, "Attempt to escrow a bill during a cashout, ignoring");
                        Cabinet.HAL.billacceptor.returnBill();
                    }else if (status.type == TicketPrinterStatusType.PaperOut)
                    {
                        disableCabinet(CabinetDisableReasonType.BILLACCEPTOR_ERROR, "Printer Out of Paper. Cannot accept bills");
                        Cabinet.HAL.billacceptor.returnBill();
                    }else if (status.type == TicketPrinterStatusType.PaperJam)
                    {
                        disableCabinet(CabinetDisableReasonType.BILLACCEPTOR_ERROR, "Printer Paper JAM. Cannot accept bills");
                        Cabinet.HAL.billacceptor.returnBill();
                    }else if (status.type == TicketPrinterStatusType.NotAvailable)
                    {
                        disableCabinet(CabinetDisableReasonType.BILLACCEPTOR_ERROR, "Printer Not Available. Cannot accept bills");
                        Cabinet.HAL.billacceptor.returnBill();
                    }
                    else
                    {
                        // For an escrow request, the event data is the bill amount as an int.
                        Cabinet.model.currentBillState.Value = new BillState()
                        {
                            status = BillState.BillStateStatus.valid,
                            type = BillState.BillStateType.money,
                            amount = (int)ioEvent.Data
                        };
                        LogHelper.addBillValidatorCashInLog(Cabinet.model.currentBillState.Value.amount, false);
                        Cabinet.HAL.billacceptor.holdBill();
                    }
                    break;

                case IOEventType.BILLACCEPTOR_BARCODE_READ_REQUEST:
                    // Vouchers are accepted only when siteConfig.tito equals 1; otherwise an alert
                    // is shown and the voucher is returned.
                    if (Cabinet.model.siteConfig.tito == 1)
                    {
                        var barcode = (long)ioEvent.Data;
                        Cabinet.model.currentBillState.Value = new BillState()
                        {
                            status = BillState.BillStateStatus.valid,
                            type = BillState.BillStateType.voucher,
                            barcode = (long)barcode
                        };
                        LogHelper.addVoucherEscrowLog(barcode);
                    }
                    else
                    {
                        Cabinet.gameEvents.dispatch(GameEventType.GAME_ALERT, "Inserção de voucher desabilitada.");
                        Cabinet.HAL.billacceptor.returnBill();
                    }
                    break;
            }
            handleBillAcceptorCashinExit(ioEvent);
        }

        private void OnGameEvent(GameEvent gameEvent)
        {
            handleCommonGameEvents(gameEvent);

            switch (gameEvent.EventType)
            {
                case GameEventType.CABINET_ENTER_CASHOUT:
                    break;

                case GameEventType.CABINET_EXIT_CASHOUT:
                    LogHelper.saveHistoricalLog("EXITED CASHOUT");
                    break;

                case GameEventType.CABINET_PERFORM_CASHOUT:
                    Cabinet.FSM.Go(CabinetState.CASHOUT);
                    break;

                // Builds a money BillState, keeps it as the autoplay bill, resets the current bill
                // state and sends the amount as text along with the bill's guid.
                case GameEventType.CABINET_AUTOPLAY_ADD_CASH:
                    var amount = (int) gameEvent.Data;
                    var billState = new BillState()
                    {
                        status = BillState.BillStateStatus.valid,
                        type = BillState.BillStateType.money,
                        amount = amount
                    };

                    Cabinet.model.autoplayBillState = billState;
                    Cabinet.model.resetBillState();
                    Cabinet.network.autoplayAddCash(System.Convert.ToString(billState.amount), billState.guid.ToString());
                    break;

                // Checks run in order and the first failure becomes the rejection text: no wager
                // for the game, then wager above credits (skipped for local plays), then a play
                // already in progress. Example: wager 50, credits 20, not local gives "not enough
                // credits"; the same play marked local goes on to the in-game check.
                case GameEventType.CABINET_CONSUME_TICKET:
                {
                    var data = (PlayTicketData) gameEvent.Data;

                    string notEnoughMoneyResponse = null;
                    if (Cabinet.model.wager(data.gameId) == null)
                    {
                        notEnoughMoneyResponse = "game not active anymore";
                    }
                    else if (data.wager > Cabinet.model.credit_meter && !data.local)
                    {
                        notEnoughMoneyResponse = "not enough credits";
                    }
                    else if (Cabinet.status.inGame)
                    {
                        notEnoughMoneyResponse = "there is a play already being processed";
                    }

                    if (notEnoughMoneyResponse != null)
                    {
                        emitGamePlayForbidden(notEnoughMoneyResponse);
                    }
                    else
                    {
                        startGameplay(data);
                        // The original event reaches the game FSM only after startGameplay has
                        // recorded the play.
                        Cabinet.gameFSM.DispatchEventInStates(gameEvent.EventType, gameEvent.Data);
                    }

                    break;
                }
                case GameEventType.CABINET_END_GAMEPLAY:
                    return;

                case GameEventType.CABINET_GET_GAME_INFORMATION:
                    break;

                case GameEventType.GAME_CABINET_TILTS_STATUS:
                {
                    // Any tilt while enabled disables the cabinet with TILT_ERROR.
                    if (Cabinet.status.tilts.hasTilts)
                    {
                        disableCabinet(CabinetDisableReasonType.TILT_ERROR, "tilt spotted");
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Records the play and its start time, which addGameRecallLog reads. A local play is
        /// logged at once with the credit meter as both pre- and post-balance. A remote play goes
        /// to the server and is logged when CONSUME_TICKET_SUCEEDED arrives.
        /// </summary>
        private void startGameplay(PlayTicketData data)
        {
            Cabinet.model.currentPlay = data;
            Cabinet.model.startGameplayTimestamp = GlobalClock.NowAsTimestamp();
            if (data.local)
            {
                addGameRecallLog(Cabinet.model.credit_meter, data.wager, Cabinet.model.credit_meter);
            }
            else
            {
                Cabinet.network.pixConsumeTicket(data);
            }
        }

        private void addGameRecallLog(int preBalance, int wager, int postBalance)
        {
            var gameRecallLog = new GameRecallLog(Cabinet.model.currentPlay, Cabinet.model.startGameplayTimestamp, preBalance, wager, postBalance);
            Cabinet.ramManager.auditLogPlay(gameRecallLog);
        }

        public override void OnStateEvent(CabinetStateEvent stateEvent)
        {
            handleCommonStateEvents(stateEvent);
            handleCommonNetworkErrors(stateEvent);
            // Lost connectivity is checked before the state-specific cases run.
            disableCabinetIfLostInternetConnectivity(stateEvent);

            switch (stateEvent.EventType)
            {
                case CabinetStateEventType.CONSUME_TICKET_FAILED:
                    {
                        handleConsumeTicketFailed((Response)stateEvent.Data);

                        break;
                    }

                case CabinetStateEventType.CONSUME_TICKET_SUCEEDED:
                    {
                        var answer = (GamePlayResultsAnswer)stateEvent.Data;
                        // balance must hold at least three entries, in the order pre-balance,
                        // balance after the wager, post-balance.
                        int preBalance = answer.balance[0];
                        int balanceAfterWager = answer.balance[1];
                        int postBalance = answer.balance[2];

                        Cabinet.model.lastPlay = answer;
                        Cabinet.model.lastPlaySummary.Value = new GamePlaySummary(answer);
                        Cabinet.model.currentPlay.ticketId = Cabinet.model.lastPlaySummary.Value.ticket_id;

                        // The wager is derived as preBalance minus balanceAfterWager. Example:
                        // balances 1000, 950 and 1200 are logged as pre 1000, wager 50, post 1200.
                        addGameRecallLog(preBalance, preBalance - balanceAfterWager, postBalance);
                        Cabinet.gameFSM.DispatchEventInStates(GameEventType.GAME_CONSUME_TICKET_SUCCEEDED, answer);

                        break;
                    }

                case CabinetStateEventType.TERMINAL_DISABLE_NOTIFICATION:
                    {
                        var notification = (TerminalDisableNotification)stateEvent.Data;
                        // Only enabled == 1 counts as enabled, and only enabled == 0 disables the
                        // cabinet. For example, a value of 2 marks the terminal disabled without
                        // leaving this state.
                        Cabinet.status.terminalEnabled = notification.enabled == 1;
                        if(notification.enabled == 0)
                        {
                            disableCabinet(CabinetDisableReasonType.TERMINAL_DISABLED, "Device disabled");
                        }
                        break;
                    }

                case CabinetStateEventType.SEND_GAME_PIX_KEEP_ALIVE_RESPONSE_SUCCEDED:
                    {
                        var data = (PixKeepAliveAnswer.PixResponseData.BodyData) stateEvent.Data;
                        // The status string must equal "ativo" exactly for the Pix link to count
                        // as active; in that case the balance updates credits and the timer
                        // restarts.
                        if (data.Status.Equals("ativo"))
                        {
                            var balance = System.Convert.ToInt32(data.Balance);
                            Cabinet.model.updateCredits(balance);
                            Cabinet.model.pixKeepAliveStatusActive = true;
                            RestartPixKeepAliveTimer();
                        }
                        else
                        {
                            logger.DEBUG(LogCategory.NETWORK_PIX, "Pix keep alive disabled with status " + data.Status);
                            logger.DEBUG(LogCategory.NETWORK_PIX, "Will clear pix token for reactivation");
                            // Any other status clears the Pix token and disables with
                            // PIX_CONNECTION_ERROR, which the disabled state answers by returning
                            // to ACTIVATION after 5 seconds. The timer stays paused.
                            Cabinet.model.pixKeepAliveStatusActive = false;
                            Cabinet.model.PixClearToken();
                            disableCabinet(CabinetDisableReasonType.PIX_CONNECTION_ERROR, "Pix system disabled");
                        }
                        break;
                    }

                case CabinetStateEventType.SEND_GAME_PIX_KEEP_ALIVE_RESPONSE_FAILED:
                    {
                        logger.DEBUG(LogCategory.NETWORK_PIX, string.Format("Pix keep alive failed, will send again in {0}", Cabinet.model.pixKeepAliveInterval));
                        // A failed keepalive restarts the timer, so the next attempt comes a full
                        // interval later.
                        RestartPixKeepAliveTimer();
                        break;
                    }

                case CabinetStateEventType.GET_PIX_AUTHENTICATION_SUCEEDED:
                case CabinetStateEventType.GET_PIX_AUTHENTICATION_FAILED:
                    {
                        // Success and failure share this handling. A null answer or a nonzero
                        // Error uninstalls Pix; otherwise the token and interval are stored.
                        // GAME_PIX_AUTH_RESPONSE is dispatched in both cases.
                        var data = (PixAuthAnswer)stateEvent.Data;
                        if (data == null || data.Error != 0)
                        {
                            Cabinet.model.PixUninstall();
                        } else
                        {
                            Cabinet.model.pixToken = data.Token;
                            // OnStateUpdate compares this interval with elapsed milliseconds.
                            Cabinet.model.pixKeepAliveInterval = data.Keepinterval;
                        }
                        Cabinet.gameEvents.dispatch(GameEventType.GAME_PIX_AUTH_RESPONSE);
                        break;
                    }
                default:
                    break;
            }
        }

        public override void OnStateExit()
        {
            Cabinet.status.stopChecker();
            Cabinet.gameEvents.unregisterCallback(OnGameEvent);
            Cabinet.ioEvents.unregisterCallback(OnIOEvent);
            Cabinet.hardwareControl.contextExit(ControlContext.CABINET_ENABLED);
        }

        public override void OnStateUpdate()
        {
            if (isPixKeepAliveActive)
            {
                // Unity's Time.deltaTime is in seconds and is scaled to milliseconds here.
                // Example: with an interval of 30000, a request is sent once about 30 seconds of
                // frames have accumulated, and the count resets to 0.
                pixKeepAliveElapsedTime += Time.deltaTime * 1000;

                if (pixKeepAliveElapsedTime >= Cabinet.model.pixKeepAliveInterval)
                {
                    pixKeepAliveElapsedTime = 0;
                    SendPixKeepAliveRequest();
                }
            }
        }

        private void SendPixKeepAliveRequest()
        {
            // While Pix is unauthenticated or the QR code context owns the hardware, the send is
            // skipped and the timer restarted. Otherwise the timer pauses until a response
            // restarts it.
            if (!Cabinet.model.IsPixAuthenticated || Cabinet.hardwareControl.ContextOwner == ControlContext.PIX_QRCODE)
            {
                RestartPixKeepAliveTimer();
            }
            else
            {
                isPixKeepAliveActive = false;
                Cabinet.network.pixKeepAlive();
            }
        }

        private void RestartPixKeepAliveTimer()
        {
            isPixKeepAliveActive = true;
            pixKeepAliveElapsedTime = 0;
        }
    }

}
