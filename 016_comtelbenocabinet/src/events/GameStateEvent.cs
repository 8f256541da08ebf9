/*
 * Simple game state event carrying an event type and optional untyped data, printed as
 * "GameStateEvent:" plus the type.
 */
namespace com.telbeno.cabinet.events
{
    public class GameStateEvent
    {
        public GameStateEvent(GameEventType eventType, object data = null)
        {
            EventType = eventType;
            Data = data;
        }

        public GameEventType EventType { get; }
        public object Data { get; }

        public override string ToString()
        {
            return "GameStateEvent:" + EventType.ToString();
        }
    }
}
