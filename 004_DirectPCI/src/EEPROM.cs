using System;

namespace DirectPCI
{
    /// <summary>EEPROM functions.</summary>
    public class EEPROM
    {
        /// <summary>Query size of writable EEPROM.</summary>
        /// <return>Maximum offset (+1) for byte writes; -1 is returned on error.</return>
        public static int dpci_e2_size() { return Module1.dpci_e2_size(); }

        /// <summary>Write a byte to the writable EEPROM.</summary>
        /// <param name="offset">Offset into the writable EEPROM.</param>
        /// <param name="value">Byte value to write.</param>
        /// <note>On failure, -1 is returned; on success, 0 is returned.</note>
        public static int dpci_e2_write8(int offset, byte value) { return Module1.dpci_e2_write8((uint)offset, value); }
    }
}
