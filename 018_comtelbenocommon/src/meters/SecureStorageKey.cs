namespace com.telbeno.common.meters
{
    /// <summary>
    /// Values are explicit and grouped by hundreds per device area; they act as storage keys, so
    /// never renumber an existing member.
    /// </summary>
    public enum SecureStorageKey
    {
        STORAGE_COUNT = 0,
        STORAGE_VERSION = 1,
        POWER_ON = 10,
        CREDITS = 11,
        APP_NAME = 100,
        VERSION = 101,
        SERIAL = 102,
        ALIAS = 103,
        SECURITY_KEY = 104,
        SERVER = 105,
        NEXT_VOUCHER_TOKEN = 106,
        NEXT_JACKPOT_TOKEN = 107,
        PENDING_SESSION = 108,
        LAST_TICKET_PRINTED = 109,
        LAST_DROP_TIME = 110,
        TICKET_CONFIRMED_IN_SERVER = 111,

        /* BillValidator */
        BV_DROP_COUNT_100 = 200,
        BV_DROP_COUNT_200 = 201,
        BV_DROP_COUNT_500 = 202,
        BV_DROP_COUNT_1000 = 203,
        BV_DROP_COUNT_2000 = 204,
        BV_DROP_COUNT_5000 = 205,
        BV_DROP_COUNT_10000 = 206,
        BV_DROP_COUNT_TOTAL = 207,
        BV_DROP_COUNT_DROP_TOTAL = 208,
        BV_DROP_COUNT_DROPS = 209,

        /// <summary>
        /// Each VALUE key sits exactly 100 above its COUNT counterpart, e.g. BV_DROP_COUNT_500 =
        /// 202 and BV_DROP_VALUE_500 = 302.
        /// </summary>
        BV_DROP_VALUE_100 = 300,
        BV_DROP_VALUE_200 = 301,
        BV_DROP_VALUE_500 = 302,
        BV_DROP_VALUE_1000 = 303,
        BV_DROP_VALUE_2000 = 304,
        BV_DROP_VALUE_5000 = 305,
        BV_DROP_VALUE_10000 = 306,
        BV_DROP_VALUE_TOTAL = 307,
        BV_DROP_VALUE_DROP_TOTAL = 308,
        BV_DROP_JAMS = 309,
        BV_DROP_ERRORS = 310,

        /// <summary>
        /// TOTAL blocks mirror the DROP blocks 200 higher: BV_DROP_COUNT_1000 = 203 pairs with
        /// BV_TOTAL_COUNT_1000 = 403.
        /// </summary>
        BV_TOTAL_COUNT_100 = 400,
        BV_TOTAL_COUNT_200 = 401,
        BV_TOTAL_COUNT_500 = 402,
        BV_TOTAL_COUNT_1000 = 403,
        BV_TOTAL_COUNT_2000 = 404,
        BV_TOTAL_COUNT_5000 = 405,
        BV_TOTAL_COUNT_10000 = 406,
        BV_TOTAL_COUNT_TOTAL = 407,
        BV_TOTAL_COUNT_BILLS_DROPPED_TOTAL = 408,
        BV_TOTAL_COUNT_DROPS = 409,

        BV_TOTAL_VALUE_100 = 500,
        BV_TOTAL_VALUE_200 = 501,
        BV_TOTAL_VALUE_500 = 502,
        BV_TOTAL_VALUE_1000 = 503,
        BV_TOTAL_VALUE_2000 = 504,
        BV_TOTAL_VALUE_5000 = 505,
        BV_TOTAL_VALUE_10000 = 506,
        BV_TOTAL_VALUE_TOTAL = 507,
        BV_TOTAL_VALUE_DROP_TOTAL = 508,
        BV_TOTAL_JAMS = 509,
        BV_TOTAL_ERRORS = 510,

        /* Printer */
        PRINTER_DROP_COUNT = 600,
        PRINTER_DROP_VALUE = 601,
        PRINTER_DROP_ERRORS = 602,
        PRINTER_TOTAL_COUNT = 603,
        PRINTER_TOTAL_VALUE = 604,
        PRINTER_TOTAL_ERRORS = 605,

        /* Doors */
        DOOR_MAIN_OPEN = 700,
        DOOR_MAIN_CLOSED = 701,
        DOOR_LOGIC_OPEN = 702,
        DOOR_LOGIC_CLOSED = 703,
        DOOR_BELLY_OPEN = 704,
        DOOR_BELLY_CLOSED = 705,
        DOOR_CASHBOX_OPEN = 706,
        DOOR_CASHBOX_CLOSED = 707,

        /* Game Info */
        GAME_MASTER_COUNT_PLAYED = 800,
        GAME_MASTER_COUNT_WON = 801,
        GAME_MASTER_VALUE_PLAYED = 802,
        GAME_MASTER_VALUE_WON = 803,
        GAME_MASTER_COUNT_PLAYED_SINCE_DROP = 804,
        GAME_MASTER_COUNT_WON_SINCE_DROP = 805,
        GAME_MASTER_VALUE_PLAYED_SINCE_DROP = 806,
        GAME_MASTER_VALUE_WON_SINCE_DROP = 807,
        GAME_MASTER_TOTAL_GAMES_STORED = 808,

        /// <summary>
        /// GAME_METER keys mirror GAME_MASTER keys 100 higher, but GAME_METER_WAGER at 904 shifts
        /// every SINCE_DROP member up by one.
        /// </summary>
        GAME_METER_COUNT_PLAYED = 900,
        GAME_METER_COUNT_WON = 901,
        GAME_METER_VALUE_PLAYED = 902,
        GAME_METER_VALUE_WON = 903,
        GAME_METER_WAGER = 904,
        GAME_METER_COUNT_PLAYED_SINCE_DROP = 905,
        GAME_METER_COUNT_WON_SINCE_DROP = 906,
        GAME_METER_VALUE_PLAYED_SINCE_DROP = 907,
        GAME_METER_VALUE_WON_SINCE_DROP = 908,

        /* Audit Log */
        AUDITLOG_EVENTS = 1000,
        AUDITLOG_PLAYS = 1001,
        AUDITLOG_AUTH_ERRORS = 1002,
        AUDITLOG_VOUCHERS = 1003,
        AUDITLOG_INVALIDCHECKSUM = 1004,
      
        /// <summary>
        /// TEST keys start at 2000, clear of every other block.
        /// </summary>
        TEST_1 = 2000,
        TEST_2 = 2001,
        TEST_3 = 2002,

        /* Keys the common library reads and writes (SecureStorageUtils, CommonMeter), numbered on from 3000 */
        AUDITLOG_EVENTS_BILL_VALIDATOR = 3000,
        AUDITLOG_EVENTS_CASH = 3001,
        AUDITLOG_EVENTS_HARDWARE = 3002,
        AUDITLOG_EVENTS_SECURITY = 3003,
        AUDITLOG_EVENTS_TICKET_PRINTER = 3004,
        AUDITLOG_EVENTS_VOUCHER = 3005,
        BILL_STACKED_NOT_CONFIRMED_IN_SERVER = 3006,
        BUILD = 3007,
        BUNDLES_URL = 3008,
        BUNDLES_URL_SENT_BY_SERVER = 3009,
        BV_DROP_COUNT_VOUCHER_IN = 3010,
        BV_DROP_REJECTIONS = 3011,
        BV_DROP_VALUE_VOUCHER_IN = 3012,
        BV_TOTAL_COUNT_VOUCHER_IN = 3013,
        BV_TOTAL_REJECTIONS = 3014,
        BV_TOTAL_VALUE_VOUCHER_IN = 3015,
        CASHOUT_TICKET_CONFIRMED_IN_SERVER = 3016,
        CURRENT_BILL_STATE = 3017,
        CURRENT_SITE_CONFIG = 3018,
        DEPLOY = 3019,
        DEVICE_ID = 3020,
        DISTRIBUTOR_URL = 3021,
        EFT_COUNT_TOTAL_IN = 3022,
        EFT_COUNT_TOTAL_OUT = 3023,
        EFT_DROP_COUNT_TOTAL_IN = 3024,
        EFT_DROP_COUNT_TOTAL_OUT = 3025,
        EFT_DROP_VALUE_TOTAL_IN = 3026,
        EFT_DROP_VALUE_TOTAL_OUT = 3027,
        EFT_VALUE_TOTAL_IN = 3028,
        EFT_VALUE_TOTAL_OUT = 3029,
        HARDDISK_MANUFACTURER_SERIAL = 3030,
        JACKPOT_TICKET_CONFIRMED_IN_SERVER = 3031,
        LAST_BILL_STACKED = 3032,
        LAST_CASHOUT_TICKET_PRINTED = 3033,
        LAST_DROP_TICKET_PRINTED = 3034,
        LAST_JACKPOT_TICKET_PRINTED = 3035,
        LAST_PLAY_SUMMARY = 3036,
        LAST_VOUCHER_STACKED = 3037,
        MANUFACTURER_URL = 3038,
        NULL = 3039,
        PENDING_JACKPOT_TICKET_PRINT = 3040,
        PENDING_SESSION_POST_TICKET_CONFIRMATION = 3041,
        PIX_HARDWARE_ID = 3042,
        PIX_TERMINAL_ID = 3043,
        PREVIOUS_DROP_BV_DROP_COUNT_TOTAL = 3044,
        PREVIOUS_DROP_BV_DROP_VALUE_TOTAL = 3045,
        PREVIOUS_PRINTER_DROP_COUNT = 3046,
        PREVIOUS_PRINTER_DROP_VALUE = 3047
    }
}
