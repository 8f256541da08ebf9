/*
 * Prints a cashout ticket without server confirmation, then disables the cabinet whatever the
 * printer reports. On entry, if a bill is still waiting for stack confirmation, the ticket is
 * configured with that bill's amount and the game is sent a credits update carrying the last
 * printed ticket; otherwise the amount is 0. Both printer outcomes reset the credits meter and
 * move to CABINET_DISABLED, and only success also tells the game the cashout succeeded.
 */
using com.telbeno.cabinet.events;
using com.telbeno.common.io;
using com.telbeno.common.log;
using com.telbeno.common.model;
using Context = com.telbeno.cabinet.context;

namespace com.telbeno.cabinet.fsm
{
    public class CabinetCashoutOfflineBehaviour : BaseBehaviour

    {   readonly ILog logger = LoggerFactory.getLogger(typeof(CabinetCashoutOfflineBehaviour));
        public override CabinetState runInState => CabinetState.CASHOUT_OFFLINE;



        public override void OnStateEnter()
        {
            Cabinet.ioEvents.registerCallback(IoEvents);
            Cabinet.status.startChecker();


           


            if (TiltsHelper.isWaitingStackConfirmation())
            {
                // Example: a bill whose amount is 20 still waiting for stacking configures the
                // ticket with 20 instead of 0.
                int currentBillValue = Cabinet.model.currentBillState.Value.amount;
                PrinterHelper.configureLastTicket(TicketType.CASHOUT, currentBillValue);
                TicketInfo printedTicket = Cabinet.model.lastTicketPrinted.Value;
                Cabinet.gameFSM.DispatchEventInStates(GameEventType.GAME_CREDITS_UPDATED, printedTicket);
            }
            else
            {
                PrinterHelper.configureLastTicket(TicketType.CASHOUT, 0);
            }
            PrinterHelper.printLastTicket(true);
        }


        private void IoEvents(IOEvent ioEvent)
        {

        handleCommonIOEvents(ioEvent);

            switch (ioEvent.EventType)
            {
                case IOEventType.TICKET_PRINTER_SUCCEEDED:
                    resetCreditsMeter();
                    logger.ERROR(LogCategory.PRINTER, "Ticket printer SUCCEDED, dispatch and Go to state disabled ");
                    Cabinet.gameEvents.dispatch(GameEventType.GAME_CASHOUT_SUCCEEDED);
                    Cabinet.FSM.Go(CabinetState.CABINET_DISABLED);
                    break;
                case IOEventType.TICKET_PRINTER_FAILED:
                    PrinterHelper.showTicketPrintInScreen();
                    logger.ERROR(LogCategory.PRINTER, "Ticket printer FAILED, dispatch and Go to state disabled ");
                    resetCreditsMeter();
                    Cabinet.FSM.Go(CabinetState.CABINET_DISABLED);
                    break;
            }

        }

        /// <summary>
        /// No state events are handled here; the state advances only through printer IO events.
        /// </summary>
        public override void OnStateEvent(CabinetStateEvent stateEvent)
        {

        }

        public override void OnStateExit()
        {
            // Exit releases the PROCESSING_CASHOUT hardware context and stops the checker started
            // on entry.
            Cabinet.hardwareControl.contextExit(Context.ControlContext.PROCESSING_CASHOUT);

            Cabinet.status.stopChecker();
            Cabinet.ioEvents.unregisterCallback(IoEvents);
        }


    }
}
