using com.telbeno.common.hal;
using System;
namespace com.telbeno.common.clock
{
    /// <summary>
    /// IOEventType has TIME_UPDATED and TIME_SKEW for reporting clock changes.
    /// </summary>
    public interface IClock : HALInterface
    {
        /**
         * Update the hardware clock with the value given as parameter
         */
        void setCurrentDateTime(DateTime dt);

        /**
         * Return the current date
         */
        DateTime getCurrentDatetime();
    }
}
