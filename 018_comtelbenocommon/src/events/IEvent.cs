namespace com.telbeno.common.events
{
    /// <summary>
    /// Marks the HAL device that raises the cabinet's hardware events (battery, temperature,
    /// reset, power fail, storage).
    /// </summary>
    public interface IEvent
    {
    }
}
