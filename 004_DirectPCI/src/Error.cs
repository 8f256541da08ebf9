using System;

namespace DirectPCI
{
    /// <summary>Error processing functions.</summary>
    public class Error
    {
        /// <summary>Query last OS error code from last DPCI failed function.</summary>
        /// <return>OS error code is returned.</return>
        public static int dpci_last_os_error_code() { return Module1.dpci_last_os_error_code(); }

        /// <summary>Query last error string from last DPCI failed function.</summary>
        /// <returns>Last error string is returned.</returns>
        public static unsafe String dpci_last_os_error_string() { return helper.toCLRString(Module1.dpci_last_os_error_string()); }

        /// <summary>Get error string from an OS error code.</summary>
        /// <param name="code">OS error code.</param>
        /// <returns>Error string is returned (or an empty string if errorcode not found).</returns>
        public static unsafe String dpci_os_error_string(int code){ return helper.toCLRString(Module1.dpci_os_error_string(code)); }
    }
}
