/*
 * Handles a cashout while the server is reachable: on entry it starts the status checker and
 * requests the current session, and when that exact request succeeds it prints a cashout ticket
 * configured with amount 0. Either printer outcome moves to PENDING_TICKET_CONFIRMATION, while a
 * failed session request or certain disable reasons move to CASHOUT_OFFLINE instead.
 */
using System;

using com.telbeno.common.io;
using com.telbeno.common.log;
using com.telbeno.common.model;

namespace com.telbeno.cabinet.fsm
{
    public class CabinetCashoutBehaviour : BaseBehaviour
    {
        readonly ILog logger = LoggerFactory.getLogger(typeof(CabinetCashoutBehaviour));
        Guid step_1;
        public override CabinetState runInState { get { return CabinetState.CASHOUT; } }

        public override void OnStateEnter()
        {

            Cabinet.ioEvents.registerCallback(IoEvents);
            Cabinet.status.startChecker();
            step_1 = Cabinet.network.getCurrentSession();
        }

        private void IoEvents(IOEvent ioEvent)
        {
        
         handleCommonIOEvents(ioEvent);
            switch (ioEvent.EventType)
            {
                case IOEventType.TICKET_PRINTER_SUCCEEDED:
                   Cabinet.FSM.Go(CabinetState.PENDING_TICKET_CONFIRMATION);
                    break;
                // A failed print still goes to ticket confirmation, and the ticket is then shown
                // on screen.
                case IOEventType.TICKET_PRINTER_FAILED:

                  Cabinet.FSM.Go(CabinetState.PENDING_TICKET_CONFIRMATION);
                  PrinterHelper.showTicketPrintInScreen();

                    break;
            }

        }


        private static void performCashout()
        {
            PrinterHelper.configureLastTicket( TicketType.CASHOUT,0);
            PrinterHelper.printLastTicket(true);
        }

        public override void OnStateEvent(CabinetStateEvent stateEvent)
        {
            handleCommonStateEvents(stateEvent);
            handleCommonNetworkErrors(stateEvent);

            switch (stateEvent.EventType)
            {
              
                case CabinetStateEventType.GET_CURRENT_SESSION_SUCEEDED:
                    if (stateEvent.Id != step_1) break;
                    performCashout();
                    break;
                case CabinetStateEventType.GET_CURRENT_SESSION_FAILED:
                    // Only the failure of this state's own request switches to offline cashout.
                    if (stateEvent.Id == step_1)
                    {
                        Cabinet.FSM.Go(CabinetState.CASHOUT_OFFLINE);
                    }
                    break;
            }

        }


        /// <summary>
        /// Replaces the base behaviour without calling it: only offline, authorization, or tilt
        /// reasons with printer errors present redirect to CASHOUT_OFFLINE; any other reason is
        /// ignored while this state runs.
        /// </summary>
        public override void disableCabinet(CabinetDisableReasonType type, string message)
        {
     

           if( type == CabinetDisableReasonType.OFFLINE_ERROR ||
                type == CabinetDisableReasonType.AUTHORIZATION_ERROR ||
                (type == CabinetDisableReasonType.TILT_ERROR && Cabinet.status.tilts.hasPrinterErrors)
                )
            {
                Cabinet.FSM.Go(CabinetState.CASHOUT_OFFLINE);
            }
        }

        public override void OnStateExit()
        {
            // Stops the checker started in OnStateEnter.
            Cabinet.status.stopChecker();
            Cabinet.ioEvents.unregisterCallback(IoEvents);
        
        }

    }



}
