/*
 * Keeps machine-wide meters and per-game meters in an IStorage. Common meters live under the
 * "COMMON" path keyed by SecureStorageKey, and game meters live under "GAME/<game>/<gameId>".
 * currentGames caches which game and gameId pairs exist: populateGamesInfo rebuilds it from
 * storage listings, and setGameMeter and increaseGameMeter add pairs as they write. dropRequested
 * moves the current drop totals into lifetime totals and zeroes every drop-period meter.
 * initialize must run first, because every meter access goes through storage.
 */
using System;
using System.Collections.Generic;
using com.telbeno.common.storage;

namespace com.telbeno.common.meters
{
    public class CommonMeter: IMeterAPI
    {
        private IStorage storage;
        /// <summary>
        /// Maps a game name to its gameIds. getGames hands out this same dictionary, so a caller's
        /// changes alter the cache.
        /// </summary>
        private Dictionary<string, List<string>> currentGames = new Dictionary<string, List<string>>();
        
        public const string COMMON_METERS = "COMMON";
        public const string GAMES_METERS = "GAME";
        #region COMMON METERS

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

        #endregion
        
        #region GAMES METERS

        /// <summary>
        /// A game whose listing has no ids gets no key, so it is not reported by getGames or
        /// hasGameMeter.
        /// </summary>
        public void populateGamesInfo()
        {
            currentGames.Clear();
            foreach (var game in storage.list(GAMES_METERS))
            {
                var gamesIds = storage.list($"{GAMES_METERS}/{game}");
                foreach (var gameId in gamesIds)
                {
                    if(!currentGames.ContainsKey(game)) currentGames[game] = new List<string>();
                    currentGames[game].Add(gameId);
                }
            }
        }

        /// <summary>
        /// Reads storage directly, so it works for pairs missing from the cache.
        /// </summary>
        public long getGameMeter(string game, string gameId, SecureStorageKey meter)
        {
            return storage.get<long>($"{GAMES_METERS}/{game}/{gameId}", meter);
        }

        /// <summary>
        /// Checks only the cache, so it is false for stored pairs until populateGamesInfo runs or a
        /// meter for that pair is written.
        /// </summary>
        public bool hasGameMeter(string game, string gameId)
        {
            return currentGames.ContainsKey(game) && currentGames[game].Contains(gameId);
        }

        public void setGameMeter(string game, string gameId, SecureStorageKey meter, long value)
        {
            storage.set($"{GAMES_METERS}/{game}/{gameId}", meter, value);
            addGameToCacheIfdoesNotExist(game, gameId);
        }

        public void increaseGameMeter(string game, string gameId, SecureStorageKey meter, long value)
        {
            storage.increment($"{GAMES_METERS}/{game}/{gameId}", meter, value);
            addGameToCacheIfdoesNotExist(game, gameId);
        }

        /// <summary>
        /// The hasGameMeter check keeps a gameId from appearing twice in its game's list.
        /// </summary>
        private void addGameToCacheIfdoesNotExist(string game, string gameId)
        {
            if (!hasGameMeter(game, gameId))
            {
                if (!currentGames.ContainsKey(game)) currentGames[game] = new List<string>();
                currentGames[game].Add(gameId);
            }
        }

        #endregion

        #region DROP LOGIC

        /// <summary>
        /// The totals must be read before resetDropMeters, which zeroes them. Example:
        /// DROP_COUNT_TOTAL 12 and DROP_VALUE_TOTAL 3400 add 1 to TOTAL_COUNT_DROPS, 12 to
        /// BILLS_DROPPED_TOTAL and 3400 to VALUE_DROP_TOTAL, and both drop totals become 0. If a
        /// storage call throws partway, meters already zeroed stay zeroed and the later increments
        /// do not happen.
        /// </summary>
        public void dropRequested()
        {
            long countBillsCollected = getMeterValue(SecureStorageKey.BV_DROP_COUNT_TOTAL);
            long valueBillsCollected = getMeterValue(SecureStorageKey.BV_DROP_VALUE_TOTAL);
            resetDropMeters();
            incrementMeterValue(SecureStorageKey.BV_TOTAL_COUNT_DROPS, 1);
            incrementMeterValue(SecureStorageKey.BV_TOTAL_COUNT_BILLS_DROPPED_TOTAL, countBillsCollected);
            incrementMeterValue(SecureStorageKey.BV_TOTAL_VALUE_DROP_TOTAL, valueBillsCollected);
        }

        private void resetDropMeters()
        {
            //BILL ACCEPTOR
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
            setMeterValue(SecureStorageKey.BV_DROP_JAMS, 0);
            setMeterValue(SecureStorageKey.BV_DROP_ERRORS, 0);
            //PRINTER
            setMeterValue(SecureStorageKey.PRINTER_DROP_COUNT, 0);
            setMeterValue(SecureStorageKey.PRINTER_DROP_ERRORS, 0);
            setMeterValue(SecureStorageKey.PRINTER_DROP_VALUE, 0);
            //GAME_MASTER
            setMeterValue(SecureStorageKey.GAME_MASTER_COUNT_PLAYED_SINCE_DROP, 0);
            setMeterValue(SecureStorageKey.GAME_MASTER_VALUE_PLAYED_SINCE_DROP, 0);
            setMeterValue(SecureStorageKey.GAME_MASTER_COUNT_WON_SINCE_DROP, 0);
            setMeterValue(SecureStorageKey.GAME_MASTER_VALUE_WON_SINCE_DROP, 0);
            //GAME_METERS
            foreach (var game in storage.list(GAMES_METERS))
            {
                var gamesIds = storage.list($"{GAMES_METERS}/{game}");
                foreach (var gameId in gamesIds)
                {
                    setGameMeter(game, gameId, SecureStorageKey.GAME_METER_COUNT_PLAYED_SINCE_DROP, 0);
                    setGameMeter(game, gameId, SecureStorageKey.GAME_METER_VALUE_PLAYED_SINCE_DROP, 0);
                    setGameMeter(game, gameId, SecureStorageKey.GAME_METER_COUNT_WON_SINCE_DROP, 0);
                    setGameMeter(game, gameId, SecureStorageKey.GAME_METER_VALUE_WON_SINCE_DROP, 0);
                }
            }
        }

        #endregion
        
        public Dictionary<string, List<string>> getGames()
        {
            return currentGames;
        }

        public void clear()
        {
            
        }

        public void dispose()
        {
            
        }
    }
}
