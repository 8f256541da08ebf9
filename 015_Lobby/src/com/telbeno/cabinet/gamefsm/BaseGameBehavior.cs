/*
 * Base for game state-machine states; it handles events common to every state while that state is
 * active. onStateEnter registers handleCommonGameEvents on Cabinet.gameEvents and onStateExit
 * removes it, so subclasses that override them must call base. PIX events are routed to the
 * matching payment screens. Paytable, operator-menu and drop requests force transitions to INIT,
 * OPERATOR_DRAWER and DROP. Protected helpers support leaving a game: checkAndGoToLobby decides
 * whether to leave, exitGameContexts releases input contexts and the play lock, and unloadGame
 * drops the loaded game scene.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using com.telbeno.cabinet.context;
using com.telbeno.cabinet.events;
using com.telbeno.common.fsm;
using com.telbeno.common.log;
using UnityEngine;
using UnityEngine;
using Lobby;
using UnityEngine.Networking;
using DG.Tweening;

using com.telbeno.common.network;
using com.telbeno.cabinet.network;


using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

using server;

namespace com.telbeno.cabinet.gamefsm
{
    public abstract class BaseGameBehavior :
        State<fsm.GameState, events.GameStateEvent>
    {
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(BaseGameBehavior));
        /// <summary>
        /// Both properties read the singletons on every access, so they must exist whenever a state
        /// uses them.
        /// </summary>
        protected ScreenController screenController => GameTerminal.Instance.screenController;
        protected bool bypassGameRecall => AbstractGameController.Instance.bypassGameRecallInStates;

        protected context.HardwareControl hardwareControl => GameTerminal.Instance.hardwareControl;

        /// <summary>
        /// Both branches forward the event onto Cabinet.gameEvents with the same type and payload.
        /// </summary>
        public override void processInternalEvents(GameStateEvent eventObj)
        {
            object payload = eventObj.Data;
            if (eventObj.EventType == events.GameEventType.ERROR_GAME)
            {
                Cabinet.gameEvents.dispatch(events.GameEventType.ERROR_GAME, payload);
            }
            else
            {
                Cabinet.gameEvents.dispatch(eventObj.EventType, payload);
            }
        }

        public override void onStateEnter()
        {
            Cabinet.gameEvents.registerCallback(handleCommonGameEvents);
        }

        /// <summary>
        /// Logs the response's message and description, then dispatches the given type with the
        /// whole response as payload.
        /// </summary>
        protected void handleGameError(events.GameEventType type, Response response)
        {
            logger.ERROR(LogCategory.GAME, "Game error: ", response.Message, " - ", response.ErrorDescription);

            Cabinet.gameEvents.dispatch(type, response);
        }

        public void handleCommonGameEvents(GameEvent gameEvent)
        {
            // PIX screens are updated first, then any forced transition is made.
            handlePixEvents(gameEvent);
            handleImmediateGameEvents(gameEvent);
        }
        /// <summary>
        /// Each case casts Data to the payload type of that event; a different payload throws
        /// InvalidCastException. The flag passed to the two failure methods is true only when the
        /// message equals that exact text.
        /// </summary>
        public void handlePixEvents(GameEvent gameEvent)
        {
            switch (gameEvent.EventType)
            {
                case events.GameEventType.PIX_QR_CODE_GENERATED:
                    screenController.pixQRCodeScreen.Activate();
                    break;
                case events.GameEventType.PIX_IN_ANSWER_RECEIVED:
                    var pixInResponse = (PixResponseAnswer.PixAnswerItem)gameEvent.Data;
                    screenController.pixQRCodeScreen.PixInDataSucceded(pixInResponse);
                    break;
                case events.GameEventType.PIX_IN_ANSWER_ERROR:
                    var pixResponse = (Response)gameEvent.Data;
                    screenController.pixQRCodeScreen.PixInDataFailed(pixResponse.Message == "Pix operation failed.");
                    break;
                case events.GameEventType.PIX_WITHDRAW_ANSWER_RECEIVED:
                    var pixWithdrawResponse = (PixWithdrawAnswer.AnswerItem)gameEvent.Data;
                    screenController.pixWithdrawScreen.WithdrawSucceded(pixWithdrawResponse);
                    break;
                case events.GameEventType.PIX_WITHDRAW_ANSWER_ERROR:
                    screenController.pixWithdrawScreen.WithdrawFailed();
                    break;
                case events.GameEventType.PIX_INSTALL_DATA_RECEIVED:
                    var pixInstallResponse = (PixInstallAnswer)gameEvent.Data;
                    screenController.pixInstallScreen.SetInstallData(pixInstallResponse);
                    break;
                case events.GameEventType.PIX_INSTALL_ERROR:
                    screenController.pixInstallScreen.SetInstallError();
                    break;
                case events.GameEventType.PIX_AUTH_RESPONSE:
                    screenController.pixInstallScreen.OnPixAuthResponse();
                    break;
                case events.GameEventType.PIX_OUT_ANSWER_RECEIVED:
                    var pixOutResponse = (PixOutAnswer)gameEvent.Data;
                    screenController.pixQRCodeScreen.PixOutDataSucceded(pixOutResponse);
                    break;
                case events.GameEventType.PIX_OUT_ANSWER_ERROR:
                    var pixOutErrorResponse = (Response)gameEvent.Data;
                    screenController.pixQRCodeScreen.PixOutDataFailed(pixOutErrorResponse.Message == "Pix operation failed.");
                    break;
            }
        }
        /// <summary>
        /// These transitions happen from whichever state is active, since every state registers
        /// this handler.
        /// </summary>
        public void handleImmediateGameEvents(GameEvent gameEvent)
        {
            switch (gameEvent.EventType)
            {
                case events.GameEventType.REQUEST_PAYTABLE:
                    Cabinet.gameFSM.transition(fsm.GameState.INIT);
                    break;
                case events.GameEventType.OPERATOR_MENU_ENABLED:
                    // The current state is recorded before the transition, because afterwards the
                    // current state would be OPERATOR_DRAWER.
                    UpdateStateOperatorWasEnabled();
                    Cabinet.gameFSM.transition(fsm.GameState.OPERATOR_DRAWER);
                    break;
                case events.GameEventType.DROP_TICKET_REQUEST:
                    Cabinet.gameFSM.transition(fsm.GameState.DROP);
                    break;
                case server.events.GameEventType.INSTALLTICKET_REQUEST_SUCCESS:
                    // During LOGOUT the screens are left as they are and the event is only logged.
                    if (getState() != fsm.GameState.LOGOUT)
                    {
                        screenController.DisableAll(false);
                        screenController.disabledScreen.Disable();
                    }
                    else
                    {
                        logger.PLAYER_DEBUG(LogCategory.PERSIST, "Cabinet enabled!");
                    }
                    break;
            }
        }

        /// <summary>
        /// When already in OPERATOR_DRAWER, the previously saved state is kept rather than
        /// overwritten with the drawer itself.
        /// </summary>
        private void UpdateStateOperatorWasEnabled()
        {
            var state = Cabinet.gameFSM.getCurrentState().getState();
            if (state != fsm.GameState.OPERATOR_DRAWER)
            {//operator drawer has special treatment since play lock is enabled and screen is restored by that state.
                Cabinet.gameModel.stateOperatorWasEnabled = state;
                logger.PLAYER_DEBUG(LogCategory.OPERATOR, "Operator menu activated while on state ", Cabinet.gameModel.stateOperatorWasEnabled);
            }
        }

        /// <summary>
        /// Does nothing while the PRINTER context is held. Otherwise it leaves only when the lobby
        /// was requested or the terminal is not enrolled. It then dispatches the exit request,
        /// turns demo mode off, enters the DEMO context and releases game contexts. If the terminal
        /// is not enrolled, it also flags enrollment to run.
        /// </summary>
        public void checkAndGoToLobby()
        {
            if (hardwareControl.containsAny(ControlContext.PRINTER))
            {//while printing, we will not exit game loop.
                return;
            }
            if (Cabinet.gameModel.lobbyRequested || !Cabinet.model.enrolled.Value)               
            {
                Cabinet.gameEvents.dispatch(events.GameEventType.EXIT_GAME_REQUEST);

                Cabinet.gameModel.demoMode = false;

                GameTerminal.Instance.hardwareControl.contextEnter(ControlContext.DEMO, null);

                exitGameContexts();

                if (!Cabinet.model.enrolled.Value)
                {
                    Cabinet.model.executeEnrollment = true;
                }
            }
        }

        /// <summary>
        /// A game left for the lobby: its scene, if one is loaded, is unloaded and the terminal's
        /// game controller cleared.
        /// </summary>
        protected void unloadGame()
        {
            // UnloadSceneAsync only starts the unload; the controller reference is cleared
            // immediately, without waiting for it to finish.
            if (GameTerminal.Instance.GameController == null)
                return;
            SceneManager.UnloadSceneAsync(GameTerminal.Instance.SelectedGame);
            GameTerminal.Instance.GameController = null;
        }

        /// <summary>
        /// Exits ten game-related contexts and clears playLocked.
        /// </summary>
        protected void exitGameContexts()
        {
            logger.DEBUG(LogCategory.INPUT, "Exiting all game contexts as a safeguard");

            Cabinet.hardwareControl.contextExit(ControlContext.GAME);
            Cabinet.hardwareControl.contextExit(ControlContext.VIRTUAL_COIN);
            Cabinet.hardwareControl.contextExit(ControlContext.VIRTUAL_NOTE);
            Cabinet.hardwareControl.contextExit(ControlContext.RESPIN);
            Cabinet.hardwareControl.contextExit(ControlContext.GAME_SPECIAL);
            Cabinet.hardwareControl.contextExit(ControlContext.BONUS_SPECIAL);
            Cabinet.hardwareControl.contextExit(ControlContext.CUSTOM_GAME_MENU);

            Cabinet.hardwareControl.contextExit(ControlContext.GAME_OPERATOR_MENU);
            Cabinet.hardwareControl.contextExit(ControlContext.CASHLESS_MODE);
            Cabinet.hardwareControl.contextExit(ControlContext.WARNING);

            Cabinet.model.playLocked = false;
        }

        public override void onStateExit()
        {
            Cabinet.gameEvents.unregisterCallback(handleCommonGameEvents);
        }
    }
}
