/*
 * Polls the ticket printer every half second once hardware is initialized, and resets it after it
 * has stayed in ERROR for over a minute. enteredInErrorState and errorStateStartTime time the
 * current error stretch. resetAttempts counts resets until the printer reports WORKING again.
 */
using com.telbeno.common.io;
using com.telbeno.common.log;
using System;
using System.Threading;

namespace com.telbeno.cabinet
{
    /// <summary>
    /// This class is responsible for automatically resetting printer in case of <see cref="TicketPrinterStatusType.ERROR"/> status.
    /// <para>In this case, the printer is reset every 60 seconds, for a limited number of attempts.</para>
    /// </summary>
    public class PrinterAutoReset : Sender
    {
        public static PrinterAutoReset instance = new PrinterAutoReset();

        //logger used in this class
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(PrinterAutoReset));
        /// <summary>
        /// Cleared after each reset and whenever the status is not ERROR, so every reset needs a
        /// full new minute of continuous error.
        /// </summary>
        public bool enteredInErrorState;
        public DateTime errorStateStartTime;
        public int resetAttempts;

        /// <summary>
        /// Default constructor of PrinterAutoReset class
        /// </summary>
        public PrinterAutoReset()
        {
            threadName = "Printer Auto Reset Thread";
        }

        /// <inheritdoc />
        public override void SenderLoop()
        {
            Thread.Sleep(500);
            try
            {
                if (Cabinet.HAL.isHardwareInitialized)
                {
                    TicketPrinterStatus printerStatus = Cabinet.HAL.ticketprinter.status();

                    if (printerStatus.type == TicketPrinterStatusType.WORKING)
                    {
                        // Only WORKING clears the counter; other non-error states leave it, so the
                        // limit carries across them.
                        resetAttempts = 0;
                    }

                    bool isPrinterInErrorState = printerStatus.type == TicketPrinterStatusType.ERROR;
                    // Resets are allowed while the counter is 0 through 5, so at most six happen;
                    // after the sixth the counter is 6 and resets stop until WORKING.
                    bool resetAttemptsNotExceeded = this.resetAttempts <= 5;

                    if (isPrinterInErrorState && resetAttemptsNotExceeded)
                    {
                        if (!this.enteredInErrorState)
                        {
                            this.enteredInErrorState = true;
                            this.errorStateStartTime = DateTime.Now;
                        }

                        // Example: error first seen at time t gives a reset on the first tick
                        // after t+60 s; the next tick restarts the timer, so resets repeat about
                        // once a minute.
                        if ((DateTime.Now - this.errorStateStartTime).TotalSeconds > 60)
                        {
                            logger.DEBUG(LogCategory.HARDWARE,
                                $"Printer in error state for 1 minute, trying to reset it. Attempt {this.resetAttempts}");
                            Cabinet.HAL.ticketprinter.reset();
                            this.enteredInErrorState = false;
                            this.resetAttempts++;
                        }
                    }
                    else
                    {
                        this.enteredInErrorState = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception type name is logged; the 5 second pause slows polling while
                // the fault persists.
                logger.ERROR(LogCategory.HARDWARE, "Error: ", ex.GetType().Name);
                Thread.Sleep(5000);
            }
        }
    }
}
