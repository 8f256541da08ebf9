namespace com.telbeno.common.io
{
    public enum BillAcceptorStatus
    {
        /// <summary>
        /// NONE is value 0, so it is what default(BillAcceptorStatus) yields.
        /// </summary>
        NONE,
        INITIALIZING,
        DISABLED,
        ENABLED,
        ESCROW,
        BUSY,
        ERROR_JAM,
        REJECTING,
        ERROR_STACKER_FULL,
        ERROR_STACKER_OPEN,
        ERROR_GENERIC
    }
}
