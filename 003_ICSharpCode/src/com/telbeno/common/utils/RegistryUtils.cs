/*
 * Opens registry keys for the application's settings, always in the 64-bit view. The getters built
 * on CreateSubKey create the path when it is missing and return it writable. Those built on
 * OpenSubKey return null when the path is absent, so callers of getPilotGameKey,
 * getGameTerminalKey and getGameKey must check for null. The officialBuild flag picks the hive
 * through getBaseKey. Only existsSubkey and the serial helpers close the keys they open; the
 * others hand the open key to the caller.
 */
using com.telbeno.common.log;
using Microsoft.Win32;

namespace com.telbeno.common.utils
{
    static public class RegistryUtils
    {
        public static RegistryKey getHydraKey()
        {
            RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
            return localKey.CreateSubKey("SOFTWARE\\Hydra Gaming", true);
        }

        public static RegistryKey getTelbeNoSettings()
        {
            // Writing under LocalMachine usually requires elevated rights; without them this call
            // can throw.
            RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            return localKey.CreateSubKey("SOFTWARE\\TelbeNo Settings", true);
        }

        public static RegistryKey getTelbeNoHardwareSettings()
        {
            RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            return localKey.CreateSubKey("SOFTWARE\\TelbeNo Settings\\Hardware", true);
        }

        /// <summary>
        /// The path matches getTelbeNoSettings but lives in CurrentUser, so siteServer keys are per
        /// user. Each siteServer value names its own subkey.
        /// </summary>
        public static RegistryKey getHydraPOSQAUtilsKey(string siteServer)
        {
            RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
            return localKey.CreateSubKey("SOFTWARE\\TelbeNo Settings\\" + siteServer, true);
        }

        /// <summary>
        /// True gives LocalMachine and false gives CurrentUser; every OpenSubKey-based getter
        /// routes through this.
        /// </summary>
        public static RegistryHive getBaseKey(bool officialBuild = true)
        {
            return officialBuild ? RegistryHive.LocalMachine : RegistryHive.CurrentUser;
        }

        public static string subKeyPilotName(bool officialBuild = true)
        {
            return "SOFTWARE\\TelbeNo";
        }

        public static RegistryKey getPilotGameKey(bool officialBuild = true)
        {
            var hive = getBaseKey(officialBuild);
            RegistryKey localKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64);
            return localKey.OpenSubKey(subKeyPilotName(officialBuild), true);
        }

        public static bool existsSubkey(RegistryKey key, string name)
        {
            // Opens read-only and closes at once, so it only tests presence and leaves no handle
            // open.
            RegistryKey subKey = key.OpenSubKey(name);
            bool found = subKey != null;
            subKey?.Close();
            return found;
        }

        public static RegistryKey getGameTerminalKey(bool officialBuild = true)
        {
            var hive = getBaseKey(officialBuild);
            RegistryKey localKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64);
            return localKey.OpenSubKey(subKeyPilotName(officialBuild) + "\\Game Terminal", true);
        }

        public static RegistryKey getGameKey(string? keyName, bool officialBuild = true)
        {
            // Null comes back when the parent key or the name is missing, and also when the named
            // subkey does not exist.
            RegistryKey? key = getPilotGameKey(officialBuild);
            if (key == null || keyName == null)
            {
                return null;
            }

            return key.OpenSubKey(keyName, true);
        }

        public static string getPOSSerial(string siteServer)
        {
            using (var key = getHydraPOSQAUtilsKey(siteServer))
            {
                // A missing value yields the empty default rather than null; the using block
                // closes the key after the read.
                return key.GetValue("SerialNumber", "").ToString();
            }
        }

        public static void setPOSSerial(string siteServer, string serial)
        {
            using (var key = getHydraPOSQAUtilsKey(siteServer))
            {
                key.SetValue("SerialNumber", serial);
            }
        }
    }
}
