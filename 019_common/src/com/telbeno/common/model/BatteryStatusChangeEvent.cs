/*
 * Carries a battery's number and its new BatteryStatus value.
 */
namespace com.telbeno.common.model
{

    public class BatteryStatusChangeEvent
    {
        public int batteryNumber;
        public BatteryStatus status;
    }
}
