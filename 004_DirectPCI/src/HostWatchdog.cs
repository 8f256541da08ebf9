namespace DirectPCI
{
    /// <summary>Host watchdog configuration and refresh functions.</summary>
    public class HostWatchdog
    {
        /// <summary>Start the watchdog.</summary>
        /// <param name="interval_seconds">Time in seconds before watchdog expires, 0 for default</param>
        /// <returns>On failure, -1 is returned; on success, 0 is returned.</returns>
        public static int dpci_wd_enable(int interval_seconds) { return Module1.dpci_wd_enable(interval_seconds); }

        /// <summary>Shut down the watchdog.</summary>
        /// <returns>On failure, -1 is returned; on success, 0 is returned.</returns>
        public static int dpci_wd_disable() { return Module1.dpci_wd_disable(); }

        /// <summary>Refresh the watchdog.</summary>
        /// <returns>On failure, -1 is returned; on success, 0 is returned.</returns>
        public static int dcpi_wd_reset() { return Module1.dpci_wd_reset(); }
    }
}
