/*
 * Declares the logging contract and the category enum passed to it. Each structured call takes a
 * category from any enum plus free-form data, and the EXCEPTION variants also take the exception;
 * the lowercase calls take a message string and arguments instead. LogCategory values are numbered
 * implicitly in declaration order, except for the two aliases at its end, so inserting a member
 * shifts every later value.
 */
using System;

namespace com.telbeno.common.log
{
    public interface ILog
    {
        void initialize(Type clazzType);

        void INFO(Enum category, params object[] data);

        void WARNING(Enum category, params object[] data);

        void ERROR(Enum category, params object[] data);

        void DEBUG(Enum category, params object[] data);

        void EXCEPTION(Enum category, Exception e, params object[] data);

        void PLAYER_INFO(Enum category, params object[] data);

        void PLAYER_WARNING(Enum category, params object[] data);

        void PLAYER_ERROR(Enum category, params object[] data);

        void PLAYER_DEBUG(Enum category, params object[] data);

        void PLAYER_EXCEPTION(Enum category, Exception e, params object[] data);

        void BOTH_DEBUG(Enum category, params object[] data);

        /// <summary>
        /// The older calls: the message, then any data, logged under LogCategory.RAW.
        /// </summary>
        void debug(string log, params object[] args);

        void info(string log, params object[] args);

        void error(string log, params object[] args);
    }

    public enum LogCategory
    {
        AUDITLOG,
        BILL_ACCEPTOR,
        CALLBACKS,
        CHECKSUM,
        CLOCK,
        DROP,
        ENROLLMENT,
        EVENTS,
        GAMEPLAY,
        GAMERECALL,
        GAME_TERMINAL,
        BUNDLES,
        GAME_FSM,
        IN_GAME,
        HARDWARE,
        HARDWARE_CONTROL,
        IO_EVENT,
        JACKPOT,
        LIGHTS,
        LOCKED,
        NETWORK,
        METERS,
        NOTIFICATION,
        POLL,
        PRINTER,
        RAW,
        REGISTRY,
        SECURESTORAGE,
        SESSION,
        SIMULATOR,
        STATE_EVENT,
        STATUS,
        TICKET,
        UPLOAD,
        UTILS,
        WORKER,
        ZIP,
        TESTER,
        SYSTEM_INFO,
        UNITY,
        POS,
        BANK,
        FSM,
        GAME,
        LONG_POLL,
        NETWORKING,
        PERSISTENCE,
        UI,
        ADDRESSABLE,
        APP,
        APPLICATION,
        BUSSINESS,
        BUSINESS,
        CABINET,
        CABINET_ENABLED,
        CABINET_NETWORK,
        CABINET_POLLING,
        CABINET_STATE,
        ERROR,
        GAME_SSF,
        IO_BILL,
        LOG,
        NETWORK_PIX,
        NETWORK_SEND,
        OPERATOR_MENU,
        PERFORMANCE,
        PLAYER_ACTIVITY,
        SALOON,
        STORAGE,
        SYSTEM,

        // The names the lobby (015) uses: new ones, and older spellings of the same value
        DEFAULT,
        DISABLED_SCREEN,
        INPUT,
        LOBBY,
        NULL,
        OPERATOR,
        PERSIST,
        PIX,
        QUICKPAY,
        STATE,
        T,

        // The names the CT game (007) uses
        BASEGAME,

        // The names the XR game (001) uses
        Game = GAME,
        /// <summary>
        /// Reels is one past BASEGAME, the last implicitly numbered member, so it does not collide
        /// with any other name.
        /// </summary>
        Reels = BASEGAME + 1,
    }
}
