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
        ERROR_GENERIC,
        /* The names the cabinet reads; the old and new names of one state are one value */
        BILLACCEPTOR_DISABLED = DISABLED,
        BILLACCEPTOR_ENABLED = ENABLED,
        DROP_CASSETTE_ALMOST_FULL = ERROR_GENERIC + 1,
        DROP_CASSETTE_FULL,
        DROP_CASSETTE_REMOVED,
        DROP_FULL = ERROR_STACKER_FULL,
        DROP_OPENED = ERROR_STACKER_OPEN,
        ERROR = ERROR_GENERIC,
        EXCEEDED_MAX_BILL = DROP_CASSETTE_REMOVED + 1,
        IDLE,
        INCOMPLETE_BILL_UNCONFIRMED,
        JAM = ERROR_JAM,
        POWER_UP = INCOMPLETE_BILL_UNCONFIRMED + 1,
        STACKING_PROBLEM,
        ACCEPTING,
        RETURNING
    }

    public static class BillAcceptorStatusExtensions
    {
        /// <summary>
        /// A fault of the acceptor or its stacker; busy, idle and warning states are not errors.
        /// </summary>
        public static bool isError(this BillAcceptorStatus status)
        {
            switch (status)
            {
                case BillAcceptorStatus.ERROR_JAM:
                case BillAcceptorStatus.ERROR_STACKER_FULL:
                case BillAcceptorStatus.ERROR_STACKER_OPEN:
                case BillAcceptorStatus.ERROR_GENERIC:
                case BillAcceptorStatus.DROP_CASSETTE_FULL:
                case BillAcceptorStatus.DROP_CASSETTE_REMOVED:
                case BillAcceptorStatus.STACKING_PROBLEM:
                    return true;
                default:
                    return false;
            }
        }
    }
}
