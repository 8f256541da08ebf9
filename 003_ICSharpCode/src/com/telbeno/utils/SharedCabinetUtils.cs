/*
 * Stores and reads a Profile string under the machine-wide settings key, which RegistryUtils
 * creates if missing; reading gives "" when it is unset.
 */
using com.telbeno.common.utils;

namespace com.telbeno.utils
{
    public static class SharedCabinetUtils
    {
        public static void addProfile(string profile)
        {
            RegistryUtils.getTelbeNoSettings().SetValue("Profile", profile);
        }

        public static string getProfile()
        {
            return (string)RegistryUtils.getTelbeNoSettings().GetValue("Profile", "");
        }
    }
}
