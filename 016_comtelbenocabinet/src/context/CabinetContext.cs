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
        PIX_CONFIRM_BET,

        // The names the lobby (015) uses: new ones, and older spellings of the same value
        BONUS_SPECIAL,
        CASHLESS_MODE,
        CUSTOM_GAME_MENU,
        DEMO,
        DISABLED,
        GAME,
        GAME_OVER,
        GAME_SPECIAL,
        PIXOUT,
        PIX_ERROR,
        PIX_IDLE_PIX_IN,
        PIX_OUT,
        PIX_SCAN_QR_CODE,
        PRINTER,
        PRINTER_FAILED,
        RESPIN,
        START_BET,
        VIRTUAL_COIN,
        VIRTUAL_NOTE,
        WARNING,
        CTX_GAME_IDLE = GAME_IDLE,
        CTX_GAME_PLAYING = PLAYING,
        CTX_TERMINAL = GAME_INFO,
        DISABLED_CASHOUT = TILT_CONFIRMATION,
        DISABLED_SCREEN = TILT,
        GAME_OPERATOR_MENU = OPERATOR,
        GAME_PLAYING = PLAYING,
        LOADING = GAME_LOADING,
        LOBBY = LOBBY_IDLE,
        Lobby = LOBBY_IDLE,
        PIX_QR_CODE_IN_AND_OUT = PIX_QRCODE,
        POPUP_CONFIRM_BET = PIX_CONFIRM_BET,
        SPIN = PLAYING,

        // The names the CT game (007) uses
        Game = GAME_IDLE,
        Autoplay = WARNING + 1,
        SKIP_BONUS,
        TAP_TO_CONTINUE,

        // The names the ZR game (002) uses
        PLAY = GAME_IDLE,
        SETUP = TAP_TO_CONTINUE + 1,
        BUTTON,
        BONUS_MINOR,
        BONUS_MAJOR = BONUS_MINOR,
        Bonus,
        MANUAL_BONUS,

        // The names the XR game (001) uses
        game = GAME_IDLE,
        select = MANUAL_BONUS + 1,
        BonusGame,
        BonusGame_Introduction,
        HNR,
        XR_INS_CASH,
        JPRECLASS1_HUMAN,
    }

    public enum ControlEventType
    {
        BUTTON_UP,
        BUTTON_DOWN,
        KEY_ON,
        KEY_OFF,
        STATE_UPDATE,

        // The names the lobby (015) uses: new ones, and older spellings of the same value
        BUTTON = BUTTON_UP,
        BUTTON_PRESSED = BUTTON_DOWN,
        MENU = BUTTON_DOWN,
        KEY_DOWN = BUTTON_DOWN,
        KEY_UP = BUTTON_UP,
        OPERATOR = KEY_ON,
        DATA_CHANGED = STATE_UPDATE,
        CABINET_IMG = STATE_UPDATE,

        // The names the CT game (007) uses
        StateChanged = STATE_UPDATE,
        ButtonDown = BUTTON_DOWN,
        ButtonHeld = STATE_UPDATE + 1,

        // The names the ZR game (002) uses
        CASH_PRIMARY_BUTTON = BUTTON_DOWN,
        LONG_PRESS_EVENT = ButtonHeld + 1,

        // The names the XR game (001) uses
        STATE_CHANGED = STATE_UPDATE,
        BUTTON_CLICK = BUTTON_DOWN,
        BUTTON_RELEASE = BUTTON_UP,
        Button = BUTTON,
        HUMAN_LIFE_BUTTON_CLICK = LONG_PRESS_EVENT + 1,
    }

    /// <summary>
    /// The amount comes back as a signed 32-bit integer, so it cannot exceed 2,147,483,647.
    /// </summary>
    public delegate Int32 MoneyDelegate();
}
