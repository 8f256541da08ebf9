namespace DirectPCI
{
    /// <summary>Miscellaneous functions.</summary>
    public class Misc
    {
        /// <summary>[deprecated] IRQ plug-n-play sharing of digital I/O board lines.</summary>
        /// <returns>On failure, -1 is returned; on success, 0 is returned.</returns>
        public static int dpci_dis_read() { return Module1.dpci_dis_read(); }

        /// <summary>Wait for a power-fail detection IRQ.</summary>
        /// <param name="timeout_ms">Timeout value in milliseconds.</param>
        /// <returns>On success, 0 is returned if a power failure trigger occured during the timeout interval; -1 is returned to indicate an error; 1 is returned if the operation timed-out (the timeout interval elapsed).</returns>
        public static int dpci_io_wait_pfd(uint timeout_ms) { return Module1.dpci_io_wait_pfd(timeout_ms); }

        /// <summary>
        /// The native result is passed through with no check or translation, like the other
        /// wrappers in this class.
        /// </summary>
        public static int dpci_core_open() { return Module1.dpci_core_open(); }
    }
}
