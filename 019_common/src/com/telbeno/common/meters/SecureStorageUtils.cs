/*
 * Builds a lookup from the integer value of each listed SecureStorageKey member to a string. In
 * every entry shown, that string is the member's own name written out, so
 * (int)SecureStorageKey.CREDITS maps to "CREDITS". The entries are grouped by prefix: settings,
 * last-item records, game and game-master meters, doors, bill validator drop and total counters,
 * EFT counters, URLs, audit logs and identity values. Their order has no effect on lookups. A key
 * absent from the map makes the indexer throw KeyNotFoundException, so a new enum member needs its
 * own entry here before any code looks up its name.
 */
using System.Collections.Generic;

namespace com.telbeno.common.meters
{
    /// <summary>
    /// The map is filled by a collection initializer on a static field, which calls Add once per
    /// pair as the type initializes. If two listed members shared one integer value, Add would
    /// throw, and that would surface as a TypeInitializationException the first time this class is
    /// used. The map therefore relies on the enum keeping its values distinct. Lookups pass the
    /// enum cast to int, so SecureStorageDict[(int)SecureStorageKey.SERIAL] yields "SERIAL".
    /// </summary>
    public static class SecureStorageUtils
    {
        /// <summary>
        /// Dictionary to map SecureStorageKey with an integer.
        /// </summary>

        public static Dictionary<int, string> SecureStorageDict = new Dictionary<int, string>
        {
            //base
            {(int) SecureStorageKey.VERSION                 ,"VERSION"},
            {(int) SecureStorageKey.BUILD                   ,"BUILD"},
            {(int) SecureStorageKey.TICKET_CONFIRMED_IN_SERVER, "TICKET_CONFIRMED_IN_SERVER"},
            {(int) SecureStorageKey.TEST_3                  ,"TEST_3"},
            {(int) SecureStorageKey.TEST_2                  ,"TEST_2"},
            {(int) SecureStorageKey.TEST_1                  ,"TEST_1"},
            {(int) SecureStorageKey.STORAGE_VERSION         ,"STORAGE_VERSION"},
            {(int) SecureStorageKey.STORAGE_COUNT           ,"STORAGE_COUNT"},
            {(int) SecureStorageKey.SERVER                  ,"SERVER"},
            {(int) SecureStorageKey.MANUFACTURER_URL        ,"MANUFACTURER_URL"},
            {(int) SecureStorageKey.SERIAL                  ,"SERIAL"},
            {(int) SecureStorageKey.SECURITY_KEY            ,"SECURITY_KEY"},
            {(int) SecureStorageKey.PRINTER_TOTAL_VALUE     ,"PRINTER_TOTAL_VALUE"},
            {(int) SecureStorageKey.PRINTER_TOTAL_ERRORS    ,"PRINTER_TOTAL_ERRORS"},
            {(int) SecureStorageKey.PRINTER_TOTAL_COUNT     ,"PRINTER_TOTAL_COUNT"},
            {(int) SecureStorageKey.PRINTER_DROP_VALUE      ,"PRINTER_DROP_VALUE"},
            {(int) SecureStorageKey.PRINTER_DROP_ERRORS     ,"PRINTER_DROP_ERRORS"},
            {(int) SecureStorageKey.PRINTER_DROP_COUNT      ,"PRINTER_DROP_COUNT"},
            {(int) SecureStorageKey.PREVIOUS_PRINTER_DROP_VALUE ,"PREVIOUS_PRINTER_DROP_VALUE"},
            {(int) SecureStorageKey.PREVIOUS_PRINTER_DROP_COUNT ,"PREVIOUS_PRINTER_DROP_COUNT"},
            {(int) SecureStorageKey.PREVIOUS_DROP_BV_DROP_VALUE_TOTAL ,"PREVIOUS_DROP_BV_DROP_VALUE_TOTAL"},
            {(int) SecureStorageKey.PREVIOUS_DROP_BV_DROP_COUNT_TOTAL ,"PREVIOUS_DROP_BV_DROP_COUNT_TOTAL"},
            {(int) SecureStorageKey.POWER_ON                ,"POWER_ON"},
            {(int) SecureStorageKey.PENDING_SESSION_POST_TICKET_CONFIRMATION, "PENDING_SESSION_POST_TICKET_CONFIRMATION"},
            {(int) SecureStorageKey.PENDING_SESSION         ,"PENDING_SESSION"},
            {(int) SecureStorageKey.PENDING_JACKPOT_TICKET_PRINT, "PENDING_JACKPOT_TICKET_PRINT"},

            {(int) SecureStorageKey.NULL                    ,"NULL"},

            {(int) SecureStorageKey.NEXT_VOUCHER_TOKEN      ,"NEXT_VOUCHER_TOKEN"},
            {(int) SecureStorageKey.NEXT_JACKPOT_TOKEN      ,"NEXT_JACKPOT_TOKEN"},
            {(int) SecureStorageKey.LAST_VOUCHER_STACKED    ,"LAST_VOUCHER_STACKED"},
            {(int) SecureStorageKey.LAST_TICKET_PRINTED     ,"LAST_TICKET_PRINTED"},
            {(int) SecureStorageKey.LAST_PLAY_SUMMARY       ,"LAST_PLAY_SUMMARY"},
            {(int) SecureStorageKey.LAST_JACKPOT_TICKET_PRINTED ,"LAST_JACKPOT_TICKET_PRINTED"},
            {(int) SecureStorageKey.LAST_DROP_TIME          ,"LAST_DROP_TIME"},
            {(int) SecureStorageKey.LAST_DROP_TICKET_PRINTED,"LAST_DROP_TICKET_PRINTED"},
            {(int) SecureStorageKey.LAST_CASHOUT_TICKET_PRINTED,"LAST_CASHOUT_TICKET_PRINTED"},
            {(int) SecureStorageKey.LAST_BILL_STACKED       ,"LAST_BILL_STACKED"},
            {(int) SecureStorageKey.JACKPOT_TICKET_CONFIRMED_IN_SERVER, "JACKPOT_TICKET_CONFIRMED_IN_SERVER"},
            {(int) SecureStorageKey.HARDDISK_MANUFACTURER_SERIAL    ,"HARDDISK_MANUFACTURER_SERIAL"},

            {(int) SecureStorageKey.GAME_METER_WAGER        ,"GAME_METER_WAGER"},
            {(int) SecureStorageKey.GAME_METER_VALUE_WON_SINCE_DROP ,"GAME_METER_VALUE_WON_SINCE_DROP"},
            {(int) SecureStorageKey.GAME_METER_VALUE_WON    ,"GAME_METER_VALUE_WON"},
            {(int) SecureStorageKey.GAME_METER_VALUE_PLAYED ,"GAME_METER_VALUE_PLAYED"},
            {(int) SecureStorageKey.GAME_METER_VALUE_PLAYED_SINCE_DROP ,"GAME_METER_VALUE_PLAYED_SINCE_DROP"},
            {(int) SecureStorageKey.GAME_METER_COUNT_WON_SINCE_DROP ,"GAME_METER_COUNT_WON_SINCE_DROP"},
            {(int) SecureStorageKey.GAME_METER_COUNT_WON    ,"GAME_METER_COUNT_WON"},
            {(int) SecureStorageKey.GAME_METER_COUNT_PLAYED_SINCE_DROP ,"GAME_METER_COUNT_PLAYED_SINCE_DROP"},
            {(int) SecureStorageKey.GAME_METER_COUNT_PLAYED ,"GAME_METER_COUNT_PLAYED"},
            {(int) SecureStorageKey.GAME_MASTER_VALUE_WON_SINCE_DROP ,"GAME_MASTER_VALUE_WON_SINCE_DROP"},
            {(int) SecureStorageKey.GAME_MASTER_VALUE_WON   ,"GAME_MASTER_VALUE_WON"},
            {(int) SecureStorageKey.GAME_MASTER_VALUE_PLAYED_SINCE_DROP ,"GAME_MASTER_VALUE_PLAYED_SINCE_DROP"},
            {(int) SecureStorageKey.GAME_MASTER_VALUE_PLAYED ,"GAME_MASTER_VALUE_PLAYED"},
            {(int) SecureStorageKey.GAME_MASTER_COUNT_WON_SINCE_DROP ,"GAME_MASTER_COUNT_WON_SINCE_DROP"},
            {(int) SecureStorageKey.GAME_MASTER_COUNT_WON   ,"GAME_MASTER_COUNT_WON"},
            {(int) SecureStorageKey.GAME_MASTER_COUNT_PLAYED_SINCE_DROP ,"GAME_MASTER_COUNT_PLAYED_SINCE_DROP"},
            {(int) SecureStorageKey.GAME_MASTER_COUNT_PLAYED ,"GAME_MASTER_COUNT_PLAYED"},

            {(int) SecureStorageKey.DOOR_MAIN_OPEN          ,"DOOR_MAIN_OPEN"},
            {(int) SecureStorageKey.DOOR_MAIN_CLOSED        ,"DOOR_MAIN_CLOSED"},
            {(int) SecureStorageKey.DOOR_LOGIC_OPEN         ,"DOOR_LOGIC_OPEN"},
            {(int) SecureStorageKey.DOOR_LOGIC_CLOSED       ,"DOOR_LOGIC_CLOSED"},
            {(int) SecureStorageKey.DOOR_CASHBOX_OPEN       ,"DOOR_CASHBOX_OPEN"},
            {(int) SecureStorageKey.DOOR_CASHBOX_CLOSED     ,"DOOR_CASHBOX_CLOSED"},
            {(int) SecureStorageKey.DOOR_BELLY_OPEN         ,"DOOR_BELLY_OPEN"},
            {(int) SecureStorageKey.DOOR_BELLY_CLOSED       ,"DOOR_BELLY_CLOSED"},

            {(int) SecureStorageKey.DEPLOY                  ,"DEPLOY"},
            {(int) SecureStorageKey.CURRENT_SITE_CONFIG     ,"CURRENT_SITE_CONFIG"},
            {(int) SecureStorageKey.CURRENT_BILL_STATE     ,"CURRENT_BILL_STATE"},
            {(int) SecureStorageKey.CREDITS                 ,"CREDITS"},

            {(int) SecureStorageKey.CASHOUT_TICKET_CONFIRMED_IN_SERVER, "CASHOUT_TICKET_CONFIRMED_IN_SERVER"},
            {(int) SecureStorageKey.BV_TOTAL_VALUE_VOUCHER_IN ,"BV_TOTAL_VALUE_VOUCHER_IN"},
            {(int) SecureStorageKey.BV_TOTAL_VALUE_TOTAL    ,"BV_TOTAL_VALUE_TOTAL"},
            {(int) SecureStorageKey.BV_TOTAL_VALUE_DROP_TOTAL ,"BV_TOTAL_VALUE_DROP_TOTAL"},
            {(int) SecureStorageKey.BV_TOTAL_VALUE_5000     ,"BV_TOTAL_VALUE_5000"},
            {(int) SecureStorageKey.BV_TOTAL_VALUE_500      ,"BV_TOTAL_VALUE_500"},
            {(int) SecureStorageKey.BV_TOTAL_VALUE_2000     ,"BV_TOTAL_VALUE_2000"},
            {(int) SecureStorageKey.BV_TOTAL_VALUE_200      ,"BV_TOTAL_VALUE_200"},
            {(int) SecureStorageKey.BV_TOTAL_VALUE_10000    ,"BV_TOTAL_VALUE_10000"},
            {(int) SecureStorageKey.BV_TOTAL_VALUE_1000     ,"BV_TOTAL_VALUE_1000"},
            {(int) SecureStorageKey.BV_TOTAL_VALUE_100      ,"BV_TOTAL_VALUE_100"},
            {(int) SecureStorageKey.BV_TOTAL_REJECTIONS     ,"BV_TOTAL_REJECTIONS"},
            {(int) SecureStorageKey.BV_TOTAL_JAMS           ,"BV_TOTAL_JAMS"},
            {(int) SecureStorageKey.BV_TOTAL_ERRORS         ,"BV_TOTAL_ERRORS"},
            {(int) SecureStorageKey.BV_TOTAL_COUNT_VOUCHER_IN ,"BV_TOTAL_COUNT_VOUCHER_IN"},
            {(int) SecureStorageKey.BV_TOTAL_COUNT_TOTAL    ,"BV_TOTAL_COUNT_TOTAL"},
            {(int) SecureStorageKey.BV_TOTAL_COUNT_DROPS    ,"BV_TOTAL_COUNT_DROPS"},
            {(int) SecureStorageKey.BV_TOTAL_COUNT_BILLS_DROPPED_TOTAL ,"BV_TOTAL_COUNT_BILLS_DROPPED_TOTAL"},
            {(int) SecureStorageKey.BV_TOTAL_COUNT_5000     ,"BV_TOTAL_COUNT_5000"},
            {(int) SecureStorageKey.BV_TOTAL_COUNT_500      ,"BV_TOTAL_COUNT_500"},
            {(int) SecureStorageKey.BV_TOTAL_COUNT_2000     ,"BV_TOTAL_COUNT_2000"},
            {(int) SecureStorageKey.BV_TOTAL_COUNT_200      ,"BV_TOTAL_COUNT_200"},
            {(int) SecureStorageKey.BV_TOTAL_COUNT_10000    ,"BV_TOTAL_COUNT_10000"},
            {(int) SecureStorageKey.BV_TOTAL_COUNT_1000     ,"BV_TOTAL_COUNT_1000"},
            {(int) SecureStorageKey.BV_TOTAL_COUNT_100      ,"BV_TOTAL_COUNT_100"},
            {(int) SecureStorageKey.BV_DROP_VALUE_VOUCHER_IN ,"BV_DROP_VALUE_VOUCHER_IN"},
            {(int) SecureStorageKey.BV_DROP_VALUE_TOTAL     ,"BV_DROP_VALUE_TOTAL"},
            {(int) SecureStorageKey.BV_DROP_VALUE_DROP_TOTAL ,"BV_DROP_VALUE_DROP_TOTAL"},
            {(int) SecureStorageKey.BV_DROP_VALUE_5000      ,"BV_DROP_VALUE_5000"},
            {(int) SecureStorageKey.BV_DROP_VALUE_500       ,"BV_DROP_VALUE_500"},
            {(int) SecureStorageKey.BV_DROP_VALUE_2000      ,"BV_DROP_VALUE_2000"},
            {(int) SecureStorageKey.BV_DROP_VALUE_200       ,"BV_DROP_VALUE_200"},
            {(int) SecureStorageKey.BV_DROP_VALUE_10000     ,"BV_DROP_VALUE_10000"},
            {(int) SecureStorageKey.BV_DROP_VALUE_1000      ,"BV_DROP_VALUE_1000"},
            {(int) SecureStorageKey.BV_DROP_VALUE_100       ,"BV_DROP_VALUE_100"},
            {(int) SecureStorageKey.BV_DROP_REJECTIONS      ,"BV_DROP_REJECTIONS"},
            {(int) SecureStorageKey.BV_DROP_JAMS            ,"BV_DROP_JAMS"},
            {(int) SecureStorageKey.BV_DROP_ERRORS          ,"BV_DROP_ERRORS"},
            {(int) SecureStorageKey.BV_DROP_COUNT_VOUCHER_IN ,"BV_DROP_COUNT_VOUCHER_IN"},
            {(int) SecureStorageKey.BV_DROP_COUNT_TOTAL     ,"BV_DROP_COUNT_TOTAL"},
            {(int) SecureStorageKey.BV_DROP_COUNT_DROP_TOTAL ,"BV_DROP_COUNT_DROP_TOTAL"},
            {(int) SecureStorageKey.BV_DROP_COUNT_DROPS     ,"BV_DROP_COUNT_DROPS"},
            {(int) SecureStorageKey.BV_DROP_COUNT_5000      ,"BV_DROP_COUNT_5000"},
            {(int) SecureStorageKey.BV_DROP_COUNT_500       ,"BV_DROP_COUNT_500"},
            {(int) SecureStorageKey.BV_DROP_COUNT_2000      ,"BV_DROP_COUNT_2000"},
            {(int) SecureStorageKey.BV_DROP_COUNT_200       ,"BV_DROP_COUNT_200"},
            {(int) SecureStorageKey.BV_DROP_COUNT_10000     ,"BV_DROP_COUNT_10000"},
            {(int) SecureStorageKey.BV_DROP_COUNT_1000      ,"BV_DROP_COUNT_1000"},
            {(int) SecureStorageKey.BV_DROP_COUNT_100       ,"BV_DROP_COUNT_100"},

            {(int) SecureStorageKey.EFT_COUNT_TOTAL_IN      ,"EFT_COUNT_TOTAL_IN"},
            {(int) SecureStorageKey.EFT_VALUE_TOTAL_IN      ,"EFT_VALUE_TOTAL_IN"},
            {(int) SecureStorageKey.EFT_COUNT_TOTAL_OUT     ,"EFT_COUNT_TOTAL_OUT"},
            {(int) SecureStorageKey.EFT_VALUE_TOTAL_OUT     ,"EFT_VALUE_TOTAL_OUT"},
            {(int) SecureStorageKey.EFT_DROP_COUNT_TOTAL_IN ,"EFT_DROP_COUNT_TOTAL_IN"},
            {(int) SecureStorageKey.EFT_DROP_VALUE_TOTAL_IN ,"EFT_DROP_VALUE_TOTAL_IN"},
            {(int) SecureStorageKey.EFT_DROP_COUNT_TOTAL_OUT ,"EFT_DROP_COUNT_TOTAL_OUT"},
            {(int) SecureStorageKey.EFT_DROP_VALUE_TOTAL_OUT ,"EFT_DROP_VALUE_TOTAL_OUT"},

            {(int) SecureStorageKey.BUNDLES_URL_SENT_BY_SERVER ,"BUNDLES_URL_SENT_BY_SERVER"},
            {(int) SecureStorageKey.BUNDLES_URL             ,"BUNDLES_URL"},
            {(int) SecureStorageKey.BILL_STACKED_NOT_CONFIRMED_IN_SERVER ,"BILL_STACKED_NOT_CONFIRMED_IN_SERVER"},

            {(int) SecureStorageKey.AUDITLOG_VOUCHERS       ,"AUDITLOG_VOUCHERS"},
            {(int) SecureStorageKey.AUDITLOG_PLAYS          ,"AUDITLOG_PLAYS"},
            {(int) SecureStorageKey.AUDITLOG_INVALIDCHECKSUM ,"AUDITLOG_INVALIDCHECKSUM"},
            {(int) SecureStorageKey.AUDITLOG_EVENTS_VOUCHER ,"AUDITLOG_EVENTS_VOUCHER"},
            {(int) SecureStorageKey.AUDITLOG_EVENTS_TICKET_PRINTER ,"AUDITLOG_EVENTS_TICKET_PRINTER"},
            {(int) SecureStorageKey.AUDITLOG_EVENTS_SECURITY ,"AUDITLOG_EVENTS_SECURITY"},
            {(int) SecureStorageKey.AUDITLOG_EVENTS_HARDWARE ,"AUDITLOG_EVENTS_HARDWARE"},
            {(int) SecureStorageKey.AUDITLOG_EVENTS_CASH    ,"AUDITLOG_EVENTS_CASH"},
            {(int) SecureStorageKey.AUDITLOG_EVENTS_BILL_VALIDATOR ,"AUDITLOG_EVENTS_BILL_VALIDATOR"},
            {(int) SecureStorageKey.AUDITLOG_EVENTS         ,"AUDITLOG_EVENTS"},
            {(int) SecureStorageKey.AUDITLOG_AUTH_ERRORS    ,"AUDITLOG_AUTH_ERRORS"},

            {(int) SecureStorageKey.APP_NAME                ,"APP_NAME"},
            {(int) SecureStorageKey.ALIAS                   ,"ALIAS"},
            {(int) SecureStorageKey.PIX_TERMINAL_ID         ,"PIX_TERMINAL_ID"},
            {(int) SecureStorageKey.PIX_HARDWARE_ID         ,"PIX_HARDWARE_ID"},
            {(int) SecureStorageKey.DEVICE_ID               ,"DEVICE_ID"},
            {(int) SecureStorageKey.DISTRIBUTOR_URL         ,"DISTRIBUTOR_URL"},
        };
    }
}
