using com.telbeno.cabinet.events;
using com.telbeno.common.io;
using com.telbeno.common.log;
using com.telbeno.common.model;

namespace com.telbeno.cabinet.fsm
{
    /// <summary>
    /// State behaviour for JACKPOT_LOCKED, entered while a jackpot ticket is still to be printed.
    /// The cabinet stays locked until the player confirms the jackpot; then the jackpot ticket
    /// prints and, as after a cash-out, the server is told in PENDING_TICKET_CONFIRMATION.
    /// </summary>
    public class CabinetJackpotLockedBehaviour : BaseBehaviour
    {
        private readonly ILog logger = LoggerFactory.getLogger(typeof(CabinetJackpotLockedBehaviour));

        public override CabinetState runInState => CabinetState.JACKPOT_LOCKED;

        public override void OnStateEnter()
        {
            Cabinet.ioEvents.registerCallback(OnIOEvent);
            Cabinet.gameEvents.registerCallback(OnGameEvent);
            // After a restart only the persisted pending print is left: locking again holds the
            // JACKPOT_LOCKED context.
            if (!Cabinet.model.jackpotLocked)
            {
                Cabinet.model.jackpotLocked = true;
            }
            Cabinet.model.isJackpotConfirmedByUser = false;
            Cabinet.gameEvents.dispatch(GameEventType.GAME_JACKPOT_LOCK);
        }

        private void OnGameEvent(GameEvent gameEvent)
        {
            handleCommonGameEvents(gameEvent);

            if (gameEvent.EventType == GameEventType.CABINET_JACKPOT_CONFIRMED_BY_USER && !Cabinet.model.isJackpotConfirmedByUser)
            {
                if (PrinterHelper.configureLastTicket(TicketType.PRIZE))
                {
                    Cabinet.model.isJackpotConfirmedByUser = true;
                    PrinterHelper.printLastTicket(true);
                }
                else
                {
                    logger.ERROR(LogCategory.TICKET, "JACKPOT TICKET COULD NOT BE CONFIGURED, CABINET STAYS LOCKED");
                }
            }
        }

        private void OnIOEvent(IOEvent ioEvent)
        {
            handleCommonIOEvents(ioEvent);

            switch (ioEvent.EventType)
            {
                // Both printer outcomes unlock and go to PENDING_TICKET_CONFIRMATION. A failed
                // print also shows the ticket on screen.
                case IOEventType.TICKET_PRINTER_SUCCEEDED:
                    Cabinet.model.jackpotLocked = false;
                    Cabinet.gameEvents.dispatch(GameEventType.GAME_JACKPOT_FINISHED);
                    Cabinet.FSM.Go(CabinetState.PENDING_TICKET_CONFIRMATION);
                    break;
                case IOEventType.TICKET_PRINTER_FAILED:
                    Cabinet.model.jackpotLocked = false;
                    PrinterHelper.showTicketPrintInScreen();
                    Cabinet.gameEvents.dispatch(GameEventType.GAME_JACKPOT_FINISHED);
                    Cabinet.FSM.Go(CabinetState.PENDING_TICKET_CONFIRMATION);
                    break;
            }
        }

        public override void OnStateEvent(CabinetStateEvent stateEvent)
        {
            handleCommonStateEvents(stateEvent);
        }

        public override void OnStateExit()
        {
            Cabinet.ioEvents.unregisterCallback(OnIOEvent);
            Cabinet.gameEvents.unregisterCallback(OnGameEvent);
        }
    }
}
