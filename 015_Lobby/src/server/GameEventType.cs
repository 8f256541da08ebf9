namespace server.events
{
    /// <summary>
    /// The server-side names of cabinet game events, as the older game states spell them.
    /// </summary>
    public static class GameEventType
    {
        public const com.telbeno.cabinet.events.GameEventType INSTALLTICKET_REQUEST_SUCCESS = com.telbeno.cabinet.events.GameEventType.GAME_CABINET_ENABLED;
        public const com.telbeno.cabinet.events.GameEventType INSTALLTICKET_RESPONSE_BONUS_SUCCESS = com.telbeno.cabinet.events.GameEventType.GAME_CABINET_ACTIVATED;
        public const com.telbeno.cabinet.events.GameEventType CASHOUTTICKET_REQUEST_SUCCESS = com.telbeno.cabinet.events.GameEventType.GAME_CASHOUT_SUCCEEDED;
    }
}
