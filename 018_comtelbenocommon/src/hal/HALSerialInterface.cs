using System;

namespace com.telbeno.common.hal
{
    /// <summary>
    /// A device that reports its serial traffic and status as text, for its device log.
    /// </summary>
    public interface HALSerialInterface
    {
        void setDebugStatusCallback(Action<string> callback);
    }
}
