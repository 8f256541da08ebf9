using com.telbeno.common.hal;
using System;

namespace com.telbeno.common.touchbar
{
    /// <summary>
    /// Touch bar used when none works: it is never enabled, so the cabinet leaves it alone.
    /// </summary>
    public class DummyErrorTouchBar : ITouchBar, HALInterface
    {
        public Type configClass => typeof(Object);

        public void initialize(io.IOEventManager eventManager, object config)
        {
        }

        public bool isEnabled()
        {
            return false;
        }

        public void reset()
        {
        }

        public void dispose()
        {
        }
    }
}
