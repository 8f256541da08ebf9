using System;
using System.IO;
using com.telbeno.cabinet.context;
using com.telbeno.cabinet.fsm;
using com.telbeno.cabinet.log;
using com.telbeno.common.log;

namespace com.telbeno.cabinet
{
    /// <summary>
    /// Actions the states, the long poll and the screens share: the operator menu, help requests,
    /// clearing the logs and sending a play's recall or a screen snapshot.
    /// </summary>
    public static class CabinetHelpers
    {
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(CabinetHelpers));

        /// <summary>
        /// The operator key turned on opens the operator menu.
        /// </summary>
        public static void defaultOperatorKeyHandler(ControlEvent controlEvent)
        {
            if (controlEvent.type == ControlEventType.KEY_ON)
            {
                goToOperatorMenu();
            }
        }

        public static void goToOperatorMenu()
        {
            LogHelper.saveAuditLogEvent(EventLog.LogType.SECURITY, EventLog.LogCode.LOGIN, "ADMIN KEY LOGIN");
            Cabinet.FSM.Go(CabinetState.OPERATOR);
        }

        public static void requestHelp()
        {
            Cabinet.network.helpRequest();
        }

        public static void requestHelpCashin()
        {
            Cabinet.network.helpRequestCashin();
        }

        /// <summary>
        /// Empties the event logs, the voucher audit and the historical log.
        /// </summary>
        public static void clearAllLogs()
        {
            logger.INFO(LogCategory.LOG, "DELETING ALL LOGS");
            Cabinet.eventLogs.clear();
            LogHelper.clearHistoricalLog();
        }

        /// <summary>
        /// Sends the recall folder of one play (its screenshots), zipped.
        /// </summary>
        public static void sendGamePlayResults(Guid gameplayId)
        {
            string folder = Path.Combine(CabinetEventLog.gameRecallDirectory, gameplayId.ToString());
            if (!Directory.Exists(folder))
            {
                logger.ERROR(LogCategory.LOG, "NO GAME RECALL FOR PLAY ", gameplayId);
                return;
            }

            UploadLog.upload(UploadLog.compress(folder, "gamerecall_" + gameplayId));
        }

        public static void uploadScreenshot(string filePath)
        {
            UploadLog.upload(filePath);
        }
    }
}
