/*
 * Immutable pair of an IOEventType and an optional payload. ToString shows "IOEvent:" followed by
 * the type only, without the payload.
 */
namespace com.telbeno.common.io
{
    public class IOEvent
    {
        public IOEvent(IOEventType eventType, object data = null)
        {
            EventType = eventType;
            Data = data;
        }

        public IOEventType EventType { get; }
        public object Data { get; }

        public override string ToString()
        {
            return "IOEvent:" + EventType;
        }
    }
}
