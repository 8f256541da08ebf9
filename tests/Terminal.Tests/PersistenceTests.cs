/*
 * Checks two storage layers. RegistryPersister is checked through a save, load, list and remove
 * round trip, including a second instance that sees what the first one saved. CommonMeter is
 * checked through MemoryStorage, a dictionary-backed IStorage that keys each value as path plus
 * "/" plus key name. The storage lets the meter tests read raw entries directly, such as
 * "COMMON/BV_DROP_COUNT_TOTAL". The meter tests trace increments and a drop that moves the drop
 * totals into the lifetime totals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.telbeno.common.io;
using com.telbeno.common.meters;
using com.telbeno.common.persistence;
using com.telbeno.common.storage;
using Xunit;

namespace Terminal.Tests
{
    public class RegistryPersisterTests
    {
        [Fact]
        public void ValuesRoundTripThroughTheRegistryOfThisRun()
        {
            RegistryPersister persister = new RegistryPersister();
            // Clearing first stops values left by earlier runs from changing what load returns.
            persister.clear();

            // When the key is absent, load returns the default given.
            Assert.Equal("first", persister.load("volume", "first"));
            // The second default is ignored because the first load stored "first"; that is also
            // why "volume" appears in the list below.
            Assert.Equal("first", persister.load("volume", "other"));
            persister.save("credits", "125");
            // A fresh instance reads the same values, so they do not live in one instance alone.
            RegistryPersister reopened = new RegistryPersister();

            Assert.Equal("125", reopened.load("credits", "0"));
            Assert.Equal(new[] { "credits", "volume" }, reopened.list().OrderBy(name => name));
            reopened.remove("volume");
            Assert.False(reopened.hasKey("volume"));
            // The persister's data lands as files under the run's registry folder.
            Assert.NotEmpty(Directory.GetFiles(TestRun.RegistryFolder, "*", SearchOption.AllDirectories));
        }
    }

    public class CommonMeterTests
    {
        /// <summary>
        /// Secure storage as a dictionary of path/key to value.
        /// </summary>
        private class MemoryStorage : IStorage
        {
            public readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public void set<T>(string path, SecureStorageKey key, T value) => values[path + "/" + key] = value;

            /// <summary>
            /// A missing key gives default(T), for example 0L for long, so the first increment
            /// starts from zero.
            /// </summary>
            public T get<T>(string path, SecureStorageKey key) => values.TryGetValue(path + "/" + key, out object value) ? (T)value : default(T);

            /// <summary>
            /// Returns direct child names: with "GAME/slots/3/KEY" stored, list("GAME") gives
            /// "slots" and list("GAME/slots") gives "3"; Distinct merges siblings.
            /// </summary>
            public string[] list(string path) => values.Keys.Where(k => k.StartsWith(path + "/")).Select(k => k.Substring(path.Length + 1).Split('/')[0]).Distinct().ToArray();

            public long increment(string path, SecureStorageKey key, long increment)
            {
                // For example, increments of 2 then 3 give 0 + 2 = 2, then 2 + 3 = 5.
                long value = get<long>(path, key) + increment;
                set(path, key, value);
                return value;
            }

            public Type configClass => null;
            public void initialize(IOEventManager eventManager, object config) { }
            public void reset() { }
            public void dispose() { }
            /// <summary>
            /// The circular operations throw NotSupportedException, so any meter call that reaches
            /// them fails the test.
            /// </summary>
            public void setCircular(string path, SecureStorageKey key, string value, int limit) => throw new NotSupportedException();
            public int currentCircularIndex(string path, SecureStorageKey key) => throw new NotSupportedException();
            public string[] getAllCircular(string path, SecureStorageKey key, int limit) => throw new NotSupportedException();
            public int countCircular(string path, SecureStorageKey key, int limit) => throw new NotSupportedException();
            public void clear<T>(string path, SecureStorageKey key) => throw new NotSupportedException();
            public void clear() => values.Clear();
            public bool isCorrupted() => false;
            public void open() { }
        }

        [Fact]
        public void MetersCountUpInTheStorage()
        {
            MemoryStorage storage = new MemoryStorage();
            IMeterAPI meters = new CommonMeter();
            meters.initialize(storage);

            meters.incrementMeterValue(SecureStorageKey.BV_DROP_COUNT_TOTAL, 2);
            meters.incrementMeterValue(SecureStorageKey.BV_DROP_COUNT_TOTAL, 3);
            meters.increaseGameMeter("poker", "7", SecureStorageKey.GAME_METER_COUNT_PLAYED_SINCE_DROP, 4);

            Assert.Equal(5L, meters.getMeterValue(SecureStorageKey.BV_DROP_COUNT_TOTAL));
            // The meter is stored under the COMMON path as a long, so the raw entry compares equal
            // to 5L.
            Assert.Equal(5L, storage.values["COMMON/BV_DROP_COUNT_TOTAL"]);
            Assert.Equal(4L, meters.getGameMeter("poker", "7", SecureStorageKey.GAME_METER_COUNT_PLAYED_SINCE_DROP));
            Assert.True(meters.hasGameMeter("poker", "7"));
        }

        [Fact]
        public void DropMovesTheDropTotalsIntoTheLifetimeTotalsAndResetsEveryStoredGame()
        {
            MemoryStorage storage = new MemoryStorage();
            // A game meter is stored before initialize, under GAME/slots/3.
            storage.set("GAME/slots/3", SecureStorageKey.GAME_METER_VALUE_WON_SINCE_DROP, 900L);
            CommonMeter meters = new CommonMeter();
            meters.initialize(storage);
            meters.setMeterValue(SecureStorageKey.BV_DROP_COUNT_TOTAL, 12);
            meters.setMeterValue(SecureStorageKey.BV_DROP_VALUE_TOTAL, 3400);
            meters.setMeterValue(SecureStorageKey.BV_TOTAL_COUNT_BILLS_DROPPED_TOTAL, 100);
            // hasGameMeter is false for this stored game, yet the drop below still resets it and
            // getGames still lists it.
            Assert.False(meters.hasGameMeter("slots", "3"));

            // With 12, 3400 and 100 set: the previous-drop meters take 12 and 3400 and the drop
            // count goes to 0. The total drop count goes from 0 to 1, the bills-dropped total from
            // 100 + 12 to 112, and the value total from 0 to 3400.
            meters.dropRequested();

            Assert.Equal(12L, meters.getMeterValue(SecureStorageKey.PREVIOUS_DROP_BV_DROP_COUNT_TOTAL));
            Assert.Equal(3400L, meters.getMeterValue(SecureStorageKey.PREVIOUS_DROP_BV_DROP_VALUE_TOTAL));
            Assert.Equal(0L, meters.getMeterValue(SecureStorageKey.BV_DROP_COUNT_TOTAL));
            Assert.Equal(1L, meters.getMeterValue(SecureStorageKey.BV_TOTAL_COUNT_DROPS));
            Assert.Equal(112L, meters.getMeterValue(SecureStorageKey.BV_TOTAL_COUNT_BILLS_DROPPED_TOTAL));
            Assert.Equal(3400L, meters.getMeterValue(SecureStorageKey.BV_TOTAL_VALUE_DROP_TOTAL));
            // The stored 900 is reset to 0.
            Assert.Equal(0L, meters.getGameMeter("slots", "3", SecureStorageKey.GAME_METER_VALUE_WON_SINCE_DROP));
            // getGames finds "slots" with game "3" from the storage's GAME entries.
            Assert.Equal(new[] { "3" }, meters.getGames()["slots"]);
        }
    }
}
