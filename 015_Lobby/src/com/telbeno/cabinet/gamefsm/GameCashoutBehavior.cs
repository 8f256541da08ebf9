/*
 * CASHOUT state: it waits for an install-ticket success, normal or bonus, then moves to LOBBY if
 * the terminal is in the lobby and to DEMO otherwise. Its own handler is registered after the base
 * common handler on entry and removed with it on exit. The base handler also reacts to
 * INSTALLTICKET_REQUEST_SUCCESS.
 */
using com.telbeno.common.fsm;
using com.telbeno.common.log;
using com.telbeno.cabinet.events;

namespace com.telbeno.cabinet.gamefsm
{
    public class GameCashoutBehavior : BaseGameBehavior
    {
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(GameCashoutBehavior));
        /// <summary>
        /// GameCashoutBehavior.cs
        /// </summary>
        public override fsm.GameState getState()
        {
            return fsm.GameState.CASHOUT;
        }

        public override void onStateEnter()
        {
            logger.DEBUG(LogCategory.PERSIST, "entering into cashout");
            base.onStateEnter();
            Cabinet.gameEvents.registerCallback(OnGameEvent);
        }

        private void OnGameEvent(GameEvent gameEvent)
        {
            switch (gameEvent.EventType)
            {
                case server.events.GameEventType.INSTALLTICKET_REQUEST_SUCCESS:
                case server.events.GameEventType.INSTALLTICKET_RESPONSE_BONUS_SUCCESS:
                    // The target state is decided when the event arrives, from the terminal's
                    // current inLobby flag.
                    Cabinet.gameFSM.transition(GameTerminal.Instance.inLobby ? fsm.GameState.LOBBY : fsm.GameState.DEMO);
                    break;
            }
        }

        public override void onStateExit()
        {
            base.onStateExit();
            Cabinet.gameEvents.unregisterCallback(OnGameEvent);
        }
    }
}
