/*
 * Simulated ticket printer that talks to the external simulator under "ticketprinter". print
 * starts a timeout timer and sends the ticket fields. A ticket_printed or ticket_failed reply
 * stops the timer; if neither arrives first, the timer calls cancelTimeout, which dispatches
 * TICKET_PRINT_FAILED with a generic error. Receipts and pass/fail slips go out as print_receipt
 * without a timer. currentStatus is replaced after most incoming messages and returned by
 * status(), and handleIO turns exceptions thrown while sending into the given failure event.
 */
using com.telbeno.common.hal;
using com.telbeno.common.log;
using com.telbeno.common.model;
using com.telbeno.common.ticketprinter;
using System;
using System.Linq;
using System.Timers;

namespace com.telbeno.common.io
{
    public class TicketPrinterSimulator : ITicketPrinter, HALInterface
    {
        private readonly ILog logger = LoggerFactory.getLogger(typeof(TicketPrinterSimulator));

        private string deviceName = "ticketprinter";
        private IOEventManager _eventManager;
        private System.Timers.Timer printTimer;
        /// <summary>
        /// Starts as a default TicketPrinterStatus and is replaced by a new default after most
        /// messages.
        /// </summary>
        private TicketPrinterStatus currentStatus = new TicketPrinterStatus();
        private Action<string> debugStatusCallback;
        public TicketPrinterSimulator()
        {

        }
        public Type configClass { get { return typeof(object); } }

        public void initialize(IOEventManager eventManager, object cfg)
        {
            this._eventManager = eventManager;
            HardwareSimulatorBridge.instance.connect(deviceName, onReceiveCommand);

            printTimer = new System.Timers.Timer();
            // initialize must run before print, which uses this timer. The timer repeats by
            // default, but cancelTimeout stops it on the first tick.
            printTimer.Elapsed += cancelTimeout;
        }
        public void onReceiveCommand(string[] command)
        {
            // Defaults to a new status, so a message with an unknown first word still resets
            // currentStatus.
            TicketPrinterStatus newStatus = new TicketPrinterStatus();

            // The raw message, with its bars restored, goes to any debug callback before it is
            // handled.
            debugStatusCallback?.Invoke(String.Join("|", command));
            switch (command[0])
            {
                case "ticket_printed":
                    stopTimer();
                    newStatus = new TicketPrinterStatus();
                    _eventManager.dispatch(IOEventType.TICKET_PRINTED, null);                    
                    break;
                case "ticket_failed":
                    stopTimer();
                    // Returns early, so currentStatus keeps its previous value, and that value is
                    // the payload of the failure event.
                    _eventManager.dispatch(IOEventType.TICKET_PRINT_FAILED, currentStatus);
                    return;
                // Receipt results leave the timer alone, because printReceipt never starts it.
                case "receipt_printed":                    
                    newStatus = new TicketPrinterStatus();
                    _eventManager.dispatch(IOEventType.RECEIPT_PRINTED, null);
                    break;
                case "receipt_failed":
                    newStatus = new TicketPrinterStatus();
                    _eventManager.dispatch(IOEventType.RECEIPT_PRINT_FAILED, null);
                    break;
                case "status":
                    string status = command[1];
                    // command[1] must be an exact TicketPrinterStatusType name, or Enum.Parse throws.
                    newStatus = new TicketPrinterStatus((TicketPrinterStatusType)Enum.Parse(typeof(TicketPrinterStatusType), status));
                    
                    break;
            }

            currentStatus = newStatus;

        }
        public void reset()
        {
            handleIO(() =>
            {
                // The current status text travels with the reset command, and a send failure
                // dispatches TICKET_RESET_FAILED.
                HardwareSimulatorBridge.instance.sendCommand(deviceName, "reset", this.currentStatus.ToString());
            }, IOEventType.TICKET_RESET_FAILED);
        }

        private void cancelTimeout(object sender, ElapsedEventArgs e)
        {
            logger.info("CANCELING PRINT TIMEOUT");
            // The timer is stopped first, so each timeout dispatches a single failure.
            stopTimer();
            _eventManager.dispatch(IOEventType.TICKET_PRINT_FAILED, new TicketPrinterStatus(TicketPrinterStatusType.ERROR_GENERIC));
        }

        private void stopTimer()
        {

            printTimer.Stop();
        }

        public void dispose()
        {
            HardwareSimulatorBridge.instance.close(deviceName);            
        }
        public void print(TicketPrinterOptions options, TicketInfo info)
        {
            // options.printTimeout is in milliseconds and must be positive. Otherwise this setter
            // throws ArgumentException, outside handleIO and before anything is sent.
            printTimer.Interval = options.printTimeout;
            // The timer starts before the send, so a slow send also counts against the timeout.
            printTimer.Start();

            handleIO(() =>
            {
                internalPrint(info, options);
            }, IOEventType.TICKET_PRINT_FAILED);
        }

        private void internalPrint(TicketInfo info, TicketPrinterOptions options)
        {
            try
            {
                HardwareSimulatorBridge.instance.sendCommand(deviceName,"print_ticket", String.Format("BARCODE:{0},AMOUNT:{1},TIMESTAMP:{2},Duplicate:{3}", info.barcode, info.amountInCents, info.timestamp, info.reprint));

            }
            catch (Exception e)
            {
                // Stopping the timer here keeps a failed send from also causing a timeout failure
                // later. handleIO then dispatches TICKET_PRINT_FAILED with the exception.
                stopTimer();
                throw e;
            }
        }

        private void handleIO(Action action, IOEventType fail)
        {
            try
            {
                action();
            }
            catch(Exception e)
            {                
                // The payload is the exception itself, not a TicketPrinterStatus.
                _eventManager.dispatch(fail, e);
            }
        }

        public TicketPrinterStatus status()
        {
            return currentStatus;
        }

        public void setDebugStatusCallback(Action<string> callback)
        {
            debugStatusCallback = callback;
        }

        public void printReceipt(params string[] lines)
        {
            handleIO(() =>
            {
                // The lines are joined with bars, so each line becomes its own field after the
                // command word.
                HardwareSimulatorBridge.instance.sendCommand(deviceName, "print_receipt", String.Join("|", lines) ?? "");
            }, IOEventType.RECEIPT_PRINT_FAILED);
        }

        public void printPassFail(params string[] lines)
        {
            handleIO(() =>
            {
                // Pass/fail slips use the same print_receipt command and failure event as
                // receipts.
                HardwareSimulatorBridge.instance.sendCommand(deviceName, "print_receipt", String.Join("|", lines) ?? "");
            }, IOEventType.RECEIPT_PRINT_FAILED);
        }
    }
}
