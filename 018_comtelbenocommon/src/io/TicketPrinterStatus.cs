namespace com.telbeno.common.io
{
    public enum TicketPrinterStatusType
    {
        /// <summary>
        /// READY is value 0, the default for an uninitialized TicketPrinterStatus.
        /// </summary>
        READY,
        BUSY,
        NOT_READY,
        ERROR_PAPER_LOW,
        ERROR_OUT_OF_PAPER,
        ERROR_PAPER_JAM,
        ERROR_GENERIC,
        /* The names the cabinet reads; the spellings of one state are one value */
        WORKING = READY,
        ERROR = ERROR_GENERIC,
        SEARCH = ERROR_GENERIC + 1,
        SEARCHING = SEARCH,
        NotAvailable,
        OUT_OF_PAPER = ERROR_OUT_OF_PAPER,
        PAPER_OUT = ERROR_OUT_OF_PAPER,
        PaperOut = ERROR_OUT_OF_PAPER,
        PAPER_LOW = ERROR_PAPER_LOW,
        PAPER_JAM = ERROR_PAPER_JAM,
        JAM = ERROR_PAPER_JAM,
        PaperJam = ERROR_PAPER_JAM
    }

    /// <summary>
    /// The printer's state and, for an error, the printer's own message. A hard error stops
    /// printing; paper low is a soft error (tickets still print); searching and not ready are
    /// intermediate states the printer passes through.
    /// </summary>
    public class TicketPrinterStatus
    {
        public TicketPrinterStatusType type;
        public string errorMessage;

        public TicketPrinterStatus()
        {
        }

        public TicketPrinterStatus(TicketPrinterStatusType type, string errorMessage = null)
        {
            this.type = type;
            this.errorMessage = errorMessage;
        }

        public bool isHardError()
        {
            return type == TicketPrinterStatusType.OUT_OF_PAPER || type == TicketPrinterStatusType.PAPER_JAM ||
                   type == TicketPrinterStatusType.ERROR || type == TicketPrinterStatusType.NotAvailable;
        }

        public bool isSoftOrHardError()
        {
            return type == TicketPrinterStatusType.PAPER_LOW || isHardError();
        }

        public bool isIntermediateState()
        {
            return type == TicketPrinterStatusType.SEARCH || type == TicketPrinterStatusType.NOT_READY;
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(errorMessage) ? type.ToString() : type + " (" + errorMessage + ")";
        }
    }
}
