/*
 * Holds the string keys for manufacturer configuration and the enums for generic notifications,
 * remote terminal commands and terminal-disabled codes.
 */
namespace com.telbeno.cabinet.network
{
    /// <summary>
    /// These are const strings, so the compiler copies their values into every place that uses
    /// them.
    /// </summary>
    public static class ManufacturerConfigProperties
    {
        public const string JURISDICTION = "JURISDICTION";
        public const string IMAGE_OF_DAY_ENABLED = "ENABLE_IMAGE_OF_THE_DAY";
        public const string IMAGE_OF_DAY_FILE = "IMAGE_OF_THE_DAY_FILE";
    }

    public enum GenericNotificationType
    {
        START_DROP,
        COMPLETE_DROP,
        FORCE_LOGOUT,
        SITE_OPEN,
        SITE_CLOSED,
        PLAYER_SESSION_CHANGE,
        GET_LOBBY_INFO,
        QUARTER_OPENING
    }

    /// <summary>
    /// Values are implicit from START (0) to DELETE_ALL_LOGS (14), so reordering the members
    /// changes every value that follows.
    /// </summary>
    public enum TerminalCommand
    {
        START,
        STOP,
        RESTART,
        REPRINT_LAST_TICKET,
        RESET_PRINTER,
        RESET_BILLACCEPTOR,
        REBOOT_OS,
        UPLOAD_DEBUG_LOGS,
        TAKE_METER_SNAPSHOT,
        KILL_CONNECTION,
        GAME_PLAY_RESULTS,
        SCREEN_SNAPSHOT,
        RESET_BUNDLE_GRAPHICS,
        REACTIVATE_DEVICE,
        DELETE_ALL_LOGS
    }

    public enum TerminalDisabledCode
    {
        MANUAL,
        DROP,
        SYSTEM,
    }
}
