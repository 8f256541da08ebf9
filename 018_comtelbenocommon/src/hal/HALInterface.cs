/*
 * Lifecycle every hardware-layer device shares: initialize with an event manager and config,
 * reset, dispose.
 */
using com.telbeno.common.io;
using System;

namespace com.telbeno.common.hal
{
    public interface HALInterface
    {
        void initialize(IOEventManager eventManager, Object config);

        Type configClass { get; }
        void reset();
        void dispose();
    }
}
