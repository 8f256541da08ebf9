namespace DirectPCI
{
    /// <summary>IO board functions.</summary>
    public class IOBoard
    {
        /// <summary>Check support for IO probe card.</summary>
        /// <return>-1 on error, 0 if board is not installed/supported, positive if board is installed/supported</return>
        public static int dpci_io_board_supported() { return Module1.dpci_io_board_supported(); }

        /// <summary>Get IO board ID.</summary>
        /// <return>-1 on error, >=0 the IO board ID (e.g. 801003)</return>
        public static int dpci_io_getboard_id() { return Module1.dpci_io_getboard_id(); }

        /// <summary>Get IO board revision.</summary>
        /// <return>-1 on error, >=0 the IO board revision (e.g. 8)</return>
        public static int dpci_io_getboard_rev() { return Module1.dpci_io_getboard_rev(); }

        /// <summary>IO board Watchdog enable.</summary>
        /// <return>0</return>
        public static int dpci_iowd_enable() { return Module1.dpci_iowd_enable(); }

        /// <summary>IO board Watchdog disable.</summary>
        /// <return>0</return>
        public static int dpci_iowd_disable() { return Module1.dpci_iowd_disable(); }

        /// <summary>IO board Watchdog pat (or reset.)</summary>
        /// <return>-1 on error, 0 on success</return>
        public static int dpci_iowd_pat() { return Module1.dpci_iowd_pat(); }
    }
}
