/*
 * Door input with nothing to sense. Every door reads as closed, changedSinceLastCall never reports
 * a change, and initialize, reset and dispose do nothing.
 */
using com.telbeno.common.hal;
using com.telbeno.common.model;
using System;

namespace com.telbeno.common.door
{
    public class DummyErrorDoor : IDoorsInput, HALInterface
    {
        public Type configClass
        {
            get { return typeof(Object); }
        }

        public void initialize(io.IOEventManager eventManager, object config)
        {

        }

        public bool isOpen(DoorType door)
        {
            return false;
        }

        public void reset()
        {
        }

        public void dispose()
        {
        }

        public bool changedSinceLastCall()
        {
            return false;
        }
    }
}
