using com.telbeno.cabinet.context;
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.fsm;

namespace com.telbeno.cabinet.gamefsm
{
    /// <summary>
    /// The operator menu is open: the game is locked until the operator leaves it, then the state
    /// the menu was opened from comes back.
    /// </summary>
    public class GameOperatorMenuBehavior : BaseGameBehavior
    {
        public override GameState getState()
        {
            return GameState.OPERATOR;
        }

        public override void processInternalEvents(GameStateEvent eventObj)
        {
            if (eventObj.EventType == GameEventType.GAME_EXIT_OPERATOR)
                Cabinet.gameFSM.transition(Cabinet.gameModel.stateOperatorWasEnabled);
            else
                base.processInternalEvents(eventObj);
        }

        public override void onStateEnter()
        {
            base.onStateEnter();
            Cabinet.model.playLocked = true;
            screenController.operatorMenuScreen.Activate();
        }

        public override void onStateExit()
        {
            Cabinet.gameEvents.unregisterCallback(handleCommonGameEvents);
            Cabinet.model.playLocked = false;
            screenController.operatorMenuScreen.Disable();
        }
    }
}
