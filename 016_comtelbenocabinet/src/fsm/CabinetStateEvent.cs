/*
 * Event passed to the cabinet state machine. It pairs an event type with untyped data and the Guid
 * of the request it answers. ToString gives the type, the id and the data as JSON, or nothing for
 * null data.
 */
using System;

using com.telbeno.common.utils;

namespace com.telbeno.cabinet.fsm
{
    public class CabinetStateEvent
    {
        public CabinetStateEvent(CabinetStateEventType eventType, Object data, Guid id)
        {
            EventType = eventType;
            Data = data;
            Id = id;
        }

        public CabinetStateEventType EventType { get; }
        public Object Data { get; }
        public Guid Id { get; }

        public override string ToString()
        {
            return EventType.ToString() + " " + Id.ToString() + " " + (this.Data == null ? "" : JsonUtils.toJson(this.Data));
        }
    }
}
