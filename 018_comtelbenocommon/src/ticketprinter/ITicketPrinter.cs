/*
 * Serial ticket-printer contract: reports a TicketPrinterStatus and prints receipts, option-driven
 * tickets, and pass/fail lines.
 */
using com.telbeno.common.hal;
using com.telbeno.common.io;
using com.telbeno.common.model;

namespace com.telbeno.common.ticketprinter
{
    public interface ITicketPrinter : HALInterface, HALSerialInterface
    {
        TicketPrinterStatus status();
        void printReceipt(params string[] lines);
        void print(TicketPrinterOptions options, TicketInfo info);
        void printPassFail(params string[] lines);
    }
}
