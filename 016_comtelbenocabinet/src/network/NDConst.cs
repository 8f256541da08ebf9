/*
 * Shared enums and two strings. Each enum counts from 0 in declaration order, so reordering
 * members changes any number stored or sent for them.
 */
namespace com.telbeno.cabinet.network
{
    public class NDConst
    {
        public enum CashierTransactionCodes
        {
            LOGIN,
            LOGOUT,
            LOCK,
            UNLOCK,
            PAY_VOUCHER,
            OPEN_DRAWER,
            CLOSE_DRAWER
        }

        public enum InstallationStatuses
        {
            ENROLLED,

            UNENROLLED
        }

        public enum MeterReason
        {
            ENROLLED,

            UNENROLLED,

            DROP,

            DAILY,

            SYSTEM,

            STACKER_REMOVED,

            MANUALLY_REQUESTED_BY_OPERATOR
        }

        public enum MeterType
        {
            TOTAL,

            DROP
        }

        public enum SiteStatuses
        {
            ENABLED,

            DISABLED
        }

        /// <summary>
        /// This type is distinct from the TerminalDisabledCode that the notification models use,
        /// though both list MANUAL, DROP and SYSTEM.
        /// </summary>
        public enum TerminalDisabledCodes
        {
            MANUAL,

            DROP,

            SYSTEM
        }

        public enum TransactionLogTypes
        {
            BILL_INSERTED,

            VOUCHER_PRINTED,

            JACKPOT_VOUCHER_PRINTED,

            TICKET_PLAYED
        }

        /// <summary>
        /// These are static readonly rather than const, so they cannot be case labels. FORCE_LOGOUT
        /// equals the name that GenericNotification maps to its FORCE_LOGOUT value.
        /// </summary>
        public static readonly string VOUCHER_LINE_1 = "Must be redeemed on same day";
        public static readonly string FORCE_LOGOUT = "FORCE_LOGOUT";
    }
}
