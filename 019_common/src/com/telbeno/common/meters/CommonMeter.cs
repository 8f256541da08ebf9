/*
 * Keeps machine meters as long values in an IStorage. Machine-wide meters live under the "COMMON"
 * path and per-game meters under "GAME/<game>/<gameId>". Every write to a game meter also records
 * its game and id pair in an in-memory map, which hasGameMeter answers from. dropRequested closes
 * a drop period. It saves the current drop totals, zeroes the drop and since-drop meters,
 * including those of every stored game, and adds the saved totals to the lifetime totals.
 */
using com.telbeno.common.storage;
using System.Collections.Generic;

namespace com.telbeno.common.meters
{
    public class CommonMeter : IMeterAPI
    {

        /// <summary>
        /// This is an in-memory record of the game and id pairs written through this instance. It
        /// is loaded from storage only by populateGamesInfo, so it starts empty on every run.
        /// </summary>
        private Dictionary<string, List<string>> currentGames = new Dictionary<string, List<string>>();


        private IStorage storage;

        public const string COMMON_METERS = "COMMON";
        public const string GAMES_METERS = "GAME";

        /// <summary>
        /// Must come before any storage-backed call; those dereference this field and throw
        /// NullReferenceException while it is null.
        /// </summary>
        public void initialize(IStorage storage)
        {
            this.storage = storage;
        }

        public void setMeterValue(SecureStorageKey meter, long value)
        {
            storage.set(COMMON_METERS, meter, value);
        }

        public long getMeterValue(SecureStorageKey meter)
        {
            return storage.get<long>(COMMON_METERS, meter);
        }

        public void incrementMeterValue(SecureStorageKey meter, long value)
        {
            storage.increment(COMMON_METERS, meter, value);
        }

        public long getGameMeter(string game, string gameId, SecureStorageKey meter)
        {
            // Game "slots" with id "7" reads from the path "GAME/slots/7"; the '/' separators are
            // char literals appended to strings.
            return storage.get<long>(GAMES_METERS + '/' + game + '/' + gameId, meter);
        }

        public bool hasGameMeter(string game, string gameId)
        {
            // Answers from the cache alone. A pair already in storage reads false until
            // populateGamesInfo runs or this instance writes a meter for it.
            return currentGames.ContainsKey(game) && currentGames[game].Contains(gameId);
        }

        public void setGameMeter(string game, string gameId, SecureStorageKey meter, long value)
        {
            // Storage is written first, so the pair enters the cache only if that write returns
            // without throwing.
            storage.set(GAMES_METERS + '/' + game + '/' + gameId, meter, value);
            addGameToCacheIfdoesNotExist(game, gameId);
        }

        public void increaseGameMeter(string game, string gameId, SecureStorageKey meter, long value)
        {
            storage.increment(GAMES_METERS + '/' + game + '/' + gameId, meter, value);
            addGameToCacheIfdoesNotExist(game, gameId);
        }

        public void populateGamesInfo()
        {
            // Replaces the whole cache with the pairs getGames finds in storage.
            currentGames = getGames();
        }

        private void addGameToCacheIfdoesNotExist(string game, string gameId)
        {
            // The check keeps each id at most once per game, since both game-meter writers call
            // this on every write.
            if (!hasGameMeter(game, gameId))
            {
                if (currentGames.ContainsKey(game))
                {
                    currentGames[game].Add(gameId);
                }
                else
                {
                    currentGames[game] = new List<string>() { gameId };
                }
            }
        }


        public void dropRequested()
        {
            //Buffer for accumulator
            long totalDropCount = getMeterValue(SecureStorageKey.BV_DROP_COUNT_TOTAL);
            long totalDropValue = getMeterValue(SecureStorageKey.BV_DROP_VALUE_TOTAL);

            // Both totals must be read before this call, because it zeroes them. Example: with 12
            // bills worth 3400 in the drop, BV_TOTAL_COUNT_DROPS rises by 1,
            // BV_TOTAL_COUNT_BILLS_DROPPED_TOTAL by 12 and BV_TOTAL_VALUE_DROP_TOTAL by 3400.
            resetDropMeters();

            incrementMeterValue(SecureStorageKey.BV_TOTAL_COUNT_DROPS, 1);
            incrementMeterValue(SecureStorageKey.BV_TOTAL_COUNT_BILLS_DROPPED_TOTAL, totalDropCount);
            incrementMeterValue(SecureStorageKey.BV_TOTAL_VALUE_DROP_TOTAL, totalDropValue);
        }


        /// <summary>
        /// The validator and printer drop totals are copied into the PREVIOUS_ keys before any
        /// zeroing, so the last drop's figures stay readable afterwards; moving the copies below
        /// the resets would store zeros.
        /// </summary>
        private void resetDropMeters()
        {
            //validator
            setMeterValue(SecureStorageKey.PREVIOUS_DROP_BV_DROP_COUNT_TOTAL, getMeterValue(SecureStorageKey.BV_DROP_COUNT_TOTAL));
            setMeterValue(SecureStorageKey.PREVIOUS_DROP_BV_DROP_VALUE_TOTAL, getMeterValue(SecureStorageKey.BV_DROP_VALUE_TOTAL));
            //printer
            setMeterValue(SecureStorageKey.PREVIOUS_PRINTER_DROP_COUNT, getMeterValue(SecureStorageKey.PRINTER_DROP_COUNT));
            setMeterValue(SecureStorageKey.PREVIOUS_PRINTER_DROP_VALUE, getMeterValue(SecureStorageKey.PRINTER_DROP_VALUE));

            //validator
            setMeterValue(SecureStorageKey.BV_DROP_COUNT_100, 0);
            setMeterValue(SecureStorageKey.BV_DROP_COUNT_200, 0);
            setMeterValue(SecureStorageKey.BV_DROP_COUNT_500, 0);
            setMeterValue(SecureStorageKey.BV_DROP_COUNT_1000, 0);
            setMeterValue(SecureStorageKey.BV_DROP_COUNT_2000, 0);
            setMeterValue(SecureStorageKey.BV_DROP_COUNT_5000, 0);
            setMeterValue(SecureStorageKey.BV_DROP_COUNT_10000, 0);
            setMeterValue(SecureStorageKey.BV_DROP_COUNT_TOTAL, 0);
            setMeterValue(SecureStorageKey.BV_DROP_COUNT_DROP_TOTAL, 0);
            setMeterValue(SecureStorageKey.BV_DROP_COUNT_DROPS, 0);

            setMeterValue(SecureStorageKey.BV_DROP_VALUE_100, 0);
            setMeterValue(SecureStorageKey.BV_DROP_VALUE_200, 0);
            setMeterValue(SecureStorageKey.BV_DROP_VALUE_500, 0);
            setMeterValue(SecureStorageKey.BV_DROP_VALUE_1000, 0);
            setMeterValue(SecureStorageKey.BV_DROP_VALUE_2000, 0);
            setMeterValue(SecureStorageKey.BV_DROP_VALUE_5000, 0);
            setMeterValue(SecureStorageKey.BV_DROP_VALUE_10000, 0);
            setMeterValue(SecureStorageKey.BV_DROP_VALUE_TOTAL, 0);
            setMeterValue(SecureStorageKey.BV_DROP_VALUE_DROP_TOTAL, 0);

            setMeterValue(SecureStorageKey.BV_DROP_COUNT_VOUCHER_IN, 0);
            setMeterValue(SecureStorageKey.BV_DROP_VALUE_VOUCHER_IN, 0);

            setMeterValue(SecureStorageKey.BV_DROP_JAMS, 0);
            setMeterValue(SecureStorageKey.BV_DROP_ERRORS, 0);
            setMeterValue(SecureStorageKey.BV_DROP_REJECTIONS, 0);

            //printer
            setMeterValue(SecureStorageKey.PRINTER_DROP_COUNT, 0);
            setMeterValue(SecureStorageKey.PRINTER_DROP_ERRORS, 0);
            setMeterValue(SecureStorageKey.PRINTER_DROP_VALUE, 0);

            //games
            setMeterValue(SecureStorageKey.GAME_MASTER_COUNT_PLAYED_SINCE_DROP, 0);
            setMeterValue(SecureStorageKey.GAME_MASTER_VALUE_PLAYED_SINCE_DROP, 0);
            setMeterValue(SecureStorageKey.GAME_MASTER_COUNT_WON_SINCE_DROP, 0);
            setMeterValue(SecureStorageKey.GAME_MASTER_VALUE_WON_SINCE_DROP, 0);

            //eft
            setMeterValue(SecureStorageKey.EFT_DROP_COUNT_TOTAL_IN, 0);
            setMeterValue(SecureStorageKey.EFT_DROP_VALUE_TOTAL_IN, 0);
            setMeterValue(SecureStorageKey.EFT_DROP_COUNT_TOTAL_OUT, 0);
            setMeterValue(SecureStorageKey.EFT_DROP_VALUE_TOTAL_OUT, 0);

            //games
            foreach (string game in storage.list(GAMES_METERS))
            {
                // Walks every game and id found in storage, not only the cached ones. Each
                // setGameMeter call also adds the pair to the cache.
                foreach (string gameId in storage.list(GAMES_METERS + '/' + game)) {
                    setGameMeter(game, gameId, SecureStorageKey.GAME_METER_COUNT_PLAYED_SINCE_DROP, 0);
                    setGameMeter(game, gameId, SecureStorageKey.GAME_METER_VALUE_PLAYED_SINCE_DROP, 0);
                    setGameMeter(game, gameId, SecureStorageKey.GAME_METER_COUNT_WON_SINCE_DROP, 0);
                    setGameMeter(game, gameId, SecureStorageKey.GAME_METER_VALUE_WON_SINCE_DROP, 0);
                }
            }
        }

        public Dictionary<string, List<string>> getGames()
        {
            Dictionary<string, List<string>> games = new Dictionary<string, List<string>>();
            foreach (string game in storage.list(GAMES_METERS))
            {
                foreach (string gameId in storage.list(GAMES_METERS + '/' + game))
                {
                    // A game gets an entry only when it has at least one id, so a game listed with
                    // no ids is left out of the result.
                    if (!games.ContainsKey(game))
                    {
                        games[game] = new List<string>();
                    }
                    games[game].Add(gameId);
                }
            }
            return games;
        }

        /// <summary>
        /// clear and dispose have no effect in this class.
        /// </summary>
        public void clear()
        {
            //NOOP
        }

        public void dispose()
        {
            //NOOP
        }
    }
}
