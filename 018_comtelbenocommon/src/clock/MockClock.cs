/*
 * Clock that advances at system speed but with an offset. setCurrentDateTime stores the gap
 * between the requested time and DateTime.Now, and getCurrentDatetime adds that gap to the current
 * system time.
 */
using com.telbeno.common.hal;
using com.telbeno.common.io;
using System;

namespace com.telbeno.common.clock
{
    public class MockClock : IClock, HALInterface
    {
        private TimeSpan span;
        private IOEventManager eventmanager;

        public Type configClass
        {
            get { return typeof(Object); }
        }

        public void initialize(IOEventManager eventManager, object parameters)
        {
            eventmanager = eventManager;
        }

        public DateTime getCurrentDatetime()
        {
            return DateTime.Now + span;
        }

        public void setCurrentDateTime(DateTime dt)
        {
            // Example: asked for 10:00 while the system reads 09:58, span becomes +2 minutes, so a
            // read at 09:59 system time returns 10:01.
            var newspan = dt - DateTime.Now;

            span = newspan;

            // Call initialize first; otherwise eventmanager is null and this dispatch throws after
            // span has already changed.
            eventmanager.dispatch(IOEventType.TIME_UPDATED, dt);
        }

        public void reset()
        {
        }

        public void dispose()
        {
        }
    }
}
