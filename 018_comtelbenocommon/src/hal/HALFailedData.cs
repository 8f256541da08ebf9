/*
 * Pairs a list of hardware names that failed setup with a reason string.
 */
using System.Collections.Generic;

namespace com.telbeno.common.hal
{
    public class HALFailedData
    {
        public List<string> failedHardware;
        public string reason;
    }
}
