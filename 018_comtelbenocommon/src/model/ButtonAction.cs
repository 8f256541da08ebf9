namespace com.telbeno.common.model
{
    public enum ButtonAction
    {
        /// <summary>
        /// NONE is value 0 and so the default ButtonAction.
        /// </summary>
        NONE,
        CASHOUT,
        OPTION,
        SELECT,

        // The names the lobby (015) uses: new ones, and older spellings of the same value
        BET_DEPOSIT,
        BET_REMOVE,
        OPERATOR_MENU,
        LEFT = OPTION,
        DOWN = OPTION,
        RIGHT = SELECT,
        BET = SELECT,
        BUY = CASHOUT,
        UP = CASHOUT,

        // The names the CT game (007) uses
        CashOut = CASHOUT,
        Operator = OPERATOR_MENU,
        Play = SELECT,
        Spin = SELECT,
        PRESS = OPERATOR_MENU + 1,
        RELEASE,

        // The names the ZR game (002) uses
        CASH_OUT_SINGLE_PRESS = CASHOUT,
        CASH_OUT_LONG_PRESS = RELEASE + 2,
        CASH_INSERT_BETWEEN_GAMES,
        CASH_INSERT_START_GAME = SELECT,

        // The names the XR game (001) uses
        TAKE_PRIZE = CASHOUT,
        PLAY = SELECT,
        AUTOPLAY = CASH_INSERT_BETWEEN_GAMES + 2,
        TOUCH,
        CLICK,
        LEFT_CLICK,
        START,
    }
}
