using com.telbeno.common.hal;
using System;

namespace com.telbeno.common.clock
{
    /// <summary>
    /// Clock that cannot be set. It returns the local system time and ignores setCurrentDateTime.
    /// </summary>
    public class DummyErrorClock : IClock, HALInterface
    {
        public Type configClass
        {
            get { return typeof(Object); }
        }

        public void initialize(io.IOEventManager eventManager, object parameters)
        {
        }

        public DateTime getCurrentDatetime()
        {
            return DateTime.Now;
        }

        public void setCurrentDateTime(DateTime dt)
        {
        }

        public void reset()
        {
        }

        public void dispose()
        {
        }
    }
}
