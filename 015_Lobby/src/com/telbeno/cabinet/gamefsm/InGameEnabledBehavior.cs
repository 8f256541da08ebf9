using com.telbeno.cabinet.context;
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.fsm;

namespace com.telbeno.cabinet.gamefsm
{
    /// <summary>
    /// In a game, the cabinet enabled: the state while the selected game loads, and the base of the
    /// game's idle, playing and bonus states. Once the game controller is up it goes to BASE_GAME_IDLE.
    /// </summary>
    public class InGameEnabledBehavior : BaseGameBehavior
    {
        protected float accumulatedTime;

        protected GameTerminal gameTerminal => GameTerminal.Instance;

        protected AbstractGameController gameController => GameTerminal.Instance.GameController;

        protected bool gameIsFullyLoaded => gameController != null;

        public override GameState getState()
        {
            return GameState.IN_GAME_ENABLED;
        }

        public override void processInternalEvents(GameStateEvent eventObj)
        {
            if (eventObj.EventType == GameEventType.REQUEST_LOBBY_EXIT)
                goToLobby();
            else
                base.processInternalEvents(eventObj);
        }

        public override void onStateEnter()
        {
            base.onStateEnter();
            accumulatedTime = 0f;
            Cabinet.status.inGame = true;
        }

        public override void onStateUpdate(float deltaTime)
        {
            accumulatedTime += deltaTime;
            if (getState() == GameState.IN_GAME_ENABLED && gameIsFullyLoaded)
                Cabinet.gameFSM.transition(GameState.BASE_GAME_IDLE);
        }

        public override void onStateExit()
        {
            Cabinet.gameEvents.unregisterCallback(handleCommonGameEvents);
        }

        /// <summary>
        /// The game is left (checkAndGoToLobby): its scene is unloaded and the lobby comes back.
        /// </summary>
        protected void OnGameEvent(GameEvent gameEvent)
        {
            handleCommonGameEvents(gameEvent);
            if (gameEvent.EventType == GameEventType.EXIT_GAME_REQUEST)
            {
                unloadGame();
                Cabinet.gameFSM.transition(GameState.LOBBY);
            }
        }

        protected void TakeGameRecall(string nameContext, float delay)
        {
            if (!bypassGameRecall)
                gameTerminal.TakeGameRecall(new GameRecallEvent(nameContext, delay));
        }

        /// <summary>
        /// Asks for the lobby; the game is left once no print holds it (checkAndGoToLobby).
        /// </summary>
        protected virtual void goToLobby()
        {
            Cabinet.gameModel.lobbyRequested = true;
            checkAndGoToLobby();
        }

        protected void endGameplay()
        {
            gameTerminal.EndGameplay();
        }
    }
}
