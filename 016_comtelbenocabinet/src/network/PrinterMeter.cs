/*
 * Printer counters: count and value of printed items, and an error count.
 */
namespace com.telbeno.cabinet.network
{
    public class PrinterMeter
    {
        public long countPrinted;
        public long valuePrinted;
        public long errors;
    }
}
