/*
 * Gives numeric codes for why the cabinet is disabled and names the phases of a drop. Several
 * disable names are aliases that share one number with another name.
 */
namespace com.telbeno.cabinet
{
    public enum CabinetDisableReasonType
    {
        TERMINAL_DISABLED        = 0x00000000,
        AUTHORIZATION_ERROR      = 0x00000001,
        GENERIC_HTTP_ERROR       = 0x00000002,
        OFFLINE_ERROR            = 0x00000003,
        TICKETPRINTER_ERROR      = 0x00000004,
        TILT_ERROR               = 0x00000005,
        BILLACCEPTOR_ERROR       = 0x00000006,
        LOCATION_NOT_OPEN_ERROR  = 0x00000007,
        QUARTER_NOT_OPEN_ERROR   = 0x00000008,
        DEVICE_NOT_ENROLLED      = 0x00000009,
        GENERIC_SERVER_ERROR     = 0x0000000A,
        INVALID_DATA             = 0x0000000B,
        INVALID_VERSION          = 0x0000000C,
        DEVICE_INACTIVE          = 0x0000000D,
        
        /// <summary>
        /// The PIX codes use their own range starting at 0x01000000, so they cannot collide with
        /// the general codes, which count up from zero.
        /// </summary>
        PIX_CONNECTION_ERROR     = 0x01000000,
        PIX_SYNC_ERROR           = 0x01000001,

        /// <summary>
        /// NONE lies above every general code and below the PIX range.
        /// </summary>
        NONE                     = 0x00ffffff,

        // The names the lobby (015) uses: new ones, and older spellings of the same value
        NOT_CONFIGURED = 0xe,
        /// <summary>
        /// Together with NOT_CONFIGURED, these continue counting after DEVICE_INACTIVE (0x0D), so
        /// each one gets a new value.
        /// </summary>
        PDM_WEBGAME_DISABLED = 0xf,
        SERVER_INACTIVE = 0x10,
        SLAVE_MODE = 0x11,
        TILT_CONFIRM = 0x12,
        /// <summary>
        /// These aliases reuse existing values, so Enum.ToString on such a value may return either
        /// name; compare by value, not by name.
        /// </summary>
        SERVER_UNREACHABLE = OFFLINE_ERROR,
        OUT_OF_GEO_ZONE = LOCATION_NOT_OPEN_ERROR,
        TRIMESTER_CLOSED = QUARTER_NOT_OPEN_ERROR,
        SERVER_COMMUNICATION_FAILURE = GENERIC_HTTP_ERROR,
        PIX_NOT_SYNC = PIX_SYNC_ERROR,
    }

    /// <summary>
    /// Values count up from 0 in the listed order, with NONE as the default.
    /// </summary>
    public enum DropPhase
    {
        NONE,
        DROP_MODE_CHECK,
        SESSION_CASHOUT,
        WAIT_STACKER_OPEN,
        PRINT_RECEIPT,
        WAIT_DROP_END
    }
}
