/*
 * Runs the base game while a play is in progress. When the reveal ends or a rollup starts, it
 * returns the machine to BASE_GAME_IDLE, re-enters the idle hardware context and signals the end
 * of the total-win rollup. A rollup-ended event does the same only under the guid check described
 * below. rollupStartedOnThisBehavior records whether a rollup start arrived during this state,
 * which decides whether a later rollup-ended event may end the play. Detected verification moves
 * to SYSTEM_VERIFICATION, and a lobby request calls goToLobby.
 */
using System;

using com.telbeno.cabinet.context;
using com.telbeno.cabinet.fsm;
using com.telbeno.cabinet.network;
using com.telbeno.common.fsm;
using com.telbeno.common.log;
using com.telbeno.common.model;
using com.telbeno.cabinet.events;

using UnityEngine;

namespace com.telbeno.cabinet.gamefsm
{
    public class BaseGamePlayingBehavior : InGameEnabledBehavior
    {
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(BaseGamePlayingBehavior));

        /// <summary>
        /// Reset on each entry. Once set, the rollup-ended event no longer ends the play, because
        /// the start already did.
        /// </summary>
        private bool rollupStartedOnThisBehavior = false;

        public override GameState getState() {
            return GameState.BASE_GAME_PLAYING;
        }
            
        public override void processInternalEvents(GameStateEvent eventObj)
        {
            if (eventObj.EventType == GameEventType.REVEAL_END)
            {
                EndGamePlay();
                return;
            }            
            if (eventObj.EventType == GameEventType.DETECTED_OPERATION_PASSED_GATES_VERIFICATION)
            {
                Cabinet.gameFSM.transition(GameState.SYSTEM_VERIFICATION);
                return;
            }
            if (eventObj.EventType == GameEventType.ON_GENERIC_WIN_AMOUNT_ROLLUP_STARTED)
            {
                rollupStartedOnThisBehavior = true;
                TakeGameRecall("Rollup Started", 0f);
                EndGamePlay();
                return;
            }
            if (eventObj.EventType == GameEventType.ON_GENERIC_WIN_AMOUNT_ROLLUP_ENDED)
            {
                // With no rollup start seen in this state, the ended event ends the play only if
                // its Guid payload equals the current play's guid. A rollup ending for another
                // play leaves this one running.
                if (!rollupStartedOnThisBehavior)
                {
                    Guid key = (Guid)eventObj.Data;
                    Guid exitGuid = Cabinet.model.currentPlay.guid;

                    if (key == exitGuid)
                    {
                        EndGamePlay();
                    }
                }

                // The "Rollup Ended" recall is taken whether or not the play ended.
                TakeGameRecall("Rollup Ended", 0f);
                return;
            }

            switch (eventObj.EventType)
            {
                case GameEventType.REQUEST_LOBBY_EXIT:
                    goToLobby();
                    break;                
            }
        }

        private void EndGamePlay()
        {
            // The idle hardware context is entered before the transition, so game controller input
            // is routed to idle handling as the state changes.
            hardwareControl.contextEnter(ControlContext.CTX_GAME_IDLE, gameController.OnHardwareControl);
            Cabinet.gameEvents.dispatch(GameEventType.GENERIC_TOTAL_WIN_ROLLUP_END);
            Cabinet.gameFSM.transition(GameState.BASE_GAME_IDLE);
        }

        public override void onStateEnter() {
            Cabinet.gameEvents.registerCallback(OnGameEvent);
            logger.PLAYER_DEBUG(LogCategory.STATE, "Entering state: BASE GAME PLAYING");
            rollupStartedOnThisBehavior = false;
            LogHelper.saveHistoricalLog("ENTERED GAME PLAY");
        }
        public override void onStateUpdate(float deltaTime) { 
        }
        public override void onStateExit() {
            Cabinet.gameEvents.unregisterCallback(OnGameEvent);
            logger.PLAYER_DEBUG(LogCategory.STATE, "Leaving state: BASE GAME PLAYING");
            LogHelper.saveHistoricalLog("EXITED GAME PLAY");
        }
    }
}
