using System;

namespace DirectPCI
{
    /// <summary>Library version functions.</summary>
    public class Version
    {
        /// <summary>Query the loaded DPCI library's source code API version (combined major, minor, micro, build).</summary>
        /// <returns>Returns the API version of DPCI.dll; -1 on error.</returns>
        public static int dpci_api_version() { return Module1.dpci_api_version(); }
        /// <summary>Query the loaded DPCI library's source code API version as a string.</summary>
        /// <returns>Returns the API version string of DPCI.dll.</returns>
        public static unsafe string dpci_api_version_string() { return helper.toCLRString(Module1.dpci_api_version_string()); }

        /// <summary>Query the driver's source code version (combined major, minor, micro, build).</summary>
        /// <returns>Returns the API version of DPCI.dll; -1 on error.</returns>
        public static int dpci_drv_version() { return Module1.dpci_drv_version(); }
        /// <summary>Query the driver's source code version as a string.</summary>
        /// <returns>Returns the driver source code version as a string.</returns>
        public static unsafe string dpci_drv_version_string() { return helper.toCLRString(Module1.dpci_drv_version_string()); }

        /// <summary>Get DPCI library major version number from a version number.</summary>
        /// <param name="ver">Version number as obtained from calling dpci_api_version.</param>
        /// <returns>Major version part of a DPCI version number.</returns>
        public static int MAJOR(uint ver) { return (int)(ver >> 28); }
        /// <summary>Get DPCI library minor version number from a version number.</summary>
        /// <param name="ver">Version number as obtained from calling dpci_api_version.</param>
        /// <returns>Minor version part of a DPCI version number.</returns>
        public static int MINOR(uint ver) { return ((int)ver>>20)&0xFF; }
        /// <summary>Get DPCI library mico version number from a version number.</summary>
        /// <param name="ver">Version number as obtained from calling dpci_api_version.</param>
        /// <returns>Extra version part of a DPCI version number.</returns>
        public static int MICRO(uint ver) { return ((int)ver>>12)&0xFF; }
        /// <summary>Get DPCI library build version number from a version number.</summary>
        /// <param name="ver">Version number as obtained from calling dpci_api_version.</param>
        /// <returns>Build version part of a DPCI version number.</returns>
        public static int BUILD(uint ver) { return ((int)ver)&0xFFF; }
    }
}
