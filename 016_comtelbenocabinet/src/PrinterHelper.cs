/*
 * Builds, stores, prints and reconciles cash-out and prize tickets. configureLastTicket picks a
 * token and an amount, builds a TicketInfo through createTicket, and stores it in Cabinet.model
 * both as lastTicketPrinted and as a per-type copy, with every copy marked unconfirmed.
 * printLastTicket audits that value and sends it to the hardware printer. The other ticket steps
 * also work on lastTicketPrinted: updateSuccessPrintStats marks it as a reprint,
 * confirmToServerTicketWasPrinted reports it to the network layer, confirmLastPrintedTicket sets
 * the confirmation flags, and checkAndUpdatePendingTicket can swap an unconfirmed per-type copy
 * back in. The remaining methods turn printer statuses into log and screen text.
 */
namespace com.telbeno.cabinet {
using System;
using com.telbeno.common;
using com.telbeno.common.clock;
using com.telbeno.common.io;
using com.telbeno.common.log;
using com.telbeno.common.model;
using com.telbeno.common.ticketprinter;
using com.telbeno.common.utils;
using Newtonsoft.Json.Linq;
using com.telbeno.cabinet.compliance;
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.network;
using com.telbeno.common.events;
using Debug = UnityEngine.Debug;

public class PrinterHelper
{
    private static readonly ILog logger = LoggerFactory.getLogger(typeof(PrinterHelper));

    /// <summary>
    /// These extra characters are passed to StringUtil.onlyAlphanumeric along with each text field
    /// that goes on a ticket.
    /// </summary>
    private static char[] allowedChars = new[] { ' ', '-', ',', '.' };

    public static TicketInfo createTicket(TicketType type, TicketLayout layout, long barcode, int amountInCents)
    {
        DateTime now = GlobalClock.Now();

        var currentSiteConfig = Cabinet.model.currentSiteConfig.Value;

        // The ?? "" fallbacks only take effect if the sanitizer returns null. The city/state/zip
        // line has no fallback and always contains both slashes, because a null part concatenates
        // as an empty string, so missing parts give text such as "//".
        string charity_name = sanitizeForJsonAndPrinter(currentSiteConfig.charity_name) ?? "";
        string serial_number = sanitizeForJsonAndPrinter(StringUtil.padStringToSize(12, Cabinet.model.serial_number.Value));
        string location_name = sanitizeForJsonAndPrinter(StringUtil.padStringToSize(12, Cabinet.model.alias.Value));
        string site_name = sanitizeForJsonAndPrinter(currentSiteConfig.site_name) ?? "";
        string city_state_zipcode = sanitizeForJsonAndPrinter(currentSiteConfig.site_city) + "/" + sanitizeForJsonAndPrinter(currentSiteConfig.site_state) + "/" + sanitizeForJsonAndPrinter(currentSiteConfig.site_zip);
        // A null, empty or whitespace-only voucher_line1 is replaced by the fixed text. The ?.
        // keeps a null value from throwing on Trim.
        string voucher_line1 = string.IsNullOrEmpty(currentSiteConfig.voucher_line1?.Trim()) ? "Ticket Void after business day" : sanitizeForJsonAndPrinter(currentSiteConfig.voucher_line1);

        return new TicketInfo(type, layout, 1, location_name, site_name, city_state_zipcode, charity_name, serial_number, voucher_line1, barcode, amountInCents, now);
    }
    private static string sanitizeForJsonAndPrinter(string text)
    {
        return StringUtil.onlyAlphanumeric(text, allowedChars);
    }

    internal static void showTicketPrintInScreen()
    {
        Cabinet.gameEvents.dispatch(GameEventType.GAME_SHOW_UNPRINTED_TICKET, Cabinet.model.lastTicketPrinted.Value);
    }


    public static void printLastTicket(bool showTicketInfo = true)
    {
        TicketInfo ticket = Cabinet.model.lastTicketPrinted.Value;

        // A zero amount stops here, before the audit log and the printer, and the
        // IOEventType.UNKNOWN dispatch is the only signal sent. This check does not catch negative
        // amounts.
        if (ticket.amountInCents == 0)
        {
            logger.ERROR(LogCategory.ERROR, $"TRIED TO PRINT A 0 DOLAR TICKET! ", ticket);
            Cabinet.ioEvents.dispatch(IOEventType.UNKNOWN);
            return;
        }

        // The audit entry and the scheduled-to-print event are issued before the print command, so
        // they happen even if the printer then fails.
        savePrintAuditLog(showTicketInfo);

        logger.DEBUG(LogCategory.TICKET, "PRINTING", ticket);

        Cabinet.HAL.ticketprinter.print(new TicketPrinterOptions(), ticket);
    }


    public static bool configureLastTicket(TicketType ticketType, int creditsToAdd = 0)
    {
        logger.DEBUG(LogCategory.TICKET, "Ticket print scheduled.");

        long token = 0;
        int amount = 0;

        if (ticketType == TicketType.CASHOUT)
        {
            // A cash-out ticket takes the next voucher token and the whole credit meter as its
            // amount.
            token = Cabinet.model.nextVoucherToken.Value;
            amount = Cabinet.model.credit_meter;
        }
        else if (ticketType == TicketType.PRIZE)
        {
            // A prize ticket needs a last play summary flagged as Jackpot. Its amount is
            // balance[2] minus balance[1]; for example, 1500 and 500 give 1000. Every other prize
            // case returns false and stores nothing.
            if (Cabinet.model.lastPlaySummary != null && Cabinet.model.lastPlaySummary.Value.Jackpot)
            {
                token = Cabinet.model.nextJackpotVoucherToken.Value;
                amount = Cabinet.model.lastPlaySummary.Value.balance[2] - Cabinet.model.lastPlaySummary.Value.balance[1];
            }
            else
            {
                string summary = Cabinet.model.lastPlaySummary != null ? JsonUtils.toJson(Cabinet.model.lastPlaySummary.Value) : "";
                logger.ERROR(LogCategory.TICKET, "Invalid ticket: " + summary);
                return false;
            }
        }
        else
        {
            logger.ERROR(LogCategory.TICKET, "UNSUPPORTED TYPE");
            return false;
        }

        // This check comes after the type branch, so an unsupported type or an invalid prize logs
        // its own error first. The model has not changed yet when this returns false.
        if(Cabinet.model.currentSiteConfig.Value == null)
        {
            logger.ERROR(LogCategory.TICKET, "No Site config information");
            return false;
        }

        // UPDATES LAST CASHOUT AND PRIZE PRINTED
        const TicketLayout layout = TicketLayout.NORMAL;
        var ticket = createTicket(ticketType, layout, token, amount);
        // creditsToAdd is applied after createTicket. For example, a credit meter of 2000 with
        // creditsToAdd 300 gives a ticket for 2300.
        ticket.amountInCents += creditsToAdd;

        // The per-type copy lets checkAndUpdatePendingTicket restore this ticket if
        // lastTicketPrinted is later replaced by a ticket of the other type.
        if (ticketType == TicketType.CASHOUT)
        {
            Cabinet.model.lastCashoutTicketPrinted.Value = ticket;
            Cabinet.model.lastCashoutTicketPrintedConfirmedInServer.Value = false;
        }
        else
        {
            Cabinet.model.lastJackpotTicketPrinted.Value = ticket;
            Cabinet.model.lastJackpotTicketPrintedConfirmedInServer.Value = false;
        }

        Cabinet.model.lastTicketPrinted.Value = ticket;
        Cabinet.model.lastTicketPrintedConfirmedInServer.Value = false;

        return true;
    }

    public static bool checkAndUpdatePendingTicket()
    {
        // Returns true whenever hasPendingTicket is set, except on the corrupted-storage path. If
        // the last ticket is already confirmed, the method looks for an unconfirmed per-type copy,
        // trying the cash-out copy first, and makes it lastTicketPrinted. If neither copy
        // qualifies, storage is treated as corrupted and the method returns false.
        if(Cabinet.model.hasPendingTicket)
        {
            if(Cabinet.model.lastTicketPrintedConfirmedInServer.Value)
            {
                if(!Cabinet.model.lastCashoutTicketPrintedConfirmedInServer.Value && Cabinet.model.lastCashoutTicketPrinted.Value != null)
                {
                    Cabinet.model.lastTicketPrinted.Value = Cabinet.model.lastCashoutTicketPrinted.Value;
                }
                else if(!Cabinet.model.lastJackpotTicketPrintedConfirmedInServer.Value && Cabinet.model.lastJackpotTicketPrinted.Value != null)
                {
                    Cabinet.model.lastTicketPrinted.Value = Cabinet.model.lastJackpotTicketPrinted.Value;
                }
                else
                {
                    ComplianceChecks.goToSecureStorageCorruptedState("invalid last ticket stored");
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    static void savePrintAuditLog(bool showTicketInfo = true)
    {
        TicketInfo ticket = Cabinet.model.lastTicketPrinted.Value;

        // Audit Log
        if (!ticket.reprint)
        {
            // A ticket marked as a reprint is not audited again.
            Cabinet.ramManager.auditLogVoucher(ticket);
        }

        if (showTicketInfo)
        {
            Cabinet.gameEvents.dispatch(GameEventType.GAME_TICKET_SCHEDULED_TO_PRINT, ticket);
        }
    }


    public static Guid confirmToServerTicketWasPrinted()
    {
        const string LOG_TAG = "PENDING";

        logger.DEBUG(LogCategory.TICKET, LOG_TAG + " Confirming pending ticket in server.");

        TicketInfo ticket = Cabinet.model.lastTicketPrinted.Value;
        // Returns the Guid from sendPrintTicketConfirmation. The barcode, amount and timestamp
        // come from lastTicketPrinted, so it must still hold the ticket that was printed.
        return Cabinet.network.sendPrintTicketConfirmation(ticket.barcode, ticket.amountInCents, ticket.timestamp);
    }

    public static void updateSuccessPrintStats()
    {
        TicketInfo ticket = Cabinet.model.lastTicketPrinted.Value;

        // AUDIT LOG
        LogHelper.saveTicketSuccessfullyPrintedLogs(ticket);

        // IN-GAME HISTORY
        if(ticket.reprint) logger.DEBUG(LogCategory.TICKET, "Ticket already printed before, will not add to statistics");

        // Only a first successful print reaches the historical log, so inside this branch the
        // format string always produces PRINTED.
        if (!ticket.reprint)
        {
            LogHelper.saveHistoricalLog(string.Format("{0} TICKET {1}: ({2}", ticket.reprint ? "REPRINTED" : "PRINTED", ticket.barcode, MoneyUtils.centsToDollarString(ticket.amountInCents).ToUpper()));
        }

        // The per-type copy that matches by type and barcode is also marked as a reprint. A copy
        // restored later is therefore not audited or logged again.
        if (ticket.type == TicketType.CASHOUT && Cabinet.model.lastCashoutTicketPrinted.Value != null && Cabinet.model.lastCashoutTicketPrinted.Value.barcode == ticket.barcode)
        {
            TicketInfo pendingTicket = Cabinet.model.lastCashoutTicketPrinted.Value;
            pendingTicket.reprint = true;
            Cabinet.model.lastCashoutTicketPrinted.Value = pendingTicket;
        }
        else if (ticket.type == TicketType.PRIZE && Cabinet.model.lastJackpotTicketPrinted.Value != null && Cabinet.model.lastJackpotTicketPrinted.Value.barcode == ticket.barcode)
        {
            TicketInfo pendingTicket = Cabinet.model.lastJackpotTicketPrinted.Value;
            pendingTicket.reprint = true;
            Cabinet.model.lastJackpotTicketPrinted.Value = pendingTicket;
        }

        // This flag is set last, so the audit and history steps above still saw the original
        // value.
        ticket.reprint = true;
        Cabinet.model.lastTicketPrinted.Value = ticket;
    }

    public static void confirmLastPrintedTicket()
    {
        // The general flag is always set. Only the per-type copy whose barcode matches
        // lastTicketPrinted is marked as well, and the cash-out copy is checked first.
        Cabinet.model.lastTicketPrintedConfirmedInServer.Value = true;

        if (Cabinet.model.lastCashoutTicketPrinted.Value != null && Cabinet.model.lastCashoutTicketPrinted.Value.barcode == Cabinet.model.lastTicketPrinted.Value.barcode)
        {
            Cabinet.model.lastCashoutTicketPrintedConfirmedInServer.Value = true;
        }
        else if (Cabinet.model.lastJackpotTicketPrinted.Value != null && Cabinet.model.lastJackpotTicketPrinted.Value.barcode == Cabinet.model.lastTicketPrinted.Value.barcode)
        {
            bool isSaved = Cabinet.model.lastJackpotTicketPrintedConfirmedInServer.Value;
            Cabinet.model.lastJackpotTicketPrintedConfirmedInServer.Value = true;
        }
    }

    public static void updateFailedPrintStats(TicketPrinterStatus status, bool offline = false)
    {
        string errorMessage = printerStatusLogMessage(status, true);
        logger.ERROR(LogCategory.TICKET, "TicketPrinter: ", errorMessage);

        // When offline is true, the tilt status send is skipped, but the error is still logged and
        // saved.
        if(!offline) GameTiltStatusSender.instance.sendTiltStatus();

        LogHelper.savePrinterErrorLog(errorMessage);
    }

    public static string printerStatusLogMessage(TicketPrinterStatus status, bool showPrinterErrorMessage)
    {
        // For ERROR, the printer's own message is appended in parentheses when
        // showPrinterErrorMessage is true. Any unlisted type falls back to "PRINTER " followed by
        // the enum member name.
        switch (status.type)
        {
            case TicketPrinterStatusType.SEARCH: return "PRINTER SEARCH";
            case TicketPrinterStatusType.NOT_READY: return "PRINTER NOT READY";
            case TicketPrinterStatusType.OUT_OF_PAPER: return "PRINTER OUT OF PAPER";
            case TicketPrinterStatusType.PAPER_LOW: return "PRINTER PAPER LOW";
            case TicketPrinterStatusType.PAPER_JAM: return "PRINTER PAPER JAM";
            case TicketPrinterStatusType.ERROR: return "PRINTER ERROR " + (showPrinterErrorMessage ? "(" + status.errorMessage +")" : "");
        }
        return "PRINTER " + Enum.GetName(typeof(TicketPrinterStatusType), status.type);
    }

    public static string printerStatusScreenMessage(TicketPrinterStatus status)
    {
        // Every log message starts with "PRINTER ", so cutting that length leaves text such as
        // "PAPER JAM" or "ERROR (message)". For an undefined enum value, GetName returns null, the
        // log text is just "PRINTER ", and the result is an empty string.
        return printerStatusLogMessage(status, true).Substring("PRINTER ".Length);
    }

}

}
