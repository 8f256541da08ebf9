/*
 * Confirms to the server that the last printed ticket was printed before the cabinet can be
 * enabled again. The pendingSessionPostTicketConfirmation flag marks the first entry: on that
 * entry, a voucher while offline goes to CABINET_DISABLED without sending, while later entries
 * send the confirmation directly. Success and two known failure messages clear the pending ticket
 * and move to DROP or PREPARE_TO_ENABLE; other failures disable the cabinet by message.
 */
using com.telbeno.cabinet.context;
using com.telbeno.cabinet.events;
using com.telbeno.common.log;
using com.telbeno.common.model;

namespace com.telbeno.cabinet.fsm {
    public class CabinetPendingTicketConfirmationBehaviour : BaseBehaviour {
        private readonly ILog logger = LoggerFactory.getLogger(typeof(CabinetPrepareToEnableBehaviour));
        public override CabinetState runInState => CabinetState.PENDING_TICKET_CONFIRMATION;

        public override void OnStateEnter() {
            // The flag is set before the offline check, so re-entering after a disable skips the
            // check and sends the confirmation.
            if(!Cabinet.model.pendingSessionPostTicketConfirmation.ThreadSafeValue) {
                Cabinet.model.pendingSessionPostTicketConfirmation.ThreadSafeValue = true;
                if (Cabinet.model.lastTicketPrinted.Value.type == TicketType.VOUCHER)
                {
                    if(Cabinet.status.Offline) {
                        Cabinet.FSM.Go(CabinetState.CABINET_DISABLED);
                        return;
                    }
                }
            }
            PrinterHelper.confirmToServerTicketWasPrinted();
        }

        public override void OnStateEvent(CabinetStateEvent stateEvent) {
            handleCommonStateEvents(stateEvent);
            handleCommonNetworkErrors(stateEvent);

            switch (stateEvent.EventType) {
                case CabinetStateEventType.SEND_PRINT_TICKET_CONFIRMATION_SUCCEEDED: {
                    clearPendingTicketAndGoToPrepareToEnable();
                        Cabinet.gameEvents.dispatch(GameEventType.GAME_TICKET_CONFIRMED_AT_SERVER, Cabinet.model.lastTicketPrinted.Value);
                    break;
                }

                case CabinetStateEventType.SEND_PRINT_TICKET_CONFIRMATION_FAILED: {
                    var response = (com.telbeno.common.network.Response) stateEvent.Data;
                    logger.ERROR(LogCategory.PRINTER, "PENDING Failed to confirm pending Ticket. REASON: ", response.Message);
                    logger.ERROR(LogCategory.PRINTER, "PENDING Failed Pending Ticket: ", Cabinet.model.lastTicketPrinted.Value);
                    // Messages are matched exactly. "Already processed" is treated like a success,
                    // including the dispatch, while "Not found." clears the ticket without
                    // dispatching.
                    switch (response.Message)
                    {
                        case "Transaction has already been processed":
                            clearPendingTicketAndGoToPrepareToEnable();
                            Cabinet.gameEvents.dispatch(GameEventType.GAME_TICKET_CONFIRMED_AT_SERVER, Cabinet.model.lastTicketPrinted.Value);
                            break;

                        case "Not found.":
                            clearPendingTicketAndGoToPrepareToEnable();
                            break;

                        default:
                            disableCabinetWithReasonByMessage((com.telbeno.common.network.Response) stateEvent.Data);
                            break;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Empties the pending session, confirms the ticket locally, ends any end-of-day cashout
        /// and announces cashout success.
        /// </summary>
        private void clearPendingTicket()
        {
            Cabinet.model.pendingSession.Value = "";
            PrinterHelper.confirmLastPrintedTicket();
            Cabinet.model.performingEndOfDayCashout = false;
            Cabinet.gameEvents.dispatch(GameEventType.GAME_CASHOUT_SUCCEEDED);
        }

        private void clearPendingTicketAndGoToPrepareToEnable()
        {
            clearPendingTicket();
            // A requested drop takes precedence over returning to PREPARE_TO_ENABLE.
            if (Cabinet.model.dropRequested)
                Cabinet.FSM.Go(CabinetState.DROP);
            else
                Cabinet.FSM.Go(CabinetState.PREPARE_TO_ENABLE);
        }

        public override void OnStateExit()
        {
            // Leaves the PROCESSING_CASHOUT hardware context on every exit, whichever path led out
            // of this state.
            Cabinet.hardwareControl.contextExit(ControlContext.PROCESSING_CASHOUT);
        }
    }
}
