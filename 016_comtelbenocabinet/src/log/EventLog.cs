/*
 * Defines an event log record and the codes it uses. LogCode numbers events from 0 in declaration
 * order, and logCodeString holds a display text at the same index, so getCode and getCodeString
 * convert between text and code by array position alone. Each instance holds one event's id, type,
 * code, local time, message and sent flag. getSimpleLineLog turns the record into a single text
 * line.
 */
using System;

namespace com.telbeno.cabinet.log
{
    public class EventLog
    {
        public enum LogCode
        {
            DOOR_OPEN,
            DOOR_CLOSED,
            LOGIN,
            LOGOUT,
            STACKER_OPEN,
            STACKER_CLOSED,
            TIME_CHANGED,
            APP_START,
            CASH_IN,
            BILL_VALIDATOR_ERROR,
            CASH_OUT,
            BILL_REJECTED_BY_TIMEOUT,
            BILL_VALIDATOR,
            PRINTER_TILT,
            TICKET_PRINTER,
            VOUCHER_PRINTED,
            BATTERY_LOW,
            BATTERY_CORRECT,
            TIMER_CHANGED,
            RESET,
            OVER_UNDER_TEMPERATURE,
            HARDWARE_MISC,
            INVALID = 65535
        }

        /// <summary>
        /// SECURITY through HARDWARE take the values 0 to 5, so NUMBER_OF_LOG_TYPES is 6. INVALID
        /// and UNKNOWN share 65535, so at run time they are the same value.
        /// </summary>
        public enum LogType
        {
            SECURITY,
            CASH,
            BILL_VALIDATOR,
            TICKET_PRINTER,
            VOUCHER,
            HARDWARE,
            NUMBER_OF_LOG_TYPES,
            INVALID = 65535,
            UNKNOWN = 65535,
            HISTORICAL = 65536,

            // The names the lobby (015) uses: new ones, and older spellings of the same value
            BAH = TICKET_PRINTER,
            DROPDOOR = CASH,
            GBA = BILL_VALIDATOR,
        }

        /// <summary>
        /// Position is the only link to LogCode. Entry 8, "cash in", is CASH_IN, and entry 9, "bill
        /// validator tilt", is BILL_VALIDATOR_ERROR. Adding or moving a code means putting its text
        /// at the same index; otherwise both conversions shift.
        /// </summary>
        private static string[] logCodeString =
        {
            "door open",
            "door closed",
            "login",
            "logout",
            "stacker open",
            "stacker closed",
            "time changed",
            "Application Start",
            "cash in",
            "bill validator tilt",
            "cash out",
            "bill rejected by timeout",
            "bill validator",
            "printer tilt",
            "ticket printer",
            "voucher printed",
            "battery low",
            "battery correct",
            "timer changed",
            "reset",
            "over/under temperature",
            "hardware misc."
        };

        public long id_log;
        public LogType type;
        public LogCode code;
        public DateTime loggedDate;
        public string message;
        public bool sent;

        /// <summary>
        /// The match is exact and case-sensitive. "cash in" returns CASH_IN, while "Cash in", an
        /// unknown text or null returns INVALID.
        /// </summary>
        public static LogCode getCode(string codeString)
        {
            int index = Array.IndexOf(logCodeString, codeString);

            if (index == -1)
            {
                return LogCode.INVALID;
            }
            else
            {
                return (LogCode) index;
            }
        }

        public string getCodeString()
        {
            // A code of INVALID (65535) is past the end of the array, so the enum name is
            // returned instead.
            int index = (int) code;

            // Any other undefined cast value, such as 30, also lands here, and ToString gives its
            // digits, "30".
            if (index < 0 || index >= logCodeString.Length)
            {
                return code.ToString();
            }

            return logCodeString[index];
        }

        /// <summary>
        /// The date uses the current culture's default format. A null message adds nothing after
        /// the dash, which gives, for example, "12: &lt;date&gt; - ".
        /// </summary>
        public string getSimpleLineLog()
        {
            return id_log + ": " + loggedDate + " - " + message;
        }
    }
}
