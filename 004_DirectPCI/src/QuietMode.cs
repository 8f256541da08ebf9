namespace DirectPCI
{
    /// <summary>Functions related to SMI and QuietMode Management</summary>
    public class QuietMode
    {
        /// <summary>Set passthrough on/off and QuietMode level.</summary>
        /// <param name="passthrough">passthrough bitmask</param>
        /// <param name="level">8-bit quiet mode value}</param>
        /// <returns>-1 on error, 0 on success.</returns>
        public static int dpci_qm_set(int passthrough, int level) { return Module1.dpci_qm_set(passthrough, level); }
    }
}
