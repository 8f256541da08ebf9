/*
 * Data types for the notifications in a long-poll answer. Each Notification has an id and a
 * NotificationData payload made of text fields.
 */
using com.telbeno.common.log;
using Newtonsoft.Json;

namespace com.telbeno.common.network
{
    public class NotificationData
    {
            /// <summary>
            /// Strings naming notification kinds. Their spelling and case vary, for example
            /// "data-update" next to "DEVICE_ENABLED", so only exact text matches them.
            /// </summary>
            public const string DATA_UPDATE = "data-update";
            public const string NEW_SESSION = "new-session";
            public const string DELETE_ALL_LOGS = "delete-all-logs";
            public const string UPDATE_LOGS = "upload-log";
            public const string RESET_BUNDLE_GRAPHICS = "reset-graphic-bundles";
            public const string REACTIVATE_DEVICE = "reactivate-device";
            public const string EBD_IMMINENT = "EBD-imminent";
            public const string EBD_NOW = "EBD-now";
            public const string BIG_WIN = "bigwin";
            public const string JACKPOT = "jackpot";
            public const string NEW_DECK = "new-deck";
            public const string IMAGE_OF_THE_DAY = "image-of-the-day";
            public const string SCREEN_SNAPSHOT = "screen-snapshot";
            public const string GAME_RECALL = "game-recall";
            public const string METER_SNAPSHOT = "meter-snapshot";
            public const string KILL_CONNECTION = "kill-connection";
            public const string DEVICE_ENABLED = "DEVICE_ENABLED";
            public const string SESSION_ENDED = "SESSION_ENDED";
            public const string LOCATION_CHANGE = "LOCATION_CHANGE";
            public const string CONFIG_CHANGE = "CONFIG_CHANGE";


        public string notification;
        public string timestamp;
        public string expire_at;
        public string type;
        public long deviceId;
        public string title;
        /// <summary>
        /// Read through NotificationDataBodyConverter, so a body sent as a number, boolean, object
        /// or array still arrives here as text.
        /// </summary>
        [JsonConverter(typeof(NotificationDataBodyConverter))]
        public string body;
    }

    public class Notification
    {
        /// <summary>
        /// NetworkLongPoll collects this id and sends it back in the next poll request's delete
        /// list.
        /// </summary>
        public long id;
        public NotificationData data;
    }
}
