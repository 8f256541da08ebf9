/*
 * Every public event-log method ends in addEventLog, which stamps the record, takes the next id
 * from Cabinet.model.currentIdLog under eventLock, stores it through Cabinet.eventLogs and queues
 * it on EventLogSender. Printed and stacked vouchers are then stored a second time in the voucher
 * audit. Amounts pass through money, so they appear as upper-cased dollar strings. The historical
 * log is a separate text file guarded by historicalLock: saveHistoricalLog appends timestamped
 * lines, and initializeHistoricalLog creates the file or trims it to its newest lines. The two
 * locks are independent, and no event-log write touches the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.telbeno.cabinet.log;
using com.telbeno.common.io;
using com.telbeno.common.log;
using com.telbeno.common.model;
using com.telbeno.common.utils;
using UnityEngine;

namespace com.telbeno.cabinet
{
    /// <summary>
    /// Builds the cabinet's event logs: each gets the next log id, is kept for the operator menu
    /// (Cabinet.eventLogs) and is queued on EventLogSender for the server. Also keeps the
    /// historical log, a text file of what happened, one line each.
    /// </summary>
    public static class LogHelper
    {
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(LogHelper));

        /// <summary>
        /// initializeHistoricalLog keeps the last lines of the file up to this many.
        /// </summary>
        private const int HISTORICAL_LOG_MAX_LINES = 5000;

        /// <summary>
        /// Makes the read, increment and write of the shared id counter one step, so two callers
        /// cannot get the same id.
        /// </summary>
        private static readonly object eventLock = new object();
        /// <summary>
        /// Every read, trim, append and clear of the file takes this lock, so they never
        /// interleave.
        /// </summary>
        private static readonly object historicalLock = new object();

        /// <summary>
        /// Recomputed on each access from the persistent data path.
        /// </summary>
        public static string historicalLogFile => Path.Combine(Application.persistentDataPath, "historical.log");

        #region Historical log

        public static void initializeHistoricalLog()
        {
            lock (historicalLock)
            {
                if (!File.Exists(historicalLogFile))
                {
                    // A missing file is created empty, and there is nothing to trim.
                    File.WriteAllText(historicalLogFile, "");
                    return;
                }

                string[] lines = File.ReadAllLines(historicalLogFile);
                if (lines.Length > HISTORICAL_LOG_MAX_LINES)
                {
                    // Keeps the newest lines: a file of 5200 lines skips 200, dropping the oldest
                    // 200 and leaving 5000.
                    File.WriteAllLines(historicalLogFile, lines.Skip(lines.Length - HISTORICAL_LOG_MAX_LINES));
                }
            }
        }

        public static void saveHistoricalLog(string text)
        {
            // A failing write is logged and dropped, so callers such as addHistoricalLog never see
            // the exception.
            try
            {
                lock (historicalLock)
                {
                    // Each line starts with the local time to the second, then " - ", then the
                    // text.
                    File.AppendAllText(historicalLogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + text + Environment.NewLine);
                }
            }
            catch (Exception e)
            {
                logger.EXCEPTION(LogCategory.LOG, e, "Failed to save historical log: ", text);
            }
        }

        /// <summary>
        /// The tilts that changed between tilts[0] (before) and tilts[1] (now), one line each.
        /// </summary>
        public static void addHistoricalLog(TiltStatus[] tilts)
        {
            // Reflection compares every public bool field of TiltStatus, so a new bool field is
            // logged with no change here.
            foreach (var field in typeof(TiltStatus).GetFields().Where(f => f.FieldType == typeof(bool)))
            {
                // A null tilts[0] counts as all false, so on the first report every tilt that is
                // now true is logged ON; tilts[1] must not be null.
                bool before = tilts[0] != null && (bool)field.GetValue(tilts[0]);
                bool now = (bool)field.GetValue(tilts[1]);
                if (before != now)
                {
                    // For a field named door going from false to true, the line reads "TILT DOOR
                    // ON".
                    saveHistoricalLog("TILT " + field.Name.ToUpper() + (now ? " ON" : " OFF"));
                }
            }
        }

        /// <summary>
        /// The lines of the historical log, oldest first.
        /// </summary>
        public static List<string> readHistoricalLog()
        {
            lock (historicalLock)
            {
                // A missing file reads as no lines instead of throwing.
                return File.Exists(historicalLogFile) ? File.ReadAllLines(historicalLogFile).ToList() : new List<string>();
            }
        }

        public static void clearHistoricalLog()
        {
            lock (historicalLock)
            {
                // Empties the file in place; the next saveHistoricalLog line becomes its first.
                File.WriteAllText(historicalLogFile, "");
            }
        }

        #endregion

        #region Event logs

        /// <summary>
        /// The only public saver whose caller picks both type and code; the others fix them.
        /// </summary>
        public static void saveAuditLogEvent(EventLog.LogType type, EventLog.LogCode code, string message)
        {
            addEventLog(type, code, message);
        }

        public static void saveBillValidatorAuditLog(string message)
        {
            addEventLog(EventLog.LogType.BILL_VALIDATOR, EventLog.LogCode.BILL_VALIDATOR, message);
        }

        public static void savePrinterLog(string message)
        {
            addEventLog(EventLog.LogType.TICKET_PRINTER, EventLog.LogCode.TICKET_PRINTER, message);
        }

        public static void savePrinterErrorLog(string message)
        {
            addEventLog(EventLog.LogType.TICKET_PRINTER, EventLog.LogCode.PRINTER_TILT, message);
        }

        public static void saveTicketSuccessfullyPrintedLogs(TicketInfo ticket)
        {
            // A reprint differs only in its text; both cases use VOUCHER_PRINTED.
            EventLog log = addEventLog(EventLog.LogType.VOUCHER, EventLog.LogCode.VOUCHER_PRINTED,
                (ticket.reprint ? "VOUCHER REPRINTED " : "VOUCHER PRINTED ") + ticket.barcode + " " + money(ticket.amountInCents));
            // The same record, with the same id, is also stored in the voucher audit that
            // listVoucherAuditLogs reads.
            Cabinet.eventLogs.saveVoucherAuditLog(log);
        }

        public static void saveVoucherRejectedByTimeoutAuditLog(int amount)
        {
            // Filed under VOUCHER with the timeout code, while the bill case below files under
            // BILL_VALIDATOR.
            addEventLog(EventLog.LogType.VOUCHER, EventLog.LogCode.BILL_REJECTED_BY_TIMEOUT, "VOUCHER REJECTED BY TIMEOUT " + money(amount));
        }

        public static void saveBillValidatorRejectedByTimeoutAuditLog(int amount)
        {
            addEventLog(EventLog.LogType.BILL_VALIDATOR, EventLog.LogCode.BILL_REJECTED_BY_TIMEOUT, "BILL REJECTED BY TIMEOUT " + money(amount));
        }

        public static void addBillOrVoucherInsertedLog()
        {
            addEventLog(EventLog.LogType.BILL_VALIDATOR, EventLog.LogCode.BILL_VALIDATOR, "BILL OR VOUCHER INSERTED");
        }

        public static void addBillOrVoucherRejectedLog()
        {
            addEventLog(EventLog.LogType.BILL_VALIDATOR, EventLog.LogCode.BILL_VALIDATOR, "BILL OR VOUCHER REJECTED");
        }

        /// <summary>
        /// A bill held in escrow (stacked false) or stacked.
        /// </summary>
        public static void addBillValidatorCashInLog(int amount, bool stacked)
        {
            // Escrow and stacking both use CASH_IN; only the text tells them apart.
            addEventLog(EventLog.LogType.CASH, EventLog.LogCode.CASH_IN, (stacked ? "BILL STACKED " : "BILL IN ESCROW ") + money(amount));
        }

        public static void addBillValidatorErrorLog(BillAcceptorStatus status)
        {
            addEventLog(EventLog.LogType.BILL_VALIDATOR, EventLog.LogCode.BILL_VALIDATOR_ERROR, "BILLACCEPTOR " + status);
        }

        public static void addEFTCashLog(int amount, bool cashIn)
        {
            // The direction picks both code and text: cashIn false gives CASH_OUT and "EFT CASH
            // OUT".
            addEventLog(EventLog.LogType.CASH, cashIn ? EventLog.LogCode.CASH_IN : EventLog.LogCode.CASH_OUT,
                (cashIn ? "EFT CASH IN " : "EFT CASH OUT ") + money(amount));
        }

        public static void addVoucherEscrowLog(long barcode)
        {
            // The barcode is written as is, not through money, since it is not an amount.
            addEventLog(EventLog.LogType.VOUCHER, EventLog.LogCode.CASH_IN, "VOUCHER IN ESCROW " + barcode);
        }

        public static void addVoucherStackedLog(int amount)
        {
            // Only stacked vouchers, not those in escrow, go into the voucher audit.
            EventLog log = addEventLog(EventLog.LogType.VOUCHER, EventLog.LogCode.CASH_IN, "VOUCHER STACKED " + money(amount));
            Cabinet.eventLogs.saveVoucherAuditLog(log);
        }

        public static void addVoucherNotConfirmedLog(string reason)
        {
            addEventLog(EventLog.LogType.VOUCHER, EventLog.LogCode.BILL_VALIDATOR, "VOUCHER NOT CONFIRMED: " + reason);
        }

        public static void addVoucherNotStackedLog(string reason)
        {
            addEventLog(EventLog.LogType.VOUCHER, EventLog.LogCode.BILL_VALIDATOR, "VOUCHER NOT STACKED: " + reason);
        }

        /// <summary>
        /// The record with the next id (Cabinet.model.currentIdLog), kept and queued for the
        /// server.
        /// </summary>
        private static EventLog addEventLog(EventLog.LogType type, EventLog.LogCode code, string message)
        {
            EventLog log = new EventLog
            {
                type = type,
                code = code,
                loggedDate = DateTime.Now,
                message = message
            };

            lock (eventLock)
            {
                // Prefix increment: with the counter at 41, this record gets 42 and 42 is stored,
                // so a counter starting at 0 gives a first id of 1.
                log.id_log = ++Cabinet.model.currentIdLog.Value;
            }

            logger.DEBUG(LogCategory.LOG, "EVENT LOG ", log.id_log, " ", type, " ", log.getCodeString(), ": ", message);
            Cabinet.eventLogs.saveEventLog(log);
            EventLogSender.instance.scheduleToSend(log);
            // Returned so voucher callers can store the same record in the voucher audit.
            return log;
        }

        private static string money(long cents)
        {
            // Upper-cased to match the all-caps messages it is joined to.
            return MoneyUtils.centsToDollarString(cents).ToUpper();
        }

        #endregion
    }
}
