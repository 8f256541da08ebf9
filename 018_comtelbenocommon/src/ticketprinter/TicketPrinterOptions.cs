/*
 * Print settings, holding a printTimeout of 30 * 1000 by default.
 */
namespace com.telbeno.common.ticketprinter
{
    public class TicketPrinterOptions
    {
        public int printTimeout = 30 * 1000; //30 seconds
    }
}
