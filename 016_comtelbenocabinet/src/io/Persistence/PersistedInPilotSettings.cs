using com.telbeno.common.utils;
using Microsoft.Win32;

namespace com.telbeno.cabinet.io.Persistence
{
    /// <summary>
    /// A setting of the cabinet's settings key (SOFTWARE\TelbeNo Settings), where the installer
    /// and the agent write the profile. An official build reads it from LocalMachine, any other
    /// from CurrentUser.
    /// </summary>
    public class PersistedInPilotSettingsRegistryString : PersistedInRegistryString
    {
        private readonly bool officialBuild;

        public PersistedInPilotSettingsRegistryString(string name, bool officialBuild) : base(name)
        {
            this.officialBuild = officialBuild;
        }

        protected override RegistryKey openKey()
        {
            return RegistryKey.OpenBaseKey(RegistryUtils.getBaseKey(officialBuild), RegistryView.Registry64)
                .CreateSubKey("SOFTWARE\\TelbeNo Settings", true);
        }
    }

    public class PersistedInPilotSettingsRegistryBoolean : PersistedInRegistryBool
    {
        private readonly bool officialBuild;

        public PersistedInPilotSettingsRegistryBoolean(string name, bool defaultValue, bool officialBuild) : base(name, defaultValue)
        {
            this.officialBuild = officialBuild;
        }

        protected override RegistryKey openKey()
        {
            return RegistryKey.OpenBaseKey(RegistryUtils.getBaseKey(officialBuild), RegistryView.Registry64)
                .CreateSubKey("SOFTWARE\\TelbeNo Settings", true);
        }
    }

    /// <summary>
    /// An object of the hardware settings key (SOFTWARE\TelbeNo Settings\Hardware), kept as JSON;
    /// null until it is set.
    /// </summary>
    public class PersistedInPilotSettingsHardwareRegistryObject<T> : PersistedInRegistryValue<T>
    {
        public PersistedInPilotSettingsHardwareRegistryObject(string name) : base(name, default(T))
        {
        }

        protected override RegistryKey openKey()
        {
            return RegistryUtils.getTelbeNoHardwareSettings();
        }
    }
}
