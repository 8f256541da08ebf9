/*
 * Game FSM state for startup: it shows the startup screen and follows the startup sequence through
 * game events. Periphery setup progress updates the status text. A prepared periphery triggers a
 * session request. A setup error shows a hardware error screen listing the failed devices. An
 * enable or an engagement success leads to bundle preparation, while a disable either does the
 * same or opens the lobby directly. Leaving the state unsubscribes and hides the startup screen.
 */
using System;
using System.Collections.Generic;
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.fsm;
using com.telbeno.common.io;
using com.telbeno.common.log;
using UnityEngine;
using System.Linq;
using com.telbeno.cabinet.context;

namespace com.telbeno.cabinet.gamefsm {
  public class GameInitBehavior : BaseGameBehavior {
    private static readonly ILog logger = LoggerFactory.getLogger(typeof(GameInitBehavior));

    public override GameState getState() {
      return GameState.GAME_STARTUP;
    }
    
    public override void onStateEnter() {
      logger.DEBUG(LogCategory.NULL, "STARTING UP");
      base.onStateEnter();

      Cabinet.gameEvents.registerCallback(OnGameEvent);
      screenController.startupScreen.Activate();
    }

    private void OnGameEvent(GameEvent gameEvent) {
      switch (gameEvent.EventType) {
        case GameEventType.REQUEST_PERIPHERY_SETUP:
          screenController.startupScreen.SetMessage("Inicializando os periféricos");
          break;
        
        case GameEventType.PREPARED_PERIPHERY:
          // Session initialization is requested only after the peripherals report ready, so the
          // server connection starts after device setup.
          Cabinet.gameEvents.dispatch(GameEventType.REQUEST_INIT_SESSION);
          screenController.startupScreen.SetMessage("Conetando ao servidor");
          break;

        case GameEventType.PERIPHERY_SETUP_ERROR: {
          string errorMessage;
          List<string> failedDevices = (List<string>)gameEvent.Data;
          // A missing or empty device list gives the generic message. Otherwise the names are
          // joined with commas, e.g. ["printer","validator"] gives "Dispositivos com erro:
          // printer,validator".
          if (failedDevices == null || failedDevices.Count == 0) {
            errorMessage = "Erro inesperado durante a inicialização dos periféricos";
          } else {
            errorMessage = "Dispositivos com erro: " + String.Join(",", failedDevices.ToArray());
          }
          screenController.errorScreen.ActivateAsHardwareError(errorMessage, "Falha na inicialização do hardware");
          break;
        }

        case GameEventType.ENABLE_CABINET:
          Cabinet.gameFSM.transition(GameState.GAME_PREPARE_BUNDLES);
          Cabinet.gameEvents.dispatch(GameEventType.TILT_UNLOCK);
          break;

        case GameEventType.ENGAGEMENT_CHECK_OK:
          Cabinet.gameFSM.transition(GameState.GAME_PREPARE_BUNDLES);
          break;
                    
        case GameEventType.DISABLE_CABINET: {
          // Bundle preparation happens only when the reason is not slave mode and a session is
          // active. In slave mode, or with no session, the lobby is prepared and shown directly
          // and the startup screen is hidden.
          if ((gameEvent.Data as CabinetDisableReason)!.type != CabinetDisableReasonType.SLAVE_MODE &&
              Cabinet.status.session_active) {
            Cabinet.gameFSM.transition(GameState.GAME_PREPARE_BUNDLES);
            break;
          }
          GameTerminal.Instance.PrepareLobby();
          screenController.lobbyScreen.Activate();
          screenController.startupScreen.Disable();
          break;
        }
      }
    }

    public override void onStateExit() {
      base.onStateExit();
      Cabinet.gameEvents.unregisterCallback(OnGameEvent);
      screenController.startupScreen.Disable();
    }
  }
}
