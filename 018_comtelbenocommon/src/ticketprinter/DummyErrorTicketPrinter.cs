/*
 * Ticket printer whose every action does nothing and whose status always reports ERROR_GENERIC, so
 * callers see a failed printer without any hardware. initialize ignores the event manager, so no
 * events are ever dispatched, not even for print requests. configClass is object, so its JSON
 * parameters are converted to a plain object and discarded.
 */
using System;
using com.telbeno.common.hal;
using com.telbeno.common.io;
using com.telbeno.common.log;
using com.telbeno.common.model;

namespace com.telbeno.common.ticketprinter
{
    public class DummyErrorTicketPrinter : ITicketPrinter, HALInterface
    {
        private static ILog logger = LoggerFactory.getLogger(typeof(DummyErrorTicketPrinter));
        
        public Type configClass => typeof(object);
        
        public void initialize(IOEventManager eventManager, object config)
        {
        }

        public void print(TicketPrinterOptions options, TicketInfo info)
        {
        }

        public void reset()
        {
        }

        public TicketPrinterStatus status()
        {
            return new TicketPrinterStatus(TicketPrinterStatusType.ERROR_GENERIC);
        }
        
        public void dispose() { }

        public void printReceipt(params string[] lines) { }

        public void printPassFail(params string[] lines) { }

        public void setDebugStatusCallback(Action<string> callback) { }
        
    }

}
