/*
 * Tracks cabinet tilts by polling the doors, ticket printer and bill acceptor from one static
 * background thread. Each check compares fresh readings with the stored ones and sets the shared
 * dirty flag on any change. InnerCheck then rebuilds a TiltStatus from the stored values, stores
 * it in Cabinet.status.tilts and passes the previous and new status to the game. The bill stack
 * tilt also depends on the bill state that BillAcceptorFlow keeps in the model.
 */
using com.telbeno.cabinet.fsm;
using com.telbeno.common.io;
using com.telbeno.common.log;
using com.telbeno.common.model;
using System;
using System.Threading;
using UnityEngine.Profiling;

namespace com.telbeno.cabinet
{
    /// <summary>
    /// Helper class for managing tilt status
    /// </summary>
    public class TiltsHelper
    {
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(TiltsHelper));

        private static Thread statusChecker = null;
        /// <summary>
        /// Pauses checking without ending the thread; stopChecker clears it and startChecker sets
        /// it again.
        /// </summary>
        private static bool checkEnabled = true;
        public static BillAcceptorStatus lastBillAcceptorStatus = BillAcceptorStatus.IDLE;
        public static bool billStackedNotConfirmedInServer = false;

        private static TicketPrinterStatus lastPrinterStatus = new TicketPrinterStatus();
        /// <summary>
        /// Set by any of the three checks when a reading changed, and cleared after InnerCheck
        /// publishes the new status.
        /// </summary>
        private static bool dirty = false;

        private static bool openDoorBelly = false;
        private static bool openDoorCashbox = false;
        private static bool openDoorLogic = false;
        private static bool openDoorMain = false;

        /// <summary>
        /// Starts tilt checking in a thread
        /// </summary>
        public static void startChecker()
        {
            // Runs one check on the caller's thread, so Cabinet.status.tilts matches the hardware
            // before startChecker returns.
            InnerCheck();

            // The thread is created only once; later calls just re-enable checking.
            if (statusChecker == null)
            {
                statusChecker = new Thread(OnCheck);
                statusChecker.IsBackground = true;
                statusChecker.Start();
            }
            checkEnabled = true;
        }

        /// <summary>
        /// Called when tilts should be checked
        /// </summary>
        public static void OnCheck()
        {
            CustomSampler sampler = CustomSampler.Create("Tilts Helper");
            while (true)
            {
                if (checkEnabled)
                {
                    InnerCheck();
                    Thread.Sleep(250);
                }
                else
                {
                    // While disabled, the thread keeps running and re-reads the flag every 150 ms.
                    Thread.Sleep(150);
                }
            }
        }

        /// <summary>
        /// Performs the inner check to see if there are updated tilts
        /// <para>Checks billacceptor, printer and cashbox door tilts.</para>
        /// </summary>
        public static void InnerCheck()
        {
            // Each check swallows its own exceptions and keeps its previous values, so one failing
            // device does not block the others.
            checkDoorTilts();
            checkPrinterTilts();
            checkBillacceptorTilts();

            if (dirty)
            {
                TiltStatus stat = createTiltStatus();
                TiltStatus lastStatus = Cabinet.status.tilts;
                // The new status is stored before the game is notified; the game receives the old
                // status and the clone rather than the stored instance.
                Cabinet.status.tilts = stat;
                TiltStatus transientTiltStatus = stat.clone();

                BaseBehaviour.sendTiltStatusToGame(lastStatus, transientTiltStatus);

                dirty = false;
            }
        }

        /// <summary>
        /// Stops tilt checking
        /// </summary>
        public static void stopChecker()
        {
            checkEnabled = false;
        }

        private static TiltStatus createTiltStatus()
        {
            // Each acceptor and printer flag compares one stored status with one value, so at most
            // one acceptor flag and at most one printer type flag is true.
            return new TiltStatus()
            {
                billStackedNotConfirmedInServer = TiltsHelper.billStackedNotConfirmedInServer,

                billAcceptorJam = lastBillAcceptorStatus == BillAcceptorStatus.JAM,
                billAcceptorStackerFull = lastBillAcceptorStatus == BillAcceptorStatus.DROP_FULL,
                billAcceptorStackerOpen = lastBillAcceptorStatus == BillAcceptorStatus.DROP_OPENED,
                billAcceptorError = lastBillAcceptorStatus == BillAcceptorStatus.ERROR,

                printerPaperJam = lastPrinterStatus.type == TicketPrinterStatusType.JAM,
                printerPaperLow = lastPrinterStatus.type == TicketPrinterStatusType.PAPER_LOW,
                printerPaperOut = lastPrinterStatus.type == TicketPrinterStatusType.PAPER_OUT,
                printerNotReady = lastPrinterStatus.type == TicketPrinterStatusType.NOT_READY,
                printerSearching = lastPrinterStatus.type == TicketPrinterStatusType.SEARCHING,
                printerError = lastPrinterStatus.type == TicketPrinterStatusType.ERROR,
                printerErrorMessage = lastPrinterStatus.errorMessage,

                openDoorBelly = openDoorBelly,
                openDoorCashbox = openDoorCashbox,
                openDoorLogic = openDoorLogic,
                openDoorMain = openDoorMain
            };
        }

        /// <summary>
        /// True when the current bill is STACKED_IN_SERVER and either no first confirmation attempt
        /// was timed or over 5 seconds have passed since it. Example: first stack confirmation at t
        /// gives false at t+3 s and true at t+6 s.
        /// </summary>
        public static bool isWaitingStackConfirmation()
        {
            BillState billState = Cabinet.model.currentBillState.Value; ;

            return billState != null &&
                billState.status == BillState.BillStateStatus.STACKED_IN_SERVER &&
                (!Cabinet.model.timestampFirstAttempConfirmBillVoucherStackedInServer.HasValue || DateTime.Now - Cabinet.model.timestampFirstAttempConfirmBillVoucherStackedInServer.Value > TimeSpan.FromSeconds(5));
        }

        /// <summary>
        /// Checks and sets <see cref="lastBillAcceptorStatus"/>, <see cref="billStackedNotConfirmedInServer"/> and <see cref="dirty"/>
        /// </summary>
        private static void checkBillacceptorTilts()
        {
            try
            {
                BillAcceptorStatus l_billState = Cabinet.HAL.billacceptor.status();
                
                var waitingStackConfirmation = isWaitingStackConfirmation();

                // A change in either the acceptor status or the waiting flag marks the status
                // dirty, and both are stored together.
                if (lastBillAcceptorStatus != l_billState || billStackedNotConfirmedInServer != waitingStackConfirmation)
                {
                    dirty = true;

                    lastBillAcceptorStatus = l_billState;
                    billStackedNotConfirmedInServer = waitingStackConfirmation;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Checks and sets <see cref="lastPrinterStatus"/> and <see cref="dirty"/>
        /// </summary>
        private static void checkPrinterTilts()
        {
            try
            {
                TicketPrinterStatus l_printerState = Cabinet.HAL.ticketprinter.status();
                // Only the type is compared, so a new error message with the same type neither
                // updates lastPrinterStatus nor marks dirty.
                if (lastPrinterStatus.type != l_printerState.type)
                {
                    dirty = true;
                    lastPrinterStatus = l_printerState;

                    BaseBehaviour.handlePrinterStatusChanged(l_printerState);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Checks and sets the open door flags and <see cref="dirty"/> for all doors.
        /// <para>Gets door positions only if they changed since last call.</para>
        /// </summary>
        private static void checkDoorTilts()
        {
            try
            {
                // Positions are read only when the doors report a change; otherwise the flags keep
                // their last values.
                if (Cabinet.HAL.doors.changedSinceLastCall())
                {
                    openDoorBelly = Cabinet.HAL.doors.isOpen(DoorType.BELLY);
                    openDoorCashbox = Cabinet.HAL.doors.isOpen(DoorType.CASHBOX);
                    openDoorLogic = Cabinet.HAL.doors.isOpen(DoorType.LOGIC);
                    openDoorMain = Cabinet.HAL.doors.isOpen(DoorType.MAIN);

                    dirty = true;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
