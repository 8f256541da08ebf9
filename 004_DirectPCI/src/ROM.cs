using System;
using System.Runtime.InteropServices;

namespace DirectPCI
{
    /// <summary>Non-volatile firmware and FPGA image read/verification functions.</summary>
    public class ROM
    {
        /// <summary>Gets the total non-volatile storage available in NVRAM, including that needed for the firmware and FPGA images.</summary>
        /// <returns>Size of non-volatile storage in bytes.  -1 is returned on error.</returns>
        public static int dpci_rom_size() { return Module1.dpci_rom_size(); }

        /// <summary>Read from the non-volatile NVRAM using a input/output data buffer.</summary>
        /// <param name="offset">Offset into the non-volatile storage to read from.</param>
        /// <param name="buffer">Byte buffer to hold data read from non-volatile storage.</param>
        /// <param name="data_length">Number of bytes to read -- buffer length should match this.</param>
        /// <returns>On error, -1 is returned.  On success, number of bytes read (from non-volatile storage) are returned.</returns>
        public static unsafe int dpci_rom_read(uint offset, out byte[] buffer, uint data_length)
        {
            // Stays -1 when Module1.le returns null, and the native read is then skipped.
            int retVal = -1;
            // Always assigned first, so on failure callers still receive a zero-filled array of
            // data_length bytes.
            buffer = new byte[data_length];
            byte* tempBuffer = (byte*)Module1.le(data_length);
            if (tempBuffer != null)
            {
                retVal = Module1.dpci_rom_read(offset, tempBuffer, data_length);
                // The whole data_length is copied even when retVal is -1 or smaller, so only the
                // first retVal bytes are meaningful.
                Marshal.Copy((IntPtr)tempBuffer, buffer, 0, (int)data_length);
                // Comes after the copy; tempBuffer is not touched again.
                Module1.lf(tempBuffer);
            }
            return retVal;
        }

        /// <summary>Map the firmware NVRAM (excluding all other non-volatile varbiables) for direct read-only access.</summary>
        /// <note>The capability to mmap (MAP_SHARED) the firmware NVRAM will be made available in a future release version of DPCI_Core.</note>
        /// <returns>A pointer to read-only virtual memory that the firmware NVRAM has been mapped to.  On error, IntPtr.Zero is returned.</returns>
        public static unsafe IntPtr dpci_rom_map() { return (IntPtr)Module1.dpci_rom_map(); }

        /// <summary>Un-map a memory-mapped firmware NVRAM.</summary>
        /// <note>The capability to mmap (MAP_SHARED) the firmware NVRAM will be made available in a future release version of DPCI_Core.</note>
        /// <returns>On failure, -1 is returned.  On success, 0 is returned.</returns>
        public static int dpci_rom_unmap() { return Module1.dpci_rom_unmap(); }
    }
}
