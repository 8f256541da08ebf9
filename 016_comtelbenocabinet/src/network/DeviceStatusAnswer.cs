/*
 * Wraps a device status and derives from its hours flags whether the location is open.
 */
using com.telbeno.common.network;

namespace com.telbeno.cabinet.network
{
    public class DeviceStatus
    {
        public int enabled;
        public bool inHours;
        public bool notOpeningToday;
        public string startTime;
        public string finishTime;
    }
    
    public class DeviceStatusAnswer: Response
    {
        public DeviceStatus answer;

        /// <summary>
        /// True only when inHours is true and notOpeningToday is false; enabled and the start and
        /// finish times are not consulted.
        /// </summary>
        public bool locationOpen
        {
            get
            {
                return answer.inHours && !answer.notOpeningToday;
            }
        }
    }
}
