/*
 * Invalid state of the game FSM: entering it only logs a debug message, and internal events are
 * ignored, so nothing here moves the machine to another state.
 */
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.fsm;
using com.telbeno.common.fsm;
using com.telbeno.common.log;


namespace com.telbeno.cabinet.gamefsm {
    public class GameInvalidStateBehaviour : State<GameState, GameStateEvent> {
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(GameInvalidStateBehaviour));

        public override GameState getState() {
            return GameState.GAME_INVALID;
        }

        public override void processInternalEvents(GameStateEvent eventObj) {
    
        }

        public override void onStateEnter() {
            logger.DEBUG(LogCategory.NULL, "entering in game invalid state");
        }
    
    }
}
