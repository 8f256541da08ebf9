using com.telbeno.common.hal;
using com.telbeno.common.meters;
using com.telbeno.common.storage;

namespace com.telbeno.common.storage
{
    public interface IStorage : HALInterface
    {
        /// <summary>
        /// Entries are addressed by both path and SecureStorageKey; the same key can hold separate
        /// values under different paths.
        /// </summary>
        void set<T>(string path, SecureStorageKey key, T value);
        T get<T>(string path, SecureStorageKey key);

        string[] list(string path);


        /**
         * Increments integer values (bool is not supported since it is not relevant)
         */
        long increment(string path, SecureStorageKey key, long increment);

        /**
         * This is used to support things like ticket count where we want to go back onto itself when we reach a certain count
         */
        void setCircular(string path, SecureStorageKey key, string value, int limit);

        /**
         * Helps the caller find where the last setCircular was placed
         **/
        int currentCircularIndex(string path, SecureStorageKey key);

        /**
         * Returns the circular strings based on "last updated"
         */
        string[] getAllCircular(string path, SecureStorageKey key, int limit);


        /// <summary>
        /// Takes the same limit as setCircular and getAllCircular; pass matching values for one
        /// ring.
        /// </summary>
        int countCircular(string path, SecureStorageKey key, int limit);

        /// <summary>
        /// Clears one path and key; the parameterless overload below takes no path or key.
        /// </summary>
        void clear<T>(string path, SecureStorageKey key);
        void clear();

        bool isCorrupted();

        void open();
    }
}
