/*
 * Event source that does nothing. Its config type is plain Object, and its initialize, reset and
 * dispose bodies are empty.
 */
using System;
using com.telbeno.common.hal;

namespace com.telbeno.common.events
{
    public class DummyErrorEvents : IEvent, HALInterface
    {
        public Type configClass
        {
            get { return typeof(Object); }
        }

        public void initialize(io.IOEventManager eventManager, object config)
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
