using com.telbeno.common.hal;

namespace com.telbeno.common.battery
{
    /// <summary>
    /// Distinct from com.telbeno.common.model.BatteryStatus, which lacks ERROR; qualify the name.
    /// </summary>
    public enum BatteryStatus
    {
        CORRECT,
        LOW,
        ERROR
    }

    public interface IBattery : HALInterface
    {
        int getBatteryCount();

        string getBatteryName(int batteryNumber);

        BatteryStatus getBatteryStatus(int batteryNumber);
    }
}
