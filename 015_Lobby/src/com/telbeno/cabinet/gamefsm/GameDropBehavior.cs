/*
 * DROP state: while it is active, the printer-failed screen is made transparent and the disabled
 * screen is closed. On exit the printer screen's opacity is restored. An install-ticket success
 * unloads the game and goes to LOBBY. The bonus variant unloads the game, shows the lobby screen
 * and goes to MENU. A lobby exit request only sets lobbyRequested for checkAndGoToLobby to act on
 * later. Cashout success marks the completion sound as pending and plays the cashout.
 */
using com.telbeno.cabinet.context;
using com.telbeno.cabinet.events;
using com.telbeno.common.fsm;
using com.telbeno.common.log;
using UnityEngine;

namespace com.telbeno.cabinet.gamefsm
{
    public class GameDropBehavior : BaseGameBehavior
    {
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(GameDropBehavior));

        public override fsm.GameState getState()
        {
            return fsm.GameState.DROP;
        }

        public override void onStateEnter()
        {
            logger.DEBUG(LogCategory.PRINTER, "entering drop");
            base.onStateEnter();
            Cabinet.gameEvents.registerCallback(OnGameEvent);

            // Only alpha is changed and the screen stays active, so IsActive still holds on exit
            // and the alpha can be set back to 1.
            if (screenController.printerFailedScreen.IsActive)
            {
                screenController.printerFailedScreen.gameObject.GetComponent<CanvasGroup>().alpha = 0;
            }

            if (screenController.disabledScreen.IsActive)
            {
                screenController.disabledScreen.Disable();
            }
        }

        private void OnGameEvent(GameEvent gameEvent)
        {
            switch(gameEvent.EventType)
            {
                case server.events.GameEventType.INSTALLTICKET_REQUEST_SUCCESS:
                    // The base handler also reacts to this event, closing screens unless the state
                    // is LOGOUT.
                    unloadGame();
                    Cabinet.gameFSM.transition(fsm.GameState.LOBBY);
                    break;                  
                case server.events.GameEventType.INSTALLTICKET_RESPONSE_BONUS_SUCCESS:
                    unloadGame();
                    screenController.lobbyScreen.gameObject.SetActive(true);
                    Cabinet.gameFSM.transition(fsm.GameState.MENU);
                    break;
                
                case events.GameEventType.REQUEST_EXIT_GAME_IN_LOBBY:
                    Cabinet.gameModel.lobbyRequested = true;
                    break;
                
                case server.events.GameEventType.CASHOUTTICKET_REQUEST_SUCCESS:
                    // The pending flag is set before PlayCashout is called.
                    Cabinet.model.completeCashoutSoundPendingPlay = true;
                    GameTerminal.Instance.PlayCashout();
                    break;

                // Handled as no-ops here; the base class's common handlers still see these events.
                case events.GameEventType.FUNDS_TRANSFER_CANCEL_TICKET:
                case events.GameEventType.DECLARE_INTENT_TO_ENABLE:
                    break;
            }
        }

        public override void onStateExit()
        {
            base.onStateExit();
            Cabinet.gameEvents.unregisterCallback(OnGameEvent);

            if (screenController.printerFailedScreen.IsActive)
            {
                screenController.printerFailedScreen.gameObject.GetComponent<CanvasGroup>().alpha = 1;
            }
        }
    }
}
