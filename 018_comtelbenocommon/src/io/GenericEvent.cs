/*
 * Generic event with a type value of T and optional untyped data. ToString shows the runtime type
 * name of EventType followed by its value.
 */
using com.telbeno.common.io;

namespace com.telbeno.common.io
{
    public class GenericEvent<T>
    {
        public GenericEvent(T eventType, object data = null)
        {
            EventType = eventType;
            Data = data;
        }

        public T EventType { get; }
        public object Data { get; }

        public override string ToString()
        {
            return  "Event<" + EventType.GetType().Name + "> " + EventType;
        }
    }
}
