/*
 * Value object pairing a hardware event kind with the time it happened. ToString renders it as the
 * kind name, a spaced dash, then the time.
 */
using System;

namespace com.telbeno.common.events
{
    public class HardwareEvent
    {
        public enum HardwareEventType
        {
            RESET_POWERDOWN=0,
            RESET_POWERUP=1,
            IDLP_RESET=2
        }

        public HardwareEventType eventType;
        public DateTime eventTime;

        public HardwareEvent(HardwareEventType eventType, DateTime eventTime)
        {
            this.eventType = eventType;
            this.eventTime = eventTime;
        }

        public override string ToString()
        {
            return String.Format("{0} - {1}", eventType, eventTime);
        }
    }
}
