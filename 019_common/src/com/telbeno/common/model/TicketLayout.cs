namespace com.telbeno.common.model
{
    /// <summary>
    /// How a ticket is laid out when printed.
    /// </summary>
    public enum TicketLayout
    {
        NORMAL
    }
}
