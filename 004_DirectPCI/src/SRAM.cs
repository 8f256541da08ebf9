using System;
using System.Runtime.InteropServices;

namespace DirectPCI
{
    /// <summary>Non-volatile SRAM functions.</summary>
    public class SRAM
    {
        /// <summary>Return size of non-volatile SRAM.</summary>
        /// <returns>Size of non-volatile SRAM in bytes.</returns>
        public static int dpci_sram_size() { return Module1.dpci_sram_size(); }

        /// <summary>Read from the non-volatile SRAM using a input/output data buffer.</summary>
        /// <param name="offset">Offset into the non-volatile SRAM to read from.</param>
        /// <param name="buffer">Byte buffer to hold data read from non-volatile SRAM.</param>
        /// <param name="data_length">Number of bytes to read -- buffer length should match this.</param>
        /// <returns>On error, -1 is returned.  On success, number of bytes read (from non-volatile SRAM) are returned.</returns>
        public static unsafe int dpci_sram_read(uint offset, out byte[] buffer, uint data_length)
        {
            // Stays -1 when Module1.le returns null; in that case the native read is never
            // attempted.
            int retVal = -1;
            // Allocated before anything else so the out parameter is always assigned; if the
            // native read is skipped, callers get a zero-filled array of data_length bytes along
            // with -1.
            buffer = new byte[data_length];
            byte* tempBuffer = (byte*)Module1.le(data_length);
            if (tempBuffer != null)
            {
                retVal = Module1.dpci_sram_read(offset, tempBuffer, data_length);
                // All data_length bytes are copied whatever retVal is, so on -1 or a short count
                // only the first retVal bytes come from SRAM; check retVal before using buffer.
                Marshal.Copy((IntPtr)tempBuffer, buffer, 0, (int)data_length);
                // Runs only after the copy above; tempBuffer is not used after this call.
                Module1.lf(tempBuffer);
            }
            return retVal;
        }

        /// <summary>Write a byte at an offset in the non-volatile SRAM.</summary>
        /// <param name="offset">The byte offset in the non-volatile SRAM to write to.</param> 
        /// <param name="value">The byte value to write at the offset in the non-volatile SRAM.</param>
        /// <returns>On failure, -1 is returned.  On success, 0 is returned.</returns>
        public static int dpci_sram_write8(uint offset, byte value) { return Module1.dpci_sram_write8(offset, value); }
        /// <summary>Write a 16-bit word at an offset in the non-volatile SRAM.</summary>
        /// <param name="offset">The byte offset in the non-volatile SRAM to write to.</param> 
        /// <param name="value">The 16-bit word value to write at the offset in the non-volatile SRAM.</param>
        /// <returns>On failure, -1 is returned.  On success, 0 is returned.</returns>
        public static int dpci_sram_write16(uint offset, ushort value) { return Module1.dpci_sram_write16(offset, value); }
        /// <summary>Write a 32-bit word at an offset in the non-volatile SRAM.</summary>
        /// <param name="offset">The byte offset in the non-volatile SRAM to write to.</param> 
        /// <param name="value">The 32-bit value to write at the offset in the non-volatile SRAM.</param>
        /// <returns>On failure, -1 is returned.  On success, 0 is returned.</returns>
        public static int dpci_sram_write32(uint offset, uint value) { return Module1.dpci_sram_write32(offset, value); }
        /// <summary>Write a buffer to the non-volatile SRAM.</summary>
        /// <param name="offset">The byte offset in the non-volatile SRAM to write to.</param> 
        /// <param name="buffer">The input data buffer containing data to write in the non-volatile SRAM.</param>
        /// <param name="data_length">The number of bytes to write from the input buffer to the non-volatile SRAM.</param>
        /// <returns>On failure, -1 is returned.  On success, the number of bytes written from the input buffer to the non-volatile SRAM is returned.   This should match the data_length input value.</returns>
        public static unsafe int dpci_sram_write(uint offset, byte[] buffer, uint data_length)
        {
            // Returned unchanged, with nothing written to SRAM, when Module1.le returns null.
            int retVal = -1;
            byte* tmpBuffer = (byte*)Module1.le(data_length);
            if (tmpBuffer != null)
            {
                IntPtr ptr = (IntPtr)tmpBuffer;
                // buffer must hold at least data_length bytes; a shorter or null array throws
                // here, before the native write is reached.
                Marshal.Copy(buffer, 0, ptr, (int)data_length);
                retVal = Module1.dpci_sram_write(offset, tmpBuffer, data_length);
                Module1.lf(tmpBuffer);
            }
            return retVal;
        }

        /// <summary>Map the non-volatile SRAM for direct access.</summary>
        /// <returns>Returns the virtual address that the non-volatile SRAM is mapped to.  On error, IntPtr.Zero is returned.</returns>
        public static unsafe IntPtr dpci_sram_map() { return (IntPtr)Module1.dpci_sram_map(); }

        /// <summary>Un-maps a previously mapped non-volatile SRAM.</summary>
        /// <returns>On failure, -1 is returned.  On success, 0 is returned.</returns>
        public static int dpci_sram_unmap() { return Module1.dpci_sram_unmap(); }
    }
} 
