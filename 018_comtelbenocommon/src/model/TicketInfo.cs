/*
 * Data for one ticket, filled in one of two ways. The long constructor sets ticket number, text
 * fields, barcode, amount and timestamp, and leaves lines null. The params constructor sets only
 * the type and lines, leaving every other field at its default. The parameterless constructor
 * leaves everything at defaults for field-by-field assignment.
 */
using System;

namespace com.telbeno.common.model
{
    public class TicketInfo
    {
        public TicketType type;
        public int ticketNumber;
        public string location;
        public string address;
        public string machineAlias;
        public string charity;
        public string machineSerial;
        public long barcode;
        /// <summary>
        /// Cents held in an int, so the largest amount is 2,147,483,647 cents, which is
        /// 21,474,836.47 in whole units.
        /// </summary>
        public int amountInCents;
        public DateTime timestamp;
        public bool reprint;
        public string voidAfter;
        public string[] lines;

        public TicketInfo()
        {
            
        }

        /// <summary>
        /// Argument order differs from the field order: machineAlias comes before location, and
        /// voidAfter comes before barcode.
        /// </summary>
        public TicketInfo(TicketType type, int ticketNumber, string machineAlias, 
            string location, string address, string charity, string machineSerial, string voidAfter, long barcode, int _amountInCents, DateTime timestamp)
        {
            this.type = type;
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

        /// <summary>
        /// With no strings passed, lines is an empty array rather than null. For example,
        /// TicketInfo(type, "a", "b") stores {"a", "b"}.
        /// </summary>
        public TicketInfo(TicketType type, params string[] lines)
        {
            this.type = type;
            this.lines = lines;
        }
    }
}
