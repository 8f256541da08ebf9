/*
 * Runs the bonus round. BONUS_END returns the machine to BASE_GAME_PLAYING, and a rollup start
 * only takes a game recall without leaving the state. A lobby request is only recorded in
 * gameModel.lobbyRequested. Other events are ignored here and are not passed to the base handler.
 */
using com.telbeno.cabinet.fsm;
using com.telbeno.common.fsm;
using com.telbeno.common.log;
using com.telbeno.cabinet.events;

using UnityEngine;

namespace com.telbeno.cabinet.gamefsm
{
    public class BonusPlayingBehavior : InGameEnabledBehavior
    {
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(BonusPlayingBehavior));


        public override GameState getState() {
            return GameState.BONUS_PLAYING;
        }
            
        public override void processInternalEvents(GameStateEvent eventObj)
        {
            if (eventObj.EventType == GameEventType.BONUS_END)
            {
                Cabinet.gameFSM.transition(GameState.BASE_GAME_PLAYING);
                return;
            }
            if (eventObj.EventType == GameEventType.ON_GENERIC_WIN_AMOUNT_ROLLUP_STARTED)
            {
                TakeGameRecall("Rollup Started", 0f);
                return;
            }            
            if (eventObj.EventType == GameEventType.REQUEST_LOBBY_EXIT)
            {
                // The flag is set instead of calling goToLobby, so the bonus state stays active
                // until BONUS_END.
                Cabinet.gameModel.lobbyRequested = true;
                return;
            }
        }
        public override void onStateEnter() {
            Cabinet.gameEvents.registerCallback(OnGameEvent);
            logger.PLAYER_DEBUG(LogCategory.STATE, "Entering state: BONUS PLAYING");
            LogHelper.saveHistoricalLog("ENTERED BONUS");
        }
        public override void onStateUpdate(float deltaTime) { 
        }
        public override void onStateExit() {
            Cabinet.gameEvents.unregisterCallback(OnGameEvent);
            logger.PLAYER_DEBUG(LogCategory.STATE, "Leaving state: BONUS PLAYING");
            LogHelper.saveHistoricalLog("EXITED BONUS");
        }
    }
}
