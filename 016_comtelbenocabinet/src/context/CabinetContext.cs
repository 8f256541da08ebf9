using System;

namespace com.telbeno.cabinet.context
{
    /// <summary>
    /// Values are implicit and positional, so adding a member anywhere but the end renumbers every
    /// member after it.
    /// </summary>
    public enum ControlContext
    {
        DEFAULT,
        ACTIVATION,
        ENROLLMENT,
        CABINET_INVALID_STATE,
        LOBBY_IDLE,
        GAME_LOADING,
        GAME_IDLE,
        GAME_INFO,
        CABINET_ENABLED,
        PLAYING,
        OPERATOR,
        OPERATOR_DIAGNNOSTICS,
        OPERATOR_TOUCH,
        DROP,
        BONUS_SELECT_PLAY_BUTTONS,
        BONUS_PLAY_BUTTON,
        TILT,
        TILT_CONFIRMATION,
        DOWNLOADING,
        JACKPOT,
        JACKPOT_LOCKED,
        CASHOUT,
        PROCESSING_CASHOUT,
        GROWING_WIN,
        GROWING_WIN_SKIP_BUTTON,
        CASHIN,
        FAST_PLAY_ENABLED,
        CASHOUT_OFFLINE,
        BONUS_FLASH_PLAY_BUTTON,
        BONUS_FLASH_SELECT_PLAY_BUTTONS,
        REQUESTED_LOBBY,
        PIX_IN,
        PIX_QRCODE,
        PIX_CONFIRM_BET
    }

    public enum ControlEventType
    {
        BUTTON_UP,
        BUTTON_DOWN,
        KEY_ON,
        KEY_OFF,
        STATE_UPDATE,
    }

    /// <summary>
    /// The amount comes back as a signed 32-bit integer, so it cannot exceed 2,147,483,647.
    /// </summary>
    public delegate Int32 MoneyDelegate();
}
