namespace com.telbeno.common.io
{
    public enum TicketPrinterStatus
    {
        /// <summary>
        /// READY is value 0, the default for an uninitialized TicketPrinterStatus.
        /// </summary>
        READY,
        BUSY,
        NOT_READY,
        ERROR_PAPER_LOW,
        ERROR_OUT_OF_PAPER,
        ERROR_PAPER_JAM,
        ERROR_GENERIC
    }
}
