using com.telbeno.common.hal;
using com.telbeno.common.io;
using com.telbeno.common.model;

namespace com.telbeno.common.ticketprinter
{
    public interface ITicketPrinter : HALInterface
    {
        TicketPrinterStatus status();
        /// <summary>
        /// params lets callers pass lines individually or as one string array.
        /// </summary>
        void printReceipt(params string[] lines);
        void print(TicketInfo info, TicketPrinterOptions options);
        void printPassFail(params string[] lines);
    }
}
