namespace com.telbeno.common.model
{
    /// <summary>
    /// Order differs from com.telbeno.common.battery.BatteryStatus: here LOW is 0, there CORRECT is
    /// 0, so casts between them mismatch.
    /// </summary>
    public enum BatteryStatus
    {
        LOW,
        CORRECT
    }
}
