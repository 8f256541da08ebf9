/*
 * Models a voucher record from the server, keeping its status as raw text and exposing it as an
 * enum through voucherStatus.
 */
using System;

namespace com.telbeno.cabinet.network {
    public class VoucherRecordAnswer {
        public enum VoucherStatuses {
            PRINTED,
            PAID,
            EXPIRED,
            PENDING
        }

        public int id_voucher { get; set; }
        public int id_gaming_device_installation { get; set; }
        public int id_paid_gaming_device_installation { get; set; }
        public int id_site { get; set; }
        public long barcode { get; set; }
        public int amount { get; set; }
        public int id_pos { get; set; }
        public int id_cashier_session { get; set; }
        public int id_player_session { get; set; }
        public int id_paid_player_session { get; set; }
        public string status;
        /// <summary>
        /// Maps the exact, case-sensitive status strings to the enum. Any other value, including
        /// null or a lower-case "paid", throws an Exception each time the property is read, so
        /// check status first when it may be unknown.
        /// </summary>
        public VoucherStatuses voucherStatus => status switch {
            "PRINTED" => VoucherStatuses.PRINTED,
            "EXPIRED" => VoucherStatuses.EXPIRED,
            "PENDING" => VoucherStatuses.PENDING,
            "PAID"    => VoucherStatuses.PAID,
            _         => throw new Exception("STATUS NOT RECOGNISED")
        };

        public int id_drop { get; set; }
        public int id_quarter { get; set; }
        public int jackpot { get; set; }
    }
}
