/*
 * Plain flags for the cabinet's tilt conditions, grouped by bill acceptor, doors and printer,
 * which the computed properties fold into door, printer and overall answers, with clone giving a
 * separate snapshot.
 */
namespace com.telbeno.cabinet
{
    /// <summary>
    /// The cabinet's tilts at one moment: doors, printer and bill acceptor. Paper low is shown but
    /// is no tilt, since tickets still print.
    /// </summary>
    public class TiltStatus
    {
        public bool billAcceptorError;
        public bool billAcceptorJam;
        public bool billAcceptorStackerFull;
        public bool billAcceptorStackerOpen;
        public bool billStackedNotConfirmedInServer;

        public bool openDoorBelly;
        public bool openDoorCashbox;
        public bool openDoorLogic;
        public bool openDoorMain;

        public bool printerError;
        public bool printerNotReady;
        public bool printerPaperJam;
        public bool printerPaperLow;
        public bool printerPaperOut;
        public bool printerSearching;
        public string printerErrorMessage;

        public bool hasOpenDoors => openDoorBelly || openDoorCashbox || openDoorLogic || openDoorMain;

        /// <summary>
        /// printerPaperLow and printerErrorMessage play no part here, so a status with only paper
        /// low set gives false both here and in hasTilts.
        /// </summary>
        public bool hasPrinterErrors => printerError || printerNotReady || printerPaperJam || printerPaperOut || printerSearching;

        public bool hasTilts => hasOpenDoors || hasPrinterErrors || billAcceptorError || billAcceptorJam ||
                                billAcceptorStackerFull || billAcceptorStackerOpen || billStackedNotConfirmedInServer;

        public TiltStatus clone()
        {
            // Every field is a bool or a string, so the memberwise copy shares nothing that can
            // change, and later updates to either object do not show in the other.
            return (TiltStatus)MemberwiseClone();
        }
    }
}
