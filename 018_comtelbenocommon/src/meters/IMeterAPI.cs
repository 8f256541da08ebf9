/*
 * Contract for meter values keyed by SecureStorageKey, kept both cabinet-wide and per game (a game
 * name plus a game id), with an IStorage handed in through initialize.
 */
using System.Collections.Generic;
using com.telbeno.common.storage;

namespace com.telbeno.common.meters
{
    public interface IMeterAPI
    {
        void setMeterValue(SecureStorageKey meter, long value);
        long getMeterValue(SecureStorageKey meter);
        /// <summary>
        /// With no value given, the meter goes up by one.
        /// </summary>
        void incrementMeterValue(SecureStorageKey meter, long value = 1);

        void initialize(IStorage storage);
        void setGameMeter(string game, string gameId, SecureStorageKey meter, long value);
        long getGameMeter(string game, string gameId, SecureStorageKey meter);
        void populateGamesInfo();
        Dictionary<string, List<string>> getGames();
        void increaseGameMeter(string game, string gameId, SecureStorageKey meter, long value = 1);
        bool hasGameMeter(string game, string gameId);
        void dropRequested();
        void clear();
        void dispose();
    }
}
