/*
 * Data for one printed ticket. It holds either the full set of type, layout, number, site,
 * machine, barcode, amount and time fields, or a type with free text lines. Fields a constructor
 * does not set keep their defaults, such as reprint false and lines null.
 */
using System;

namespace com.telbeno.common.model
{
    public class TicketInfo
    {
        public TicketType type;
        public TicketLayout layout;
        public int ticketNumber;
        public String location;
        public String address;
        public String machineAlias;
        public String charity;
        public String machineSerial;
        public long barcode;
        public int amountInCents;
        public DateTime timestamp;
        public bool reprint;
        public DateTime reprintTimestamp;
        public string voidAfter;
        public String[] lines;

        public TicketInfo()
        {
        }

        /// <summary>
        /// Takes machineAlias before location, unlike the field order. Both are strings, so
        /// arguments swapped between them still compile.
        /// </summary>
        public TicketInfo(TicketType type, TicketLayout layout, int ticketNumber, string machineAlias, string location, string address, string charity, string machineSerial, 
                          string voidAfter, long barcode, int _amountInCents, DateTime timestamp)
        {
            this.type = type;
            this.layout = layout;
            this.ticketNumber = ticketNumber;
            this.machineAlias = machineAlias;
            this.location = location;
            this.address = address;
            this.charity = charity;
            this.machineSerial = machineSerial;
            this.voidAfter = voidAfter;
            this.barcode = barcode;
            this.amountInCents = _amountInCents;
            this.timestamp = timestamp;
        }

        public TicketInfo(TicketType type, params string[] lines)
        {
            this.type = type;
            this.lines = lines;
        }
    }
}
