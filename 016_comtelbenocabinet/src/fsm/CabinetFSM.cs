/*
 * Adapts the generic FSM to the cabinet by fixing its state type to CabinetState and its event
 * type to CabinetStateEvent. Callers raise an event by its type, payload and id, and it goes
 * through the inherited DispatchInAllStates. The enums that follow name the cabinet states, the
 * events, and the game states. Many later members are aliases that reuse an earlier value instead
 * of taking a new one.
 */
using System;
using com.telbeno.common.fsm;

namespace com.telbeno.cabinet.fsm
{
    /// <summary>
    /// The cabinet's state machine: the state behaviours registered for the current state get the
    /// events dispatched to it.
    /// </summary>
    public class CabinetFSM : FSM<CabinetState, CabinetStateEvent>
    {
        /// <summary>
        /// Wraps the type, payload and id in a single CabinetStateEvent and passes it on. The data
        /// is passed as object with no null check, so each receiver must cast it to whatever that
        /// event type carries.
        /// </summary>
        public void DispatchEventInStates(CabinetStateEventType eventType, object data, Guid id)
        {
            DispatchInAllStates(new CabinetStateEvent(eventType, data, id));
        }
    }

    /// <summary>
    /// Implicit values start at 0, so NONE is the default and CASHOUT is 5.
    /// </summary>
    public enum CabinetState
    {
        NONE,
        DIAGNOSTIC,
        STARTUP,
        ACTIVATION,
        CABINET_ENABLED,
        CASHOUT,
        CASHOUT_OFFLINE,
        CABINET_DISABLED,
        PREPARE_TO_ENABLE,
        ENROLLMENT,
        DROP,
        OPERATOR,
        PENDING_TICKET_CONFIRMATION,
        CABINET_INVALID_STATE,
        JACKPOT_LOCKED,
        PIX_OPERATION,

        // The names the lobby (015) uses: new ones, and older spellings of the same value
        Discovering = CABINET_ENABLED,
        /// <summary>
        /// Each alias equals an existing state. For example, PIXOUTRECEIVE and TOCASH_STANDBY are
        /// both CASHOUT (5), so a switch cannot list them as separate case labels.
        /// </summary>
        PIXOUTRECEIVE = CASHOUT,
        PIX_OUT_STARTED = PIX_OPERATION,
        PixQRCode = PIX_OPERATION,
        TOCASH_STANDBY = CASHOUT,
        OUTSERIAL = PENDING_TICKET_CONFIRMATION,
        RECEIVING_CREDIT = PIX_OPERATION,
        SINGLETIP_STANDBY = CABINET_DISABLED,
    }

    /// <summary>
    /// Values are implicit from 0 in the listed order, so inserting a member in the middle shifts
    /// every later value; this matters if values are stored or sent as integers.
    /// </summary>
    public enum CabinetStateEventType
    {
        //--Controller initialized
        INITIALIZED,
        //--Credits
        CREDITS_UPDATED,

        /// <summary>
        /// Most request results come in SUCCEEDED/FAILED pairs, so a handler usually matches both
        /// members of a pair.
        /// </summary>
        UNENROLL_SUCCEEDED,
        UNENROLL_FAILED,
        ENROLL_SUCCEEDED,
        ENROLL_FAILED,
        ACTIVATE_SUCCEEDED,
        ACTIVATE_FAILED,
        ROTATE_KEY_SUCCEEDED,
        ROTATE_KEY_FAILED,
        //--Keepalive workflows
        KEEPALIVE_SUCCEEDED,
        KEEPALIVE_FAILED,

        //--Log workflow
        SEND_LOGS_SUCCEEDED,
        SEND_LOGS_FAILED,

        SEND_METERS_SUCCEEDED,
        SEND_METERS_FAILED,

        SITE_CONFIG_UPDATE_SUCCEEDED,
        SITE_CONFIG_UPDATE_FAILED,

        //--Bill acceptor / cash in
        BILL_INSERTED_CONFIRMATION_SUCCEEDED,
        BILL_INSERTED_CONFIRMATION_FAILED,
  
        BILL_STACKED_CONFIRMATION_SUCCEDEED,
        BILL_STACKED_CONFIRMATION_FAILED,
        //--Print / cash out
        VOUCHER_INSERTED_CONFIRMATION_SUCCEEDED,
        VOUCHER_INSERTED_CONFIRMATION_FAILED,

        VOUCHER_STACKED_CONFIRMATION_SUCCEDEED,
        VOUCHER_STACKED_CONFIRMATION_FAILED,

        GET_NEXT_VOUCHER_SUCEEDED,
        GET_NEXT_VOUCHER_FAILED,

        SEND_PRINT_TICKET_CONFIRMATION_SUCCEEDED,
        SEND_PRINT_TICKET_CONFIRMATION_FAILED,

        GET_CURRENT_SESSION_SUCEEDED,
        GET_CURRENT_SESSION_FAILED,
        GET_TERM_DISABLE_SUCCEEDED,
        GET_TERM_DISABLE_FAILED,
        GET_LOBBY_INFORMATION_SUCEEDED,
        GET_LOBBY_INFORMATION_FAILED,
        GET_GAME_INFORMATION_SUCEEDED,
        GET_GAME_INFORMATION_FAILED,
        CONSUME_TICKET_SUCEEDED,
        CONSUME_TICKET_FAILED,

        GET_SITE_STATUS_SUCCEEDED,
        GET_SITE_STATUS_FAILED,

        GET_DEVICE_STATUS_SUCCEEDED,
        GET_DEVICE_STATUS_FAILED,

        AUTOPLAY_ADD_CASH_SUCCEEDED,
        AUTOPLAY_ADD_CASH_FAILED,
        AUTOPLAY_ADD_CASH_STACKED_SUCCEEDED,
        AUTOPLAY_ADD_CASH_STACKED_FAILED,
        /// <summary>
        /// From here to REQUEST_SOFTWARE_COMMAND_NOTIFICATION, each event stands alone and has no
        /// success or failure partner.
        /// </summary>
        NETWORK_HTTP_ERROR,
        NETWORK_FAILED,
        INTERNET_CONNECTIVITY_CHANGED,
        POLL_NETWORK_FAILED,
        TERMINAL_DISABLE_NOTIFICATION,
        GENERIC_NOTIFICATION,
        REQUEST_SOFTWARE_COMMAND_NOTIFICATION,

        /// <summary>
        /// These pairs report the outcome of each PIX response the game sends.
        /// </summary>
        SEND_GAME_PIX_INSTALATION_RESPONSE_SUCCEDED,
        SEND_GAME_PIX_INSTALATION_RESPONSE_FAILED,
        SEND_GAME_PIX_AUTH_RESPONSE_SUCCEDED,
        SEND_GAME_PIX_AUTH_RESPONSE_FAILED,
        SEND_GAME_PIX_KEEP_ALIVE_RESPONSE_SUCCEDED,
        SEND_GAME_PIX_KEEP_ALIVE_RESPONSE_FAILED,
        SEND_GAME_PIX_GET_BALANCE_RESPONSE_SUCCEDED,
        SEND_GAME_PIX_GET_BALANCE_RESPONSE_FAILED,
        SEND_GAME_PIX_IN_RESPONSE_SUCCEDED,
        SEND_GAME_PIX_IN_RESPONSE_FAILED,
        SEND_GAME_PIX_OUT_RESPONSE_SUCCEDED,
        SEND_GAME_PIX_OUT_RESPONSE_FAILED,

        PIX_SYNC_RESPONSE_SUCCEDED,
        PIX_SYNC_RESPONSE_FAILED,

        GET_PIX_AUTHENTICATION_SUCEEDED,
        GET_PIX_AUTHENTICATION_FAILED,

        GET_PIX_GETBALANCE_SUCEEDED,
        GET_PIX_GETBALANCE_FAILED
    }

    /// <summary>
    /// Values count from 0 up to BONUS_PLAYING (12), and LOGOUT takes the next value, 13.
    /// </summary>
    public enum GameState
    {
        INIT,
        ENROLLMENT,
        LOBBY,
        IN_GAME_ENABLED,
        CASHOUT,
        DISABLED,
        DROP,
        OPERATOR,
        INVALID_STATE,
        PREPARE_BUNDLES,
        BASE_GAME_IDLE,
        BASE_GAME_PLAYING,
        BONUS_PLAYING,

        // The names the lobby (015) uses: new ones, and older spellings of the same value
        LOGOUT,
        /// <summary>
        /// Five aliases here all equal LOBBY (2), so they cannot be told apart at runtime.
        /// </summary>
        GAME_LOBBY = LOBBY,
        IDLE = LOBBY,
        FAKE_SERVER_CONNECTED = LOBBY,
        MENU = LOBBY,
        DEMO = LOBBY,
        GAME_STARTUP = INIT,
        GAME_PREPARE_BUNDLES = PREPARE_BUNDLES,
        GAME_ENROLLMENT = ENROLLMENT,
        GAME_INVALID = INVALID_STATE,
        /// <summary>
        /// All three of these aliases equal OPERATOR (7).
        /// </summary>
        GAME_BACKOFFICE = OPERATOR,
        OPERATOR_DRAWER = OPERATOR,
        SYSTEM_VERIFICATION = OPERATOR,
    }
}
