/*
 * Runs the DROP state as two phases kept in Cabinet.status.currentDropPhase: entering sets
 * WAIT_STACKER_OPEN, the cashbox door opening moves it to WAIT_DROP_END, and the door closing
 * again records the drop and goes to PREPARE_TO_ENABLE. Each event first passes through the common
 * handlers of BaseBehaviour. The callbacks and the DROP context taken on enter are given back on
 * exit.
 */
using com.telbeno.cabinet.context;
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.log;
using com.telbeno.common.clock;
using com.telbeno.common.io;
using com.telbeno.common.log;
using com.telbeno.common.model;

namespace com.telbeno.cabinet.fsm
{
    /// <summary>
    /// State behaviour for DROP, entered once the session cashed out for a requested drop has its
    /// ticket confirmed. With the DROP context held, the cabinet waits for the cashbox door to open
    /// and close again; then the drop meters are closed and it goes back to PREPARE_TO_ENABLE.
    /// </summary>
    public class CabinetDropBehaviour : BaseBehaviour
    {
        private readonly ILog logger = LoggerFactory.getLogger(typeof(CabinetDropBehaviour));

        public override CabinetState runInState => CabinetState.DROP;

        public override void OnStateEnter()
        {
            // The request is cleared as soon as the drop starts, before any door has moved.
            Cabinet.model.dropRequested = false;
            Cabinet.status.currentDropPhase = DropPhase.WAIT_STACKER_OPEN;
            Cabinet.ioEvents.registerCallback(OnIOEvent);
            Cabinet.gameEvents.registerCallback(OnGameEvent);
            // DROP is entered with no callback, so while it owns the controls the button and key
            // events reach no one.
            Cabinet.hardwareControl.contextEnter(ControlContext.DROP);
            Cabinet.gameEvents.dispatch(GameEventType.GAME_GO_TO_DROP);
            Cabinet.gameEvents.dispatch(GameEventType.GAME_DROP_STATUS_UPDATED, Cabinet.status.currentDropPhase.ToString());
        }

        private void OnGameEvent(GameEvent gameEvent)
        {
            handleCommonGameEvents(gameEvent);
        }

        private void OnIOEvent(IOEvent ioEvent)
        {
            handleCommonIOEvents(ioEvent);

            // The phase checks keep the order strict: a close before an open, or a second open,
            // changes nothing.
            if (ioEvent.Data is DoorType door && door == DoorType.CASHBOX)
            {
                if (ioEvent.EventType == IOEventType.DOOR_OPENED && Cabinet.status.currentDropPhase == DropPhase.WAIT_STACKER_OPEN)
                {
                    Cabinet.status.currentDropPhase = DropPhase.WAIT_DROP_END;
                    Cabinet.gameEvents.dispatch(GameEventType.GAME_DROP_STATUS_UPDATED, Cabinet.status.currentDropPhase.ToString());
                }
                else if (ioEvent.EventType == IOEventType.DOOR_CLOSED && Cabinet.status.currentDropPhase == DropPhase.WAIT_DROP_END)
                {
                    // The drop meters and lastDropTime are written before the phase resets and the
                    // state changes.
                    Cabinet.ramManager.Meters.dropRequested();
                    Cabinet.model.lastDropTime.Value = GlobalClock.NowISO8601();
                    Cabinet.status.currentDropPhase = DropPhase.NONE;
                    LogHelper.saveHistoricalLog("DROP FINISHED");
                    Cabinet.gameEvents.dispatch(GameEventType.GAME_DROP_FINISHED);
                    Cabinet.FSM.Go(CabinetState.PREPARE_TO_ENABLE);
                }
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
            // Leaving DROP gives the controls back to the context held below it, and the button
            // state is worked out again.
            Cabinet.hardwareControl.contextExit(ControlContext.DROP);
        }
    }
}
