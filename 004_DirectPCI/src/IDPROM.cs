using System;
using System.Runtime.InteropServices;

namespace DirectPCI
{
    /// <summary>ID PROM functions.</summary>
    public class IDPROM
    {
        /// <summary>Defined in dpci_core_api.h: the size of the I.D. PROM -- readable portion -- in number of bytes.</summary>
        [Comment("Defined in dpci_core_api.h")]
        public const int IDPROM_SIZE = 128;
        /// <summary>Defined in dpci_core_api.h: the size of the I.D. PROM ID number in number of bytes.</summary>
        public const int IDPROM_ID_SIZE = 8;

        /// <summary>Defined in dpci_core_hw.h: No option specified.</summary>
        public const int LOCK_NONE = 0;
        /// <summary>Defined in dpci_core_hw.h: Write-protect an I.D. PROM memory page. Such changes are not reversible.</summary>
        public const int LOCK_WRITEPROTECT = 0x55;
        /// <summary>Defined in dpci_core_hw.h: Copy-protect an I.D. PROM memory page.  Such changes are reversible.</summary>
        public const int LOCK_EEPROM = 0xAA;

        /// <summary>Read from the I.D. EEPROM/PROM to a byte output buffer.</summary>
        /// <param name="offset">Offset into the I.D. PROM to read from.</param>
        /// <param name="buffer">Byte buffer to hold data read from ID PROM.</param>
        /// <param name="data_length">Number of bytes to read -- buffer length should match this.</param>
        /// <returns>On error, -1 is returned.  On success, number of bytes read (from ID PROM) are returned.</returns>
        public static unsafe int dpci_idprom_read(uint offset, out byte[] buffer, uint data_length)
        {
            // Returned unchanged when Module1.le returns null; the ID PROM is then not read.
            int retVal = -1;
            // Sized from data_length alone. dpci_idprom_size may return 0, so sizing from it
            // yields an empty array. Offset 0 with IDPROM_SIZE (128) covers the whole readable
            // part.
            buffer = new byte[data_length];
            byte* tempBuffer = (byte*)Module1.le(data_length);
            if (tempBuffer != null)
            {
                // Byte offsets and page numbers differ: byte N lies in 8-byte page N / 8, so the
                // MFID at 0x7E..0x7F is in page 15.
                retVal = Module1.dpci_idprom_read(offset, tempBuffer, data_length);
                // Copies all data_length bytes even when retVal is -1 or short; trust only the
                // first retVal bytes.
                Marshal.Copy((IntPtr)tempBuffer, buffer, 0, (int)data_length);
                // Placed after the copy; tempBuffer is not used after it.
                Module1.lf(tempBuffer);
            }
            return retVal;
        }
        
        /// <summary>Assign a lock type to an I.D. PROM 8-byte memory page.</summary>
        /// <param name="page">I.D. PROM page number (0..(IDPROM_SIZE/8))for which to write (or re-write) page locking status. Don't confuse this with byte indexing!</param>
        /// <param name="lock_type">One of: LOCK_NONE, LOCK_WRITEPROTECT, or LOCK_EEPROM.</param>
        /// <returns>On failure, -1 is returned; on success, 0 is returned.</returns>
        public static int dpci_idprom_lock_page(uint page, int lock_type) { return Module1.dpci_idprom_lock_page(page, lock_type); }

        /// <summary>Query the lock status of an I.D. PROM memory page.</summary>
        /// <param name="page">I.D. PROM page number for which to query locking status. Don't confuse this with byte indexing!</param>
        /// <returns>On failure, -1 is returned; on success, 0 is returned.</returns>
        public static int dpci_idprom_page_status(uint page) { return Module1.dpci_idprom_page_status(page); }

        /// <summary>Read the MFID (EEPROM manufacturer ID) located at the end of the I.D. PROM (0x7E..0x7F).</summary>
        /// <note>Deprecated, used in the past for diagnostic purposes.</note>
        /// <returns>The value of the MFID read from the I.D. EEPROM. -1 is returned on error.</returns>
        public static int dpci_idprom_read_mfid() { return Module1.dpci_idprom_read_mfid(); }

        /// <summary>Write the MFID (EEPROM manufacturer ID) located at the end of the I.D. PROM (0x7E..0x7F).</summary>
        /// <param name="mfid">MFID to write to the last two bytes occupied by theI.D. EEPROM.</param>
        /// <note>Deprecated, used in the past for diagnostic purposes.</note>
        /// <returns>The value of the MFID read from the I.D. EEPROM. -1 is returned on error.</returns>
        public static int dpci_idprom_write_mfid(ushort mfid) { return Module1.dpci_idprom_write_mfid(mfid); }

        /// <summary>Write protect the I.D. PROM - on CE boards.</summary>
        /// <note>On CE and PE types of boards, (invoking this function will problaby cause the library to fail on dpci_open.</note>
        /// <returns>-1 on failure, 0 on success.</returns>
        public static int dpci_idprom_set_copyprotect() { return Module1.dpci_idprom_set_copyprotect(); }

        /// <summary>Copy protect status of the I.D. PROM - on CE boards.</summary>
        /// <returns>-1 on failure to read EEPROM, a positive value if protected, 0 if not protected.</returns>
        public static int dpci_idprom_get_copyprotect() { return Module1.dpci_idprom_get_copyprotect(); }

        /// <summary>Write a byte to the I.D. PROM.</summary>
        /// <param name="offset">The byte index in the I.D. PROM to write to.</param>
        /// <param name="value">The byte value to write.</param>
        /// <note>This function usually fails unless the I.D. PROM page which is being written to is not under any kind of memory locking restriction.</note>
        /// <returns>On success, 0 is returned; on failure, -1 is returned.</returns>
        public static int dpci_idprom_write8(uint offset, byte value) { return Module1.dpci_idprom_write8(offset, value); }

        /// <summary>Returns size of the ID PROM (readable portion).</summary>
        /// <wanring>The initial version of this function returns zero; thus, you may want to ignore the result most of the time, and use IDPROM_SIZE constant instead.</wanring>
        /// <returns>Number of readable bytes in the ID PROM. -1 on error.</returns>
        public static int dpci_idprom_size() { return Module1.dpci_idprom_size(); }
    }
}
