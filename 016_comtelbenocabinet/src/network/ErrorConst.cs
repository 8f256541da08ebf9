/*
 * English error texts held as constants, plus three warning groups. Values are compared and shown
 * as whole strings, so any edit to spacing or punctuation changes what matches. Many names also
 * appear in ErrorMessages with Portuguese text, but nothing here links the two classes.
 */
namespace com.telbeno.cabinet.network
{
    public class ErrorConst
    {
        public const string PIX_OPERATION_FAILED = "Pix operation failed.";

        public const string BAD_DEVICE_FORMAT = "Wrong device identification format";

        public const string CANNOT_CONNECT_TO_DB = "Cannot connect to database";

        public const string UNSPECIFIED_DB_ERROR = "Database Error";

        public const string UNKNOWN_ERROR = "Unknown Error";

        public const string LOCATION_NOT_FOUND = "Location not found";

        public const string LOCATION_INACTIVE = "Location is Inactive";

        public const string LOCATION_NOT_OPEN = "Location not open";

        public const string LOCATION_OPEN = "Location already open";

        public const string ORGANIZATION_NOT_FOUND = "Organization not found";

        public const string TOO_MANY_CONNECTIONS_PER_SECOND = "Too many connections per second";

        public const string NOT_SUPPORTED = "Not supported.";

        public const string COMM_SESSION_NOT_FOUND = "Comm session not found";

        public const string NOT_FOUND = "Not found.";

        public const string INVALID_DATA = "Invalid Data.";

        /// <summary>
        /// Unlike most entries, this value is a lowercase token with an underscore, not a sentence.
        /// </summary>
        public const string INVALID_VERSION = "version_invalid";

        public const string INVALID_AGENT_VERSION = "Invalid agent version.";

        public const string INVALID_FILE_FORMAT = "Invalid File Format.";

        public const string IN_USE = "Record in use by another active record.";

        /// <summary>
        /// %s is not a .NET composite format item, so string.Format leaves it in place. Filling it
        /// needs a text replacement.
        /// </summary>
        public const string DEVICE_BLOCKED = "This device %s was blocked for use";

        /// <summary>
        /// There is no space after "inactive.", and the value contains DEVICE_INACTIVE_CHECK word
        /// for word.
        /// </summary>
        public const string DEVICE_INACTIVE = "Device %s is inactive.Edit this device on the portal to proceed with activation.";

        /// <summary>
        /// This text has no %s marker, so a Contains test with it still matches DEVICE_INACTIVE
        /// after the marker is replaced by any device ID.
        /// </summary>
        public const string DEVICE_INACTIVE_CHECK = "Edit this device on the portal";

        public const string DEVICE_DISABLED = "Device disabled";

        public const string INVALID_LOGIN = "Invalid Login Credentials.";

        public const string INVALID_PERMISSIONS = "Invalid Permissions.";

        /// <summary>
        /// The two spaces after the first period are part of the value.
        /// </summary>
        public const string UNAUTHORIZED = "Unauthorized.  Please reconnect.";

        public const string NOT_LOGGED_IN = "User not logged in";

        public const string INCORRECT_USER_NAME_OR_PASSWORD = "Incorrect user name or password";

        public const string TOURNAMENT_INVALID_CARD_COUNT = "Invalid card count.";

        /// <summary>
        /// %d, like %s, is left alone by string.Format.
        /// </summary>
        public const string TOURNAMENT_INVALID_CARD = "Invalid card. (%d)";

        public const string TOURNAMENT_USER_ID_INVALID = "Tournament user name is invalid.";

        public const string TOURNAMENT_USER_ID_IN_USE = "Tournament user name is already in use.";

        public const string TOURNAMENT_SESSION_NOT_FOUND = "Tournament session not found.";

        public const string TOURNAMENT_NOT_FOUND = "Tournament not found.";

        public const string TOURNAMENT_NOT_ENROLLING = "Tournament not open for enrollment.";

        public const string TOURNAMENT_NOT_STARTED = "Tournament not started.";

        public const string TOURNAMENT_NOT_PLAYING = "Tournament not playing.";

        public const string TOURNAMENT_NOT_ENROLLING_OR_PLAYING =
            "Tournament not open for enrollment or currently playing.";

        public const string TOURNAMENT_COMPLETED = "Tournament completed.";

        public const string TOURNAMENT_CANCELLED = "Tournament cancelled.";

        public const string NO_TOURNAMENT_ENROLLED = "No tournament enrolled.";

        public const string NO_TOURNAMENT_ENROLLED_OR_PLAYING = "No tournament enrolled or being played.";

        public const string TOURNAMENT_FORFEITED = "Tournament forfeited.";

        public const string TOURNAMENT_DEF_NOT_FOUND = "Tournament Bingo Def Not Found.";

        public const string TOURNAMENT_ACCOUNTING_ALREADY_SENT = "Tournament accounting already sent.";

        public const string TOO_MANY_CARDS = "Cannot purchase this many cards.";

        public const string TOO_FEW_CARDS = "Cannot purchase this few cards.";

        public const string TOURNAMENT_PLAYER_EMAIL_MISSING = "Player email is missing.";

        public const string TOURNAMENT_PLAYER_PHONE_MISSING = "Player phone is missing.";

        public const string SESSION_LOCKED = "Session already locked.";

        public const string INVALID_STATUS = "Invalid status.";

        public const string FILE_SAVE_ERROR = "Could not save file.";

        public const string REPLICATION_ERROR = "Replication error.";

        /// <summary>
        /// NO_ERROR and ERROR are short lowercase status words rather than messages.
        /// </summary>
        public const string NO_ERROR = "ok";

        public const string ERROR = "error";

        public const string CAUGHT = "CaughtException";

        /// <summary>
        /// ErrorMessages has no Portuguese counterpart for these two names.
        /// </summary>
        public const string MUST_BE_SITE_SERVER_TO_PERFORM_THIS_ACTION = "Must be site server to perform this action.";
        public const string MUST_BE_GAME_TO_PERFORM_THIS_ACTION = "Must be gaming terminal to perform this action.";
        public const string ALREADY_PROCESSED = "Transaction has already been processed";
        public const string MAX_BILL_CREDIT_LIMIT = "Bill inserted takes credit meter over limit.";
        public const string COULD_NOT_GET_BARCODE = "Could not generate barcode";
        public const string AFTER_HOURS = "Outside of business hours";
        public const string GAME_WAITING = "Game Instance in waiting status for additional deal.";
        public const string GAME_NOT_OPEN = "Game Instance is not open.";
        public const string INSUFFICIENT_CREDITS = "Insufficient credits.  Please add cash.";
        public const string PRIZE_NOT_AVAILABLE = "Prize not available.";
        public const string PLAYER_SESSION_LOCKED = "Player session locked.";
        /// <summary>
        /// The two trailing spaces are part of the value.
        /// </summary>
        public const string NEW_PASSWORD_DOES_NOT_MEET_REQUIREMENTS = "New password does not meet requirements.  ";
        public const string USER_DOES_NOT_HAVE_PERMISSION_TO_ACCESS = "User does not have permission to access";
        public const string USER_NOT_FOUND = "User not found.";
        public const string USER_DOES_NOT_HAVE_PERMISSION_TO_PERFORM_THIS_ACTION = "User does not have permission to perform this action.";

        public const string VOUCHER_EXPIRED = "Voucher expired.";
        public const string VOUCHER_ALREADY_PAID = "Voucher already paid.";
        public const string VOUCHER_NOT_FOUND = "Voucher not found.";
        public const string VOUCHER_PAYMENT_IN_PROCESS_ON_ANOTHER_TERMINAL = "Voucher Payment in process on another terminal.";
        public const string VOUCHER_NOT_IN_CORRECT_STATE = "Voucher not in correct state.";

        /// <summary>
        /// Each read builds a new six-entry array, so a caller may change its copy without
        /// affecting later reads.
        /// </summary>
        public static string[] commonWarnings => new string[] {
            INVALID_PERMISSIONS,
            CANNOT_CONNECT_TO_DB,
            LOCATION_NOT_FOUND,
            UNSPECIFIED_DB_ERROR,
            DEVICE_DISABLED,
            LOCATION_NOT_OPEN
        };

        /// <summary>
        /// Its two entries are also the first two entries of voucherWarnings.
        /// </summary>
        public static string[] billWarnings => new string[] { ALREADY_PROCESSED, MAX_BILL_CREDIT_LIMIT };

        /// <summary>
        /// Seven entries. A Contains test on this array uses exact, case-sensitive string equality,
        /// so a message that differs only in case or punctuation is not found.
        /// </summary>
        public static string[] voucherWarnings => new string[]
        {
            ALREADY_PROCESSED, MAX_BILL_CREDIT_LIMIT, VOUCHER_NOT_FOUND, VOUCHER_ALREADY_PAID, VOUCHER_EXPIRED, VOUCHER_PAYMENT_IN_PROCESS_ON_ANOTHER_TERMINAL, VOUCHER_NOT_IN_CORRECT_STATE
        };
    }
}
