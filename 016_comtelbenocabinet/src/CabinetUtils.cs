using UnityEngine;

namespace com.telbeno.cabinet
{
    /// <summary>
    /// Keeps the registry's view of this cabinet up to date.
    /// </summary>
    public static class CabinetUtils
    {
        /// <summary>
        /// Enrolled once the cabinet holds a serial number and the security key the server gave.
        /// </summary>
        public static void UpdateEnrolledFlag()
        {
            Cabinet.model.enrolled.Value = !string.IsNullOrEmpty(Cabinet.model.serial_number.Value)
                && !string.IsNullOrEmpty(Cabinet.model.security_key.Value);
        }

        /// <summary>
        /// The version of the build running now.
        /// </summary>
        public static void updateRegistryApplicationData()
        {
            Cabinet.model.version.Value = Application.version;
        }
    }
}
