/*
 * Keeps the cabinet out of play while it is disabled and works out how to get back out of that
 * state. On entry it stops network polling, refreshes the stored disable reason with the current
 * tilts and offline flag, subscribes to game and IO events, starts the status checker and tells
 * the game the cabinet is disabled. It then picks a recovery route from the reason type and the
 * state the cabinet was disabled from. Network results arriving in OnStateEvent drive a keepalive,
 * activate and rotate-key chain that ends in tryToReenableCabinet, which chooses the next state.
 * OnStateExit removes the checker and both subscriptions made on entry.
 */
using System;
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.network;
using com.telbeno.common.io;
using com.telbeno.common.log;
using com.telbeno.common.network;

namespace com.telbeno.cabinet.fsm
{
    internal class CabinetDisabledBehaviour : BaseBehaviour
    {
        private readonly ILog logger = LoggerFactory.getLogger(typeof(CabinetDisabledBehaviour));
        public override CabinetState runInState => CabinetState.CABINET_DISABLED;

        public override void OnStateEnter()
        {
            Cabinet.networkPoll.StopPolling();
            // Sends the current credit meter value to the game FSM's states as soon as the
            // disabled state is entered.
            Cabinet.gameFSM.DispatchEventInStates(GameEventType.CREDITS_UPDATED, Cabinet.model.credit_meter);

            // The reason is a reference type (it is set to null elsewhere), so the two assignments
            // below update the stored reason in place.
            var disableReason = Cabinet.status.currentDisabledReason;
            disableReason.currentTiltStatus = Cabinet.status.tilts;
            disableReason.offline = Cabinet.status.Offline;

            // Both callbacks and the checker are undone in OnStateExit, so each entry must be
            // paired with an exit to avoid duplicate registrations.
            Cabinet.gameEvents.registerCallback(OnGameEvent);
            Cabinet.ioEvents.registerCallback(IoEvents);
            Cabinet.status.startChecker();

            // Listeners receive a clone rather than the stored reason object itself.
            Cabinet.gameEvents.dispatch(GameEventType.GAME_CABINET_DISABLED, Cabinet.status.currentDisabledReason.clone());
            logger.PLAYER_DEBUG(LogCategory.PLAYER_ACTIVITY, "Dispatching 'GAME_CABINET_DISABLED'");
            // Branch order matters: the type checks come before the OPERATOR origin check. For
            // example, an OFFLINE_ERROR raised while in OPERATOR takes the offline retry route
            // rather than returning straight to OPERATOR.
            if (disableReason.type == CabinetDisableReasonType.AUTHORIZATION_ERROR)
            {
                // An authorization error drops the session and restarts activation at once, with
                // no delay.
                reactivate();
            }
            else if (disableReason.type == CabinetDisableReasonType.INVALID_VERSION || disableReason.type == CabinetDisableReasonType.PIX_CONNECTION_ERROR)
            {
                // Invalid version and Pix connection errors go back to ACTIVATION after 5 seconds.
                scheduler.schedule(TimeSpan.FromSeconds(5), delegate
                {
                    Cabinet.FSM.Go(CabinetState.ACTIVATION);
                }, false);
            }
            else if (disableReason.type == CabinetDisableReasonType.OFFLINE_ERROR)
            {
                // When offline with an invalid token, no active session and a pending jackpot
                // print, the cabinet goes straight to JACKPOT_LOCKED; the return skips the retry
                // below.
                if(hasJackpotPending())
                {
                    Cabinet.FSM.Go(CabinetState.JACKPOT_LOCKED);
                    return;
                }

                // After 5 seconds the cabinet re-activates if the session token is invalid,
                // otherwise it sends a keepalive. The resulting success or failure events continue
                // in OnStateEvent.
                scheduler.schedule(TimeSpan.FromSeconds(5), delegate
                {
                    if (Cabinet.model.isInvalidSessionToken)
                    {
                        Cabinet.network.activate(Cabinet.model.deviceId.Value, Cabinet.model.full_app_version, Cabinet.model.security_key.Value, Cabinet.model.serial_number.Value);
                    }
                    else
                    {
                        Cabinet.network.keepalive();
                    }
                }, false);
            }
            else if (disableReason.originalState == CabinetState.OPERATOR)
            {
                Cabinet.FSM.Go(CabinetState.OPERATOR);
            }
            else if (disableReason.type == CabinetDisableReasonType.LOCATION_NOT_OPEN_ERROR || disableReason.type == CabinetDisableReasonType.INVALID_VERSION)
            {
                // A closed location retries re-enabling through tryToReenableCabinet after 10
                // seconds.
                scheduler.schedule(TimeSpan.FromSeconds(10), delegate
                {
                    tryToReenableCabinet();
                }, true);
            }
            else if (disableReason.originalState == CabinetState.ACTIVATION)
            {
                // A cabinet disabled during activation goes back to ACTIVATION after 10 seconds.
                // The lambda captures disableReason as it was read on entry.
                scheduler.schedule(TimeSpan.FromSeconds(10), delegate
                {
                    Cabinet.FSM.Go(disableReason.originalState);
                }, false);
            } else
            {
                scheduler.schedule(TimeSpan.FromSeconds(10), delegate
                {
                    tryToReenableCabinet();
                }, false);
            }
        }

        /// <summary>
        /// True only when all three hold: the session token is invalid, no session is active, and a
        /// jackpot ticket print is pending.
        /// </summary>
        private bool hasJackpotPending()
        {
            return Cabinet.model.isInvalidSessionToken && !Cabinet.status.session_active && Cabinet.model.pendingJackpotTicketPrint.Value;
        }

        private void OnGameEvent(GameEvent gameEvent)
        {
            handleCommonGameEvents(gameEvent);

            switch (gameEvent.EventType)
            {
                case GameEventType.CABINET_PERFORM_CASHOUT:
                    // Cashout while disabled takes the offline route when the cabinet is offline
                    // or the printer reports issues.
                    if (Cabinet.status.Offline || Cabinet.status.HasPrinterIssues)
                    {
                        Cabinet.FSM.Go(CabinetState.CASHOUT_OFFLINE);
                    } else {
                        Cabinet.FSM.Go(CabinetState.CASHOUT);
                    }
                    break;
                case GameEventType.GAME_CABINET_TILTS_STATUS:
                    GameTiltStatusSender.instance.sendTiltStatus();
                    // Stores a clone of the current tilts in the reason. A re-enable attempt is
                    // made only when online; while offline, the network path handles recovery.
                    Cabinet.status.currentDisabledReason.currentTiltStatus = Cabinet.status.tilts.clone();

                    if(!Cabinet.status.Offline)
                    {
                        tryToReenableCabinet();
                    }
                    break;
            }
        }

        /// <summary>
        /// Clears the session flag and token before entering ACTIVATION.
        /// </summary>
        private void reactivate()
        {
            Cabinet.status.session_active = false;
            Cabinet.model.session_token = null;
            Cabinet.FSM.Go(CabinetState.ACTIVATION);
        }

        /// <summary>
        /// Decision order: cabinets that came from OPERATOR return there regardless of tilts.
        /// Otherwise, with no tilts, the reason is cleared and the target is ACTIVATION (session
        /// invalid, activation incomplete, or came from activation), then
        /// PENDING_TICKET_CONFIRMATION if a ticket is pending, else PREPARE_TO_ENABLE. With tilts,
        /// the reason becomes TILT_ERROR and is re-announced. Example: originalState CASHOUT, no
        /// tilts, valid token, activation done, no pending ticket leads to PREPARE_TO_ENABLE.
        /// </summary>
        private void tryToReenableCabinet()
        {
            if (Cabinet.status.currentDisabledReason.originalState == CabinetState.OPERATOR)
            {
                Cabinet.status.currentDisabledReason = null;
                Cabinet.FSM.Go(CabinetState.OPERATOR);
            }
            else if (!Cabinet.status.tilts.hasTilts) {
                // Read before the reason is nulled on the next line.
                var originalState = Cabinet.status.currentDisabledReason.originalState;
                Cabinet.status.currentDisabledReason = null;
                if (Cabinet.model.isInvalidSessionToken || !Cabinet.model.completeActivationSucceeded || originalState == CabinetState.ACTIVATION)
                {
                    Cabinet.FSM.Go(CabinetState.ACTIVATION);
                }
                else if (PrinterHelper.checkAndUpdatePendingTicket())
                {
                    Cabinet.FSM.Go(CabinetState.PENDING_TICKET_CONFIRMATION);
                }
                else
                {
                    Cabinet.FSM.Go(CabinetState.PREPARE_TO_ENABLE);
                }
            } else 
            {
                Cabinet.status.currentDisabledReason.type = CabinetDisableReasonType.TILT_ERROR;
                dispatchDisabledReasonUpdated();
            }
        }

        /// <summary>
        /// Only the dispatched clone's type is overridden, by the first live condition that
        /// matches, in this order: offline, tilts, location closed, terminal disabled. If none
        /// match, the stored type is kept. Example: online with tilts and the location closed
        /// yields TILT_ERROR.
        /// </summary>
        private void dispatchDisabledReasonUpdated()
        {
            var reason = Cabinet.status.currentDisabledReason;
            var dispatchReason = reason.clone();

            if (!Cabinet.status.online)
            {
                dispatchReason.type = CabinetDisableReasonType.OFFLINE_ERROR;
            } else if (Cabinet.status.tilts.hasTilts)
            {
                dispatchReason.type = CabinetDisableReasonType.TILT_ERROR;
            } else if (Cabinet.model.siteStatusInitialized() && !Cabinet.model.siteStatus.locationOpen)
            {
                dispatchReason.type = CabinetDisableReasonType.LOCATION_NOT_OPEN_ERROR;
            }
            else if (!Cabinet.status.terminalEnabled)
            {
                dispatchReason.type = CabinetDisableReasonType.TERMINAL_DISABLED;
            }

            Cabinet.gameEvents.dispatch(GameEventType.GAME_CABINET_DISABLED, dispatchReason);
        }

        /// <summary>
        /// Overrides the base hook with an empty body, so no invalid-session handling runs from it
        /// in this state.
        /// </summary>
        protected override void checkForInvalidSessionErrors(CabinetStateEvent stateEvent)
        {
        }

        public override void OnStateEvent(CabinetStateEvent stateEvent)
        {
            handleCommonStateEvents(stateEvent);
            handleCommonNetworkErrors(stateEvent);

            switch (stateEvent.EventType)
            {
                // End of the recovery chain (keepalive, then activate, then rotateKey): polling
                // resumes with the comm token before the re-enable attempt.
                case CabinetStateEventType.ROTATE_KEY_SUCCEEDED:
                    Cabinet.networkPoll.StartPolling(Cabinet.model.comm_token);
                    logger.DEBUG(LogCategory.PLAYER_ACTIVITY, "ACTIVATION PROCESS FINISHED, TRYING TO REENABLE CABINET");
                    tryToReenableCabinet();
                    break;
                // A successful activation continues the chain by rotating the key.
                case CabinetStateEventType.ACTIVATE_SUCCEEDED:
                {
                    Cabinet.network.rotateKey(Cabinet.model.deviceId.Value);
                    break;
                }
                case CabinetStateEventType.KEEPALIVE_SUCCEEDED:
                {
                    // A successful keepalive continues the chain with a full activation.
                    Cabinet.network.activate(Cabinet.model.deviceId.Value, Cabinet.model.full_app_version, Cabinet.model.security_key.Value, Cabinet.model.serial_number.Value);
                    break;
                }
                case CabinetStateEventType.ACTIVATE_FAILED:
                case CabinetStateEventType.ROTATE_KEY_FAILED:
                case CabinetStateEventType.KEEPALIVE_FAILED:
                {
                    // All three failure types carry a Response whose Message selects between
                    // retrying and disabling.
                    var response = (Response) stateEvent.Data;
                    if (response.Message == CabinetErrorReason.OFFLINE)
                    {
                        // Offline failures retry after 5 seconds: ACTIVATE_FAILED repeats
                        // activate, while ROTATE_KEY_FAILED and KEEPALIVE_FAILED both restart from
                        // keepalive.
                        scheduler.schedule(TimeSpan.FromSeconds(5), delegate
                        {
                            if (stateEvent.EventType == CabinetStateEventType.ACTIVATE_FAILED)
                            {
                                Cabinet.network.activate(Cabinet.model.deviceId.Value, Cabinet.model.full_app_version, Cabinet.model.security_key.Value, Cabinet.model.serial_number.Value);
                            }
                            else
                            {
                                Cabinet.network.keepalive();
                            }
                        }, false);
                    } else
                    {
                        // Any other message disables the cabinet with a reason derived from that
                        // message.
                        disableCabinetWithReasonByMessage(response);
                    }
                        break;
                }
                case CabinetStateEventType.INTERNET_CONNECTIVITY_CHANGED:
                    {
                        // Data is the new connectivity flag. It is passed to the poller first,
                        // then true attempts a re-enable and false disables with OFFLINE_ERROR.
                        var status = (bool)stateEvent.Data;
                        Cabinet.networkPoll.Connected = status;
                        if (status)
                        {
                            tryToReenableCabinet();
                        } else
                        {
                            disableCabinet(CabinetDisableReasonType.OFFLINE_ERROR, "LOST CONNECTION");
                        }
                        break;
                    }
                case CabinetStateEventType.TERMINAL_DISABLE_NOTIFICATION:
                    {
                        // Asks for device status; its GET_DEVICE_STATUS_SUCCEEDED reply triggers a
                        // re-enable attempt.
                        Cabinet.network.getDeviceStatus();
                        break;
                    }
                case CabinetStateEventType.GET_DEVICE_STATUS_SUCCEEDED:
                    {
                        tryToReenableCabinet();
                        break;
                    }
                case CabinetStateEventType.GENERIC_NOTIFICATION:
                    {
                        var notification = (GenericNotification)stateEvent.Data;
                        if (notification.nameEnum == GenericNotificationType.SITE_OPEN)
                        {
                            // Marks the site as enabled locally when site status exists; a null
                            // siteStatus is skipped, but the re-enable attempt still runs.
                            if (Cabinet.model.siteStatus != null)
                            {
                                Cabinet.model.siteStatus.answer.enabled = 1;
                            }
                            tryToReenableCabinet();
                        }
                        else if (notification.nameEnum == GenericNotificationType.SITE_CLOSED)
                        {
                            // A closed site only re-announces the reason; the computed type
                            // becomes LOCATION_NOT_OPEN_ERROR once the site status is initialized
                            // and closed.
                            dispatchDisabledReasonUpdated();
                        }

                        break;
                    }
                // Poll failures are handled as a no-op in this state.
                case CabinetStateEventType.POLL_NETWORK_FAILED:
                    {
                        break;
                    }
                default:
                    break;
            }
        }

        private void IoEvents(IOEvent ioEvent)
        {
            handleCommonIOEvents(ioEvent);
            // Common IO handling runs first, then the bill acceptor cash-in exit handling, for
            // every IO event.
            handleBillAcceptorCashinExit(ioEvent);
        }

        public override void OnStateExit()
        {
            // Undoes, in OnStateExit, the checker and the two callbacks registered in
            // OnStateEnter.
            Cabinet.status.stopChecker();
            Cabinet.ioEvents.unregisterCallback(IoEvents);
            Cabinet.gameEvents.unregisterCallback(OnGameEvent);
        }
    }
}
