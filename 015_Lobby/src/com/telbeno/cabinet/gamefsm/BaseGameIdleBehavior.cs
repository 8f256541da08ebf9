/*
 * Runs the base game's idle state between plays. It turns play requests, results or tickets,
 * server errors, rollup notices and game-info screens into changes to Cabinet.status and
 * Cabinet.model flags and into state machine transitions. A play starts with a play request, which
 * sets playStarted. A later result or ticket event sets inGame and moves to BASE_GAME_PLAYING;
 * while playStarted is false those events are ignored. onStateEnter registers OnGameEvent with
 * Cabinet.gameEvents and clears the play flags, and onStateExit unregisters it. onStateUpdate
 * refreshes credits on a cooldown and ends a delayed play after two seconds.
 */
using System;

using com.telbeno.cabinet.context;
using com.telbeno.cabinet.fsm;
using com.telbeno.cabinet.network;
using com.telbeno.common.fsm;
using com.telbeno.common.log;
using com.telbeno.common.model;
using com.telbeno.common.network;
using com.telbeno.common.utils;
using com.telbeno.cabinet.events;

using UnityEngine;
using UnityEngine.SceneManagement;
using offlinePlayHandlerNS;


namespace com.telbeno.cabinet.gamefsm
{
    public class BaseGameIdleBehavior : InGameEnabledBehavior
    {
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(BaseGameIdleBehavior));

        /// <summary>
        /// Six-slot argument buffer for the play log line, held as a field and refilled on each
        /// play request.
        /// </summary>
        object[] logArgs = new object[6];

        /// <summary>
        /// True only while this behavior has entered CTX_TERMINAL for an open game-info screen, so
        /// GAMEINFO_CLOSED exits that context only if it was entered here.
        /// </summary>
        private bool gameInfoActive = false;
        /// <summary>
        /// Set when a rollup is cut over to the historical view, which suppresses the "Rollup
        /// Ended" recall; cleared when a new rollup starts and on state entry.
        /// </summary>
        private bool rollupInterrupted = false;

        /// <summary>
        /// Set when the server answers that the game waits for an additional deal; onStateUpdate
        /// then counts endPlayTimer up to 2 seconds before ending the play.
        /// </summary>
        private bool playDelayed = false;
        /// <summary>
        /// Both timers only advance while gameIsFullyLoaded is true.
        /// </summary>
        private float creditUpdateTimer = 0f;
        private float endPlayTimer = 0f;

        public override GameState getState()
        {
            return GameState.BASE_GAME_IDLE;
        }

        public override void processInternalEvents(GameStateEvent eventObj)
        {
            object data = eventObj.Data;

            switch (eventObj.EventType)
            {
                case GameEventType.STATE_BASE_IDLE_START_TASK:
                    accumulatedTime = 0f;
                    break;
                case GameEventType.AUTOAPI_PLAY_REQUESTED:
                    LogHelper.saveHistoricalLog("PRESSED PLAY BUTTON");
                    // Only the first press counts: playStarted stays set until the play ends, and
                    // every result and ticket case below checks it.
                    if (!Cabinet.status.playStarted)
                    {
                        // The payload is expected to be an (InputMode, wager, cash) tuple, which
                        // is unpacked only for the log line.
                        Cabinet.status.playStarted = true;

                        (InputMode inputMode, int wager, int cashUsed) = ((InputMode, int, int))data;

                        logArgs[0] = "User pressed PLAY with INPUT MODE '";
                        logArgs[1] = inputMode;
                        logArgs[2] = "', WAGER ";
                        logArgs[3] = wager;
                        logArgs[4] = " and CASH ";
                        logArgs[5] = cashUsed;
                        logger.PLAYER_DEBUG(LogCategory.STATE, logArgs);
                    }
                    break;
                case GameEventType.GAMEPLAY_RESULTS_RECEIVED:
                    // The PIX confirm message is refreshed on every results event, even one
                    // ignored below because no play has started.
                    gameTerminal.screenController.pixConfirmBetPopup.SetMessage(Cabinet.model.pixConfirmBetMessage);

                    if (Cabinet.status.playStarted)
                    {
                        Cabinet.status.inGame = true;
                        GamePlayResultsAnswer playResult = (GamePlayResultsAnswer)data;
                        // A positive print_jackpot_ticket locks the jackpot. For example, 1 gives
                        // true and 0 gives false.
                        Cabinet.model.jackpotLocked = playResult.print_jackpot_ticket > 0;

                        // The ticket JSON is read as ticket["ticket"]["id"] and ["total_prize"].
                        // The prize is in cents and is turned into a dollar string only for the
                        // historical log.
                        int ticket_id = (int)playResult.ticket["ticket"]["id"];

                        string amountDolarString = MoneyUtils.centsToDollarString((int)playResult.ticket["ticket"]["total_prize"]);

                        LogHelper.saveHistoricalLog($"TICKET ARRIVED FROM SERVER GAMEID: {playResult.game_id} ID: {ticket_id}  PRIZE: {amountDolarString}");

                        // Listeners get the full results through STATE_BASE_FEATURE_RECEIVED
                        // before the machine moves to BASE_GAME_PLAYING.
                        Cabinet.gameEvents.dispatch(GameEventType.STATE_BASE_FEATURE_RECEIVED, playResult);
                        Cabinet.gameFSM.transition(GameState.BASE_GAME_PLAYING);
                    }
                    break;
                case GameEventType.LOCAL_TICKET:
                    // A local ticket goes ahead only if the current play is marked local; its ids
                    // come from Cabinet.model.currentPlay, not from the event data.
                    bool local_ticket = Cabinet.model.currentPlay.local;
                    if (Cabinet.status.playStarted && local_ticket)
                    {
                        Cabinet.status.inGame = true;
                        LogHelper.saveHistoricalLog($"TICKET FROM SAMPLES  GAMEID: {Cabinet.model.currentPlay.gameId}  ID: {Cabinet.model.currentPlay.ticketId}");
                        Cabinet.gameFSM.transition(GameState.BASE_GAME_PLAYING);
                    }
                    break;
                case GameEventType.RANDOM_TICKET:

                    if (Cabinet.status.playStarted)
                    {
                        Cabinet.status.inGame = true;
                        // A dummy ticket string is drawn from OfflinePlayHandler and dispatched
                        // again under the same RANDOM_TICKET type with that string as data.
                        string randomTicket = OfflinePlayHandler.Instance.GetRandomDummyTicket();
                        Cabinet.gameEvents.dispatch(GameEventType.RANDOM_TICKET, randomTicket);
                        Cabinet.gameFSM.transition(GameState.BASE_GAME_PLAYING);
                    }
                    break;
                case GameEventType.STATE_BASE_ERROR_RECEIVED:
                    // playLocked is cleared on every error event, even when no play has started.
                    Cabinet.model.playLocked = false;

                    if (Cabinet.status.playStarted)
                    {
                        if (eventObj.Data is Response)
                        {
                            // Random response doesn't return an error code, so we need to detect the error in the message
                            Response response = (Response)eventObj.Data;
                            // Errors are told apart by exact message text. Any other message, or a
                            // payload that is not a Response, falls through to endPlay.
                            if (response.Message == "Transaction has already been processed")
                            {
                                logger.INFO(LogCategory.STATE, "Probably there were two requests for the same gameplay. Just discarding the second one");
                            }
                            else if (response.Message == "Game Instance is not open.")
                            {
                                logger.INFO(LogCategory.STATE, "Game not Open");
                                Cabinet.gameModel.lobbyRequested = true;
                            }
                            else if (response.Message == "Player session locked.")
                            {
                                logger.INFO(LogCategory.STATE, "Session locked");
                                Cabinet.model.jackpotLocked = true;
                            }
                            else if (response.Message == "Game Instance in waiting status for additional deal.")
                            {
                                logger.INFO(LogCategory.STATE, "Waiting for additional deal: delaying play");
                                // Returning here skips endPlay, so playStarted and inGame stay set
                                // until onStateUpdate ends the play with a recreated response.
                                playDelayed = true;
                                return;
                            }
                        }
                        // endPlay dispatches this same error event again after the play flags are
                        // cleared.
                        endPlay(eventObj);
                    }
                    break;
                case GameEventType.ON_GENERIC_WIN_AMOUNT_ROLLUP_STARTED:
                    // A rollup starting while a play is active ends it here. The flags are
                    // cleared, a recall is taken with zero delay, and the total-win rollup end is
                    // signalled.
                    rollupInterrupted = false;
                    if (Cabinet.status.playStarted)
                    {
                        Cabinet.status.playStarted = false;
                        Cabinet.status.inGame = false;
                        TakeGameRecall("Rollup Started", 0f);
                        Cabinet.gameEvents.dispatch(GameEventType.GENERIC_TOTAL_WIN_ROLLUP_END);
                    }
                    break;
                case GameEventType.GENERIC_WIN_AMOUNT_ROLLUP_INTERRUPTED_TO_HISTORICAL:
                    rollupInterrupted = true;
                    break;
                case GameEventType.ON_GENERIC_WIN_AMOUNT_ROLLUP_ENDED:
                    // A rollup that was interrupted to the historical view gets no "Rollup Ended"
                    // recall.
                    if (!rollupInterrupted)
                    {
                        TakeGameRecall("Rollup Ended", 0f);
                    }
                    break;
                case GameEventType.GAMEINFO_OPENED:
                    LogHelper.saveHistoricalLog("GAMEINFO OPENED");
                    // Game info takes over the terminal context only when no play has started. In
                    // that context the only input handled is the operator-menu button press.
                    if (!Cabinet.status.playStarted)
                    {
                        GameTerminal.Instance.hardwareControl.contextEnter(ControlContext.CTX_TERMINAL, (ControlEvent controlEvent) => {
                            if (controlEvent.type == ControlEventType.BUTTON_PRESSED && controlEvent.action == ButtonAction.OPERATOR_MENU)
                            {
                                CabinetHelpers.goToOperatorMenu();
                            }
                        });
                        gameInfoActive = true;
                    }
                    break;
                case GameEventType.GAMEINFO_CLOSED:
                    LogHelper.saveHistoricalLog("GAMEINFO CLOSED");
                    // Exiting only when gameInfoActive is set means a close with no matching open
                    // leaves the hardware context alone.
                    if (gameInfoActive && !Cabinet.status.playStarted)
                    {
                        GameTerminal.Instance.hardwareControl.contextExit(ControlContext.CTX_TERMINAL);
                        gameInfoActive = false;
                    }
                    break;                    
                case GameEventType.REQUEST_LOBBY_EXIT:
                    goToLobby();
                    break;
                case GameEventType.DETECTED_OPERATION_PASSED_GATES_VERIFICATION:
                    Cabinet.gameFSM.transition(GameState.SYSTEM_VERIFICATION);
                    break;
                default:
                    // Events not handled above go to the inherited handler.
                    base.processInternalEvents(eventObj);
                    break;
            }
        }

        /// <summary>
        /// Clears both the flag and the timer, so a later delay counts from zero.
        /// </summary>
        private void resetPlayDelayed()
        {
            playDelayed = false;
            endPlayTimer = 0f;
        }

        /// <summary>
        /// Leaving for the lobby also drops any pending delayed play.
        /// </summary>
        protected override void goToLobby()
        {
            base.goToLobby();
            resetPlayDelayed();
        }

        /// <summary>
        /// Ends the play through the inherited endGameplay, clears both play flags, leaves
        /// CTX_GAME_PLAYING and dispatches the event again with its original type and data.
        /// </summary>
        private void endPlay(GameStateEvent eventObj)
        {
            endGameplay();
            Cabinet.status.playStarted = false;
            Cabinet.status.inGame = false;
            Cabinet.hardwareControl.contextExit(ControlContext.CTX_GAME_PLAYING);
            Cabinet.gameEvents.dispatch(eventObj.EventType, eventObj.Data);
        }

        public override void onStateEnter()
        {
            Cabinet.gameEvents.registerCallback(OnGameEvent);
            logger.PLAYER_DEBUG(LogCategory.STATE, "Entering state: BASE GAME IDLE");
            rollupInterrupted = false;
            Cabinet.status.inGame = false;
            Cabinet.status.playStarted = false;
            LogHelper.saveHistoricalLog("ENTERED GAME IDLE");

            // The idle hardware context is entered only if a game controller exists, because its
            // OnHardwareControl is the handler.
            if (GameTerminal.Instance.GameController != null)
            {
                GameTerminal.Instance.hardwareControl.contextEnter(ControlContext.CTX_GAME_IDLE, GameTerminal.Instance.GameController.OnHardwareControl);
            }
            // playLocked is cleared while holding a lock on Cabinet.model.
            lock (Cabinet.model)
            {
                Cabinet.model.playLocked = false;
            }

            // The lobby check runs last, after the flags are cleared and the idle context is
            // entered.
            checkAndGoToLobby();
        }

        public override void onStateUpdate(float deltaTime)
        {
            base.onStateUpdate(deltaTime);
            if (gameIsFullyLoaded)
            {
                creditUpdateTimer += deltaTime;

                if (playDelayed)
                {
                    endPlayTimer += deltaTime;
                    // For example, at 60 frames per second (deltaTime about 0.0167) this fires
                    // after about 120 frames. The reset runs first, so it fires once per delay.
                    if (endPlayTimer >= 2.0f)
                    {
                        resetPlayDelayed();
                        GameStateEvent retryEventObj = recreateResponseForPlayDealyed();
                        endPlay(retryEventObj);
                    }
                }

                // Credits refresh once the timer is strictly past the cooldown. Setting it back to
                // 0 drops any overshoot.
                if (creditUpdateTimer > gameTerminal.creditUpdateCooldown)
                {
                    gameTerminal.UpdateCurrentCredits();
                    creditUpdateTimer = 0f;
                }
            }
        }

        /// <summary>
        /// Builds an error Response with the same waiting message and wraps it as a RANDOM_TICKET
        /// event, so endPlay dispatches RANDOM_TICKET with a Response as data.
        /// </summary>
        private static GameStateEvent recreateResponseForPlayDealyed()
        {
            Response response = new Response();
            response.CurrentTime = DateTime.Now;
            response.Message = "Game Instance in waiting status for additional deal.";
            response.ErrorDescription = "Please automatically retry in 1 second." +
                    "Do not display this message to player.";
            response.Status = "error";
            response.Version = response.Command = null;

            return new GameStateEvent(GameEventType.RANDOM_TICKET, response);
        }

        public override void onStateExit()
        {
            // A pending delayed play is dropped on exit, so re-entering the state starts with no
            // retry pending.
            resetPlayDelayed();
            hardwareControl.contextExit(ControlContext.CTX_GAME_IDLE);
            Cabinet.gameEvents.unregisterCallback(OnGameEvent);
            logger.PLAYER_DEBUG(LogCategory.STATE, "Leaving state: BASE GAME IDLE");
            LogHelper.saveHistoricalLog("EXITED GAME IDLE");
        }
    }
}
