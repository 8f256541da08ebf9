/*
 * Game FSM state for enrollment. On entry it subscribes to game events and makes sure the lobby
 * screen object is active, and on exit it unsubscribes. An engagement check success, a cabinet
 * enable (after dispatching a tilt unlock) or a cabinet disable for any reason other than slave
 * mode moves the machine to bundle preparation. All other events are ignored.
 */
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.fsm;
using com.telbeno.common.log;
using com.telbeno.cabinet;
using com.telbeno.cabinet.context;
using com.telbeno.common.io;

namespace com.telbeno.cabinet.gamefsm {
  public class GameEnrollmentBehavior : BaseGameBehavior {
    private static readonly ILog logger = LoggerFactory.getLogger(typeof(GameEnrollmentBehavior));

    public override GameState getState() {
      return GameState.GAME_ENROLLMENT;
    }
    
    public override void onStateEnter() {
      logger.DEBUG(LogCategory.NULL, "entering game enrollment state");
      base.onStateEnter();

      Cabinet.gameEvents.registerCallback(OnGameEvent);
      if (!GameTerminal.Instance.screenController.lobbyScreen.gameObject.activeSelf) {
        GameTerminal.Instance.screenController.lobbyScreen.gameObject.SetActive(true);
      }
    }

    private void OnGameEvent(GameEvent gameEvent) {
      switch (gameEvent.EventType)
      {
        case GameEventType.ENGAGEMENT_CHECK_OK:
        case GameEventType.DISABLE_CABINET: {
          // The disable reason is cast and read directly, so every DISABLE_CABINET event must
          // carry a CabinetDisableReason. Slave mode leaves the machine in enrollment.
          if (gameEvent.EventType == GameEventType.DISABLE_CABINET &&
              (gameEvent.Data as CabinetDisableReason)!.type == CabinetDisableReasonType.SLAVE_MODE) {
            break;
          }
          Cabinet.gameFSM.transition(GameState.GAME_PREPARE_BUNDLES);
          break;
        }
        case GameEventType.ENABLE_CABINET: {
          Cabinet.gameEvents.dispatch(GameEventType.TILT_UNLOCK);
          Cabinet.gameFSM.transition(GameState.GAME_PREPARE_BUNDLES);
          break;
        } 
        default:
          return;
      }
    }

    public override void onStateExit() {
      base.onStateExit();
      Cabinet.gameEvents.unregisterCallback(OnGameEvent);
    }
  }
}
