/*
 * Payload pairing a battery number with its BatteryStatus.
 */
namespace com.telbeno.common.model
{
    public class BatteryStatusChangeEvent
    {
        public int batteryNumber;
        public BatteryStatus status;
    }
}
