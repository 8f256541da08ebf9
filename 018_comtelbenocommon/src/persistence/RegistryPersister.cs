/*
 * Persists named string values as values of one subkey under HKEY_LOCAL_MACHINE, creating the
 * subkey on demand. load writes the default when a name is absent and then reads it back, so the
 * first load of a name also stores it. If opening and creating the key both fail, getKeyOrCreate
 * logs the error and returns null, and the caller then throws on first use. clear removes the
 * whole subkey tree.
 */
using System;
using Microsoft.Win32;
using com.telbeno.common.log;

namespace com.telbeno.common.persistence
{
    public class RegistryPersister: IPersister
    {
        readonly ILog logger = LoggerFactory.getLogger(typeof(RegistryPersister));
        /// <summary>
        /// Relative to Registry.LocalMachine.
        /// </summary>
        private readonly string gameRegistryKey = "SOFTWARE\\Pilot Games\\Game Terminal";
        public string load(string name, string defaultValue)
        {
            RegistryKey key = getKeyOrCreate(gameRegistryKey);
            if (!contains(key, name))
            {
                key.SetValue(name, defaultValue);
            }

            // GetValue returns object, so a stored value that is not a string makes this cast
            // throw.
            string result = (string)key.GetValue(name);
            key.Close();
            return result;
        }

        public bool hasKey(string name)
        {
            RegistryKey key = getKeyOrCreate(gameRegistryKey);
            return contains(key, name);
        }

        /// <summary>
        /// Compares each value name exactly and case-sensitively.
        /// </summary>
        public bool contains(RegistryKey key, string name)
        {
            foreach (string subKey in key.GetValueNames())
            {
                if (subKey == name)
                    return true;
            }
            return false;
        }

        public void save(string name, string value)
        {
            RegistryKey key = getKeyOrCreate(gameRegistryKey);
            
            key.SetValue(name, value);
            key.Close();
        }

        private RegistryKey getKeyOrCreate(string name)
        {
            // Opened writable so SetValue and DeleteValue can be used on the returned key.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(name, true);
            try
            {
                if (key == null)
                {
                    key = Registry.LocalMachine.CreateSubKey(name);
                }
            }
            catch (Exception e)
            {
                logger.error("Failed to create registry key " + name);
                logger.error(e.StackTrace);
            }
            return key;
        }

        public void remove(string name)
        {
            RegistryKey key = getKeyOrCreate(gameRegistryKey);
            // DeleteValue(name) throws when the value is absent, hence the check.
            if (contains(key, name))
            {
                key.DeleteValue(name);
            }
        }

        public string[] list()
        {
            // Returns value names only, not subkeys.
            return getKeyOrCreate(gameRegistryKey).GetValueNames();
        }
        

        public void clear()
        {
            // Uses OpenSubKey instead of getKeyOrCreate so nothing is created when the key is
            // absent. The handle is closed before the tree is deleted.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(gameRegistryKey, true);
            if (key != null)
            {
                key.Close();
                Registry.LocalMachine.DeleteSubKeyTree(gameRegistryKey);
            }
        }
    }
}
