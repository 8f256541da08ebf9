/*
 * Persists string name and value pairs as values of one fixed subkey under HKEY_LOCAL_MACHINE in
 * the Windows registry. Each public method except clear opens that subkey on first use through
 * getKeyOrCreate and reuses the writable handle kept in cachedKey. clear deletes the subkey tree
 * and drops the handle, so the next call creates the key again. load writes its default into the
 * registry when the name is absent, so a first read also persists that value.
 */
using com.telbeno.common.log;
using Microsoft.Win32;
using System;

namespace com.telbeno.common.persistence
{
    public class RegistryPersister : IPersister
    {

        private readonly ILog logger = LoggerFactory.getLogger(typeof(RegistryPersister));
        private RegistryKey cachedKey;
        private readonly string gameRegistryKey = "SOFTWARE\\Northwind Arcade";

        public string load(string name, string defaultValue)
        {

            if (cachedKey == null)
            {
                cachedKey = getKeyOrCreate(gameRegistryKey);
            }

            if (!contains(cachedKey, name))
            {
                cachedKey.SetValue(name, defaultValue);
            }

            // Values written through this class are strings, so the cast holds for them. A value
            // of another registry type under the same name would make the cast throw
            // InvalidCastException.
            return (string)cachedKey.GetValue(name);
        }

        public bool hasKey(string name)
        {
            if (cachedKey == null)
            {
                cachedKey = getKeyOrCreate(gameRegistryKey);
            }
            return contains(cachedKey, name);
        }

        public bool contains(RegistryKey key, string name)
        {
            string[] registryKeys = key.GetValueNames();
            foreach (string registryKey in registryKeys)
            {
                // Linear scan of every value name using ==, an ordinal, case-sensitive comparison.
                if (registryKey == name)
                {
                    return true;
                }
            }
            return false;
        }

        public void save(string name, string value)
        {

            if (cachedKey == null)
            {
                cachedKey = getKeyOrCreate(gameRegistryKey);
            }

            cachedKey.SetValue(name, value);
        }

        private RegistryKey getKeyOrCreate(string name)
        {
            // OpenSubKey sits outside the try, so its exceptions reach the caller. Only a failed
            // CreateSubKey is logged, and the method then returns null.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(name, true);
            try
            {
                if (key == null)
                {
                    key = Registry.LocalMachine.CreateSubKey(name);
                }
            } 
            catch (Exception ex)
            {
                logger.ERROR(LogCategory.PERSISTENCE, "Failed to create registry key ", name);
                logger.EXCEPTION(LogCategory.PERSISTENCE, ex);
            }

            return key;
        }

        public void remove(string name)
        {
            if (cachedKey == null)
            {
                cachedKey = getKeyOrCreate(gameRegistryKey);
            }

            if (contains(cachedKey, name))
            {
                cachedKey.DeleteValue(name);
            }

        }

        // Returns the names of all the registry entries created to persist game data
        public string[] list()
        {
            if (cachedKey == null)
            {
                cachedKey = getKeyOrCreate(gameRegistryKey);
            }

            return cachedKey.GetValueNames();
        }

        public void clear()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(gameRegistryKey, true);
            if (key != null)
            {
                // Removes the subkey with all its values and children. The cached handle is then
                // closed and cleared, so later calls create the key again instead of using a
                // handle to the deleted key.
                Registry.LocalMachine.DeleteSubKeyTree(gameRegistryKey);
                key.Close();
            }
            if (cachedKey != null)
            {
                cachedKey.Close();
                cachedKey = null;
            }
        }
    }
}
