using System;

namespace DirectPCI
{
    /// <summary>Battery functions.</summary>
    public class Battery
    {
        /// <summary>Query number of batteries on this platform.</summary>
        /// <return>Number of batteries; -1 on error.</return>
        public static int dpci_bat_num_batteries() { return Module1.dpci_bat_num_batteries(); }

        /// <summary>[deprecated] Query battery health.</summary>
        /// <note>Wtih IDLP 5.4 or firmware update 789113, this function is deprecated. Use dpci_bat_get_status_mask instead.</note>
        /// <return>Non-negative value indicating battery status if success; -1 on error.</return>
        [Obsolete("use dpci_bat_get_status_mask instead")]
        public static int dpci_bat_read() { return Module1.dpci_bat_read(); }

        /// <summary>Query battery health.</summary>
        /// <return>Non-negative value indicating battery status if success; -1 on error.</return>
        public static int dpci_bat_get_status_mask() { return Module1.dpci_bat_get_status_mask(); }

        /// <summary>Query battery voltage level</summary>
        /// <param name="bat_no">Battery number to get level for (zero-based index).</param>
        /// <return>-1 on error; positive value (5000 = 5.000V; 4500 = 4.500V) -- in millivolts -- when more than one battery, first one is returned.</return>
        public static int dpci_bat_get_level(int bat_no) { return Module1.dpci_bat_get_level(bat_no); }

        /// <summary>Query a battery's status (as measured against that battery's error level)</summary>
        /// <param name="bat_no">Battery number to set error level for (zero-based index).</param>
        /// <return>0: incorrect; 1: correct.</return>
        public static int dpci_bat_get_status(int bat_no) { return Module1.dpci_bat_get_status(bat_no); }

        /// <summary>Configure a battery check period</summary>
        /// <param name="code">Integer loosely corresponding to a seconds range [0..3].</param> 
        /// <return>The integer value that the seconds range code has been mapped to. This derives from IDLP 4.3 IDLPPanel emulation where the possible number of seconds have been mapped to codes [0..3]: 60, 120, 180, 240.</return>
        public static int dpci_bat_set_check_period(int code) { return Module1.dpci_bat_set_check_period(code); }

        /// <summary>Set a battery error level (between 5v and 15v)</summary>
        /// <param name="bat_no">Battery number to set error level for (zero-based index).</param>
        /// <param name="millivolts">Switch on battery error bit if battery is less than this voltage level (millivolts).</param>
        /// <return>On failure, -1 is returned; on success, 0 is returned.</return>
        public static int dpci_bat_set_error_level(int bat_no, int millivolts) { return Module1.dpci_bat_set_error_level(bat_no, millivolts); }

        /// <summary>Query combined error level of all batteries.</summary>
        /// <return>one or more of BAT_ERR_ON_BOARD | BAT_ERR_BACKUP.</return>
        public static int dpci_bat_get_errorlevel(int bat_no) { return Module1.dpci_bat_get_errorlevel(bat_no); }
    }
}
