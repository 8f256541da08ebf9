/*
 * Builds a snapshot of the cabinet's meters. fillMeters reads door open and close counts,
 * cabinet-wide game totals and the power-on meter from an IMeterAPI. It then builds one GameMeter
 * per game id and stamps the snapshot with the current time from the HAL clock. The object starts
 * with empty door and total meter objects, so fillMeters must run before it carries data; each
 * call overwrites every field and replaces the per-game array.
 */
using com.telbeno.common.meters;
using com.telbeno.common.network;
using com.telbeno.common.utils;
using System.Collections.Generic;

namespace com.telbeno.cabinet.network
{
    public class CabinetMeterAnswer : Jsonable
    {
        public long create_timestamp;
        public long poweron;
        public string reason;

        public GameMasterMeter gamesTotal = new GameMasterMeter();
        public DoorMeter door = new DoorMeter();

        /// <summary>
        /// Fills the per-game meters in two passes over getGames(). The first pass counts ids
        /// across all game names to size the array, and the second fills it in the same enumeration
        /// order. For games {A: ["1","2"], B: ["7"]} the total is 3, and the array gets indexes 0,
        /// 1 and 2, with the game name copied into each entry.
        /// </summary>
        public void fillMeters(IMeterAPI meterAPI)
        {
            //door meters
            door.bellyDoorClosed = meterAPI.getMeterValue(SecureStorageKey.BELLY_DOOR_CLOSED);
            door.mainDoorClosed = meterAPI.getMeterValue(SecureStorageKey.MAIN_DOOR_CLOSED);
            door.logicDoorClosed = meterAPI.getMeterValue(SecureStorageKey.LOGIC_DOOR_CLOSED);
            door.CashboxDoorClosed = meterAPI.getMeterValue(SecureStorageKey.BILL_DOOR_CLOSED);
            door.bellyDoorOpen = meterAPI.getMeterValue(SecureStorageKey.BELLY_DOOR_OPENED);
            door.mainDoorOpen = meterAPI.getMeterValue(SecureStorageKey.MAIN_DOOR_OPENED);
            door.logicDoorOpen = meterAPI.getMeterValue(SecureStorageKey.LOGIC_DOOR_OPENED);
            door.CashboxDoorOpen = meterAPI.getMeterValue(SecureStorageKey.BILL_DOOR_OPENED);
            
            gamesTotal.countGamesPlayed = meterAPI.getMeterValue(SecureStorageKey.TOTAL_TIMES_PLAYED);
            gamesTotal.valueGamesPlayed = meterAPI.getMeterValue(SecureStorageKey.TOTAL_VALUE_PLAYED);
            gamesTotal.countGamesWon = meterAPI.getMeterValue(SecureStorageKey.TOTAL_TIMES_WON);
            gamesTotal.valueGamesWon = meterAPI.getMeterValue(SecureStorageKey.TOTAL_VALUE_WON);

            var games = meterAPI.getGames();
            int total = 0;
            foreach (KeyValuePair<string, List<string>> pair in games)
            {
                total += pair.Value.Count;

            }
            gamesTotal.gameMeters = new GameMeter[total];
            int index = 0;
            foreach (KeyValuePair<string, List<string>> pair in games)
            {
                var gameName = pair.Key;
                foreach (var gameId in pair.Value)
                {
                    GameMeter gameMeter = new GameMeter();

                    gameMeter.countGamesPlayed = meterAPI.getGameMeter(gameName, gameId, SecureStorageKey.GAMES_TIMES_PLAYED);
                    gameMeter.valueGamesPlayed = meterAPI.getGameMeter(gameName, gameId, SecureStorageKey.GAMES_VALUE_PLAYED);
                    gameMeter.countGamesWon = meterAPI.getGameMeter(gameName, gameId, SecureStorageKey.GAMES_TIMES_WON);
                    gameMeter.valueGamesWon = meterAPI.getGameMeter(gameName, gameId, SecureStorageKey.GAMES_VALUE_WON);
                    gameMeter.gameName = gameName;
                    gameMeter.game_id = gameId;

                    // index only advances here, so it ends equal to total as long as the games
                    // collection is unchanged between the two passes.
                    gamesTotal.gameMeters[index] = gameMeter;
                    index++;
                }
            }

            //poweron
            poweron = meterAPI.getMeterValue(SecureStorageKey.POWERON);
            // Milliseconds since the Unix epoch, taken from the clock of the static Cabinet.HAL
            // rather than from meterAPI.
            create_timestamp = new System.DateTimeOffset(Cabinet.HAL.clock.getCurrentDatetime()).ToUnixTimeMilliseconds();
        }
    }
}
