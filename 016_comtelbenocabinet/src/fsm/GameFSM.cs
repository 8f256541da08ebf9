using com.telbeno.cabinet.events;
using com.telbeno.common.fsm;
using UnityEngine;

namespace com.telbeno.cabinet.fsm
{
    /// <summary>
    /// The game's state machine: one game state at a time, which gets the events dispatched to it
    /// at once.
    /// </summary>
    public class GameFSM : SimpleFSM<GameState, GameStateEvent>
    {
        public static GameFSM AddToScene(Transform parent = null)
        {
            GameObject gameObject = new GameObject("GameFSM");
            gameObject.transform.SetParent(parent);
            return gameObject.AddComponent<GameFSM>();
        }

        /// <summary>
        /// The current state's per-frame work (timers, polling).
        /// </summary>
        void Update()
        {
            currentState?.onStateUpdate(Time.deltaTime);
        }

        /// <summary>
        /// Hands the event to the current state; a game selected in the lobby is then entered, in
        /// IN_GAME_ENABLED while it loads.
        /// </summary>
        public void DispatchEventInStates(GameEventType eventType, object data = null)
        {
            currentState?.processInternalEvents(new GameStateEvent(eventType, data));
            if (eventType == GameEventType.SELECT_GAME)
                transition(GameState.IN_GAME_ENABLED);
        }
    }
}
