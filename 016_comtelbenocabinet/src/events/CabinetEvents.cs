namespace com.telbeno.cabinet.events
{
    /// <summary>
    /// Members are numbered by position from 0 (CABINET_START_HAL), so inserting or reordering one
    /// shifts every later value and changes what any stored number means.
    /// </summary>
    public enum GameEventType
    {
        //--Cabinet module
        CABINET_START_HAL,
        CABINET_START_PIX_INSTALATION_CHECK,
        CABINET_START_PIX_AUTH,
        CABINET_START_ACTIVATION,
        CABINET_ENROLLMENT_DATA,
        CABINET_ENTER_CASHOUT,
        CABINET_EXIT_CASHOUT,
        CABINET_PERFORM_CASHOUT,
        CABINET_GET_GAME_INFORMATION,
        CABINET_CONSUME_TICKET,
        CABINET_END_GAMEPLAY,
        CABINET_CHANGE_SERVER_URL,
        CABINET_CHANGED_SELECT_PROFILE,
        CABINET_GO_TO_ENROLL,
        CABINET_CAPTURE_GAME_RECALL_SCREENSHOT,
        CABINET_RECOVER_GAME,
        CABINET_AUTOPLAY_ADD_CASH,
        CABINET_WAGER_CHANGED,
        CABINET_CHANGE_GAME_INFO_DISPLAY,
        CABINET_ENABLE_BUTTON,
        CABINET_GAME_READY_TO_ENABLE,
        CABINET_JACKPOT_CONFIRMED_BY_USER,
        //--GAME Module
        GAME_START_HAL_SUCCEEDED,
        GAME_START_HAL_ERROR,
        GAME_PIX_INSTALATION_START,
        GAME_PIX_INSTALATION_RESPONSE_SUCCEDED,
        GAME_PIX_INSTALATION_RESPONSE_FAILED,
        GAME_PIX_INSTALED,
        GAME_PIX_AUTH_RESPONSE,
        GAME_PIX_IN_RESPONSE_SUCCEDED,
        GAME_PIX_IN_RESPONSE_FAILED,
        GAME_PIX_WITHDRAW_RESPONSE_SUCCEDED,
        GAME_PIX_WITHDRAW_RESPONSE_FAILED,
        GAME_PIX_OUT_RESPONSE_SUCCEDED,
        GAME_PIX_OUT_RESPONSE_FAILED,
        GAME_PIX_SHOW_QR_SCREEN,
        GAME_CHECKSUM_SUCCESS,
        GAME_CHECKSUM_FAILED,
        GAME_SHOW_CORRUPTED_MESSAGE,
        GAME_START_FATAL_ERROR,
        GAME_HARDWARE_UPDATE,
        GAME_GO_TO_ENROLLMENT,
        GAME_GO_TO_LOBBY,
        GAME_REQUEST_LOBBY,
        GAME_REQUEST_GAME,
        GAME_ENROLLMENT_ERROR,
        GAME_CABINET_ENABLED,
        GAME_CABINET_DISABLED,
        GAME_CABINET_ACTIVATED,
        /// <summary>
        /// CabinetStateEventType also has a CREDITS_UPDATED member, so where both namespaces are
        /// imported the enum name is needed to tell them apart.
        /// </summary>
        CREDITS_UPDATED,
        PIX_CREDITS_UPDATED,
        PIX_CREDITS_UPDATED_FAILED,
        GAME_CREDITS_UPDATED,
        GAME_GET_LOBBY_INFORMATION_RESPONSE,
        GAME_GET_LOBBY_INFORMATION_FAILED,
        GAME_GET_GAME_INFORMATION_RESPONSE,
        GAME_GET_GAME_INFORMATION_FAILED,
        GAME_CONSUME_TICKET_RESPONSE,
        GAME_GAMEPLAY_FORBIDDEN,
        GAME_CASHIN_SUCCESSFULLY,
        GAME_CONSUME_TICKET_FAILED,
        GAME_CONSUME_TICKET_SUCCEEDED,
        GAME_GO_TO_OPERATOR_SCREEN,
        GAME_AUTOPLAY_ADD_CASH_SUCCEEDED,
        GAME_AUTOPLAY_ADD_CASH_FAILED,
        GAME_PROCESS_CLICK,
        GAME_INVALID_STATE,
        GAME_DISABLE_INPUT,
        GAME_ENABLE_INPUT,
        GAME_LOBBY_INFO_CHANGED,
        GAME_JACKPOT_LOCK,
        GAME_JACKPOT_LOCK_WITH_DROP,
        GAME_JACKPOT_LOCK_WITH_DROP_FINISH,
        GAME_JACKPOT_LOCK_CONFIRM_AUTOMATICALLY,
        GAME_JACKPOT_FINISHED,
        GAME_TICKET_SCHEDULED_TO_PRINT,
        GAME_GAME_RECALL_SUCCESSFULLY_CAPTURED,
        GAME_TICKET_CONFIRMED_AT_SERVER,
        GAME_OFFLINE_CASHOUT_SUCCEEDED,
        GAME_CASHOUT_SUCCEEDED,
        GAME_GO_TO_DROP,
        GAME_DROP_STATUS_UPDATED,
        GAME_DROP_FINISHED,
        /// <summary>
        /// The section headings are only approximate: CABINET_ members also appear here, and
        /// unprefixed members like CREDITS_UPDATED sit under the GAME heading.
        /// </summary>
        CABINET_EXIT_OPERATOR,
        CABINET_REQUEST_EXIT_OPERATOR,
        GAME_EXIT_OPERATOR,
        GAME_CABINET_TILTS_STATUS,
        GAME_SHOW_UNPRINTED_TICKET,
        GAME_ALERT,
        GAME_SHOW_HACK,
        OPERATOR_WARNING,
        GAME_ENTER_CASHOUT,
        GAME_EXIT_CASHOUT,
        GAME_DOWNLOAD_BUNDLES_SKIPPED,
        GAME_DOWNLOAD_BUNDLES_COMPLETED,
        GAME_DOWNLOAD_BUNDLES_FAILED,
        GAME_DOWNLOAD_BUNDLES_UPDATE,
        GAME_GAME_FULLY_LOADED,
        //-GAME FSM TELEMETRY MESSAGES
        GAMEFSM_REQUEST_GAMERECALL,
        GAMEFSM_GAMEINFO_OPEN,
        GAMEFSM_GAMEINFO_CLOSE,
        GAMEFSM_PLAY_BUTTON_PRESSED,
        GAMEFSM_REVEAL_OUT_STARTED,
        GAMEFSM_REVEAL_OUT_ENDED,
        GAMEFSM_REVEAL_IN_STARTED,
        GAMEFSM_REVEAL_IN_ENDED,
        GAMEFSM_WIN_AMOUNT_DISPLAYED,
        GAMEFSM_ROLLUP_STARTED,
        GAMEFSM_ROLLUP_ENDED,
        GAMEFSM_ROLLUP_INTERRUPTED,
        GAMEFSM_WAITING_INPUT,
        GAMEFSM_INPUT_DONE,
        GAMEFSM_BONUS_STARTED,
        GAMEFSM_BONUS_ENDED,
        GAMEFSM_GROWING_WIN_STARTED,
        GAMEFSM_GROWING_WIN_ENDED,
        INGAME_END_GAMEPLAY,
        /// <summary>
        /// This sits apart from the other download-bundle events, and moving it to join them would
        /// renumber every member in between.
        /// </summary>
        GAME_DOWNLOAD_BUNDLES_STARTED,
        GAME_STARTED_PROCESSING_BILL,
        GAME_FINISHED_PROCESSING_BILL,
        GAME_EBD_IMMINENT,
        GAME_BIG_WIN,
        GAME_JACKPOT,
        GAME_NEW_DECK,
        GAME_IMAGE_OF_THE_DAY,
        GAME_QUARTER_OPENING,
        
        /// <summary>
        /// A new member added after these two leaves every existing value unchanged.
        /// </summary>
        ACTIVATED_IMAGE_OF_DAY_UPDATE,
        SERVER_RESET_BUNDLE_GRAPHICS
    }

    //--Mock events
    public enum MockEventType
    {
        /// <summary>
        /// These values overlap GameEventType numerically, since MOCK_BATTERY_CHANGED and
        /// CABINET_START_HAL are both 0, so casting between the two enums mixes events.
        /// </summary>
        MOCK_BATTERY_CHANGED
    }
}
