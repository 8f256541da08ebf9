/*
 * Holds the cabinet on the operator screen. On entry it subscribes to IO and game events, asks the
 * game to show the operator screen and starts the tilts checker; exit stops the checker and
 * unsubscribes. Leaving is driven only by CABINET_EXIT_OPERATOR: with Data true it only logs,
 * otherwise it records an admin logout and chooses the next state.
 */
using com.telbeno.cabinet.context;
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.log;
using com.telbeno.common.io;
using com.telbeno.common.log;

namespace com.telbeno.cabinet.fsm
{
    public class CabinetOperatorBehaviour : BaseBehaviour
    {
        private readonly ILog logger = LoggerFactory.getLogger(typeof(CabinetOperatorBehaviour));

        public override CabinetState runInState => CabinetState.OPERATOR;

        public override void OnStateEnter()
        {
            Cabinet.ioEvents.registerCallback(OnIOEvent);
            Cabinet.gameEvents.registerCallback(OnGameEvent);
            Cabinet.gameEvents.dispatch(GameEventType.GAME_GO_TO_OPERATOR_SCREEN);

            TiltsHelper.startChecker();
        }

        private void OnGameEvent(GameEvent gameEvent)
        {
            switch (gameEvent.EventType)
            {
                case GameEventType.CABINET_EXIT_OPERATOR:
                    // Null or false Data counts as a real logout; only true is treated as an
                    // automatic return.
                    if (gameEvent.Data != null && (bool)gameEvent.Data)
                    {
                        logger.DEBUG(LogCategory.OPERATOR_MENU, "Exiting Operator screen, will return automatically");
                    }
                    else
                    {
                        LogHelper.saveAuditLogEvent(EventLog.LogType.SECURITY, EventLog.LogCode.LOGOUT, "ADMIN KEY LOGOUT");

                        // With a valid, active session the cabinet goes back to CASHOUT if it came
                        // from there, otherwise to PREPARE_TO_ENABLE; without one it goes to
                        // ACTIVATION. GAME_EXIT_OPERATOR is sent after the transition.
                        if (!Cabinet.model.isInvalidSessionToken && Cabinet.status.session_active)
                        {
                            if (Cabinet.FSM.previousState == CabinetState.CASHOUT)
                            {
                                Cabinet.FSM.Go(CabinetState.CASHOUT);
                            } else
                            {
                                Cabinet.FSM.Go(CabinetState.PREPARE_TO_ENABLE);
                            }
                        }
                        else
                        {
                            Cabinet.FSM.Go(CabinetState.ACTIVATION);
                        }
                        Cabinet.gameFSM.DispatchEventInStates(GameEventType.GAME_EXIT_OPERATOR, null);
                    }
                    break;
            }
        }

        public override void OnStateEvent(CabinetStateEvent stateEvent)
        {
            // Only common state handling runs here; unlike the other states, network errors get no
            // handling of their own.
            handleCommonStateEvents(stateEvent);            
        }

        private void OnIOEvent(IOEvent ioEvent)
        {
            handleCommonIOEvents(ioEvent);
        }

        public override void OnStateExit()
        {
            TiltsHelper.stopChecker();
            Cabinet.gameEvents.unregisterCallback(OnGameEvent);
            Cabinet.ioEvents.unregisterCallback(OnIOEvent);
        }
    }
}
