using System;

namespace com.telbeno.common.model
{
    /// <summary>
    /// One inserted bill or voucher. Each instance gets its own random guid when it is constructed.
    /// </summary>
    public class BillState
    {

        public enum BillStateStatus
        {
            ESCROW,
            INSERT_CONFIRMATION_SENT,
            STACKING,
            STACKED,
            STACK_CONFIRMATION_SENT,
            CASHIN_TIMEOUT,
            RETURNED,
            ACCEPTED,
            INSERTED,
            STACKED_IN_SERVER,
            WAITING,
            // A bill or voucher just validated in escrow: waiting for its insert confirmation.
            valid = WAITING
        }

        public enum BillStateType
        {
            BILL,
            VOUCHER,
            money = BILL,
            voucher = VOUCHER
        }

        public Guid guid = Guid.NewGuid();
        public BillStateStatus status;
        public BillStateType type;
        public int amount; // cents
        public long barcode; // id fisico do boletim escaneado
        public DateTime timestamp; // horario em que o evento aconteceu
    }
}
