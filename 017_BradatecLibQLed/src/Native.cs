/*
 * Declares the P/Invoke entry points of the native library named qled, all with the cdecl calling
 * convention. The adapter calls take the IntPtr handle that qlcOpen returns. The pattern calls
 * take a handle filled in by qlcGetAutoPattern or qlcGetFlashPattern, whose signature matches the
 * PatternGetter delegate that PatternHandler calls through. Inventory and flash info come back as
 * structs filled through out parameters.
 */
using System;
using System.Runtime.InteropServices;

namespace Bradatec.LibQLed
{
    /// <summary>
    /// Imports of the native QLed library. Device names go in as NUL-terminated ANSI bytes (see
    /// LibUtils.ToCString); every call returns a LibQLedResultCode value, negative on error.
    /// </summary>
    internal static class Native
    {
        /// <summary>
        /// Bare name without an extension: the runtime adds the platform's library prefix and
        /// suffix when it probes for the file.
        /// </summary>
        const string LIB_NAME = "qled";

        /// <summary>True when the process runs with 32-bit pointers.</summary>
        public static bool IsX86 { get { return IntPtr.Size == 4; } }

        /// <summary>
        /// A byte[] is passed as a pointer to its first element, and a null array as a null
        /// pointer. So a null name from LibUtils.ToCString reaches the library as NULL.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern int qlcInit(byte[] deviceName);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern int qlcShutdown(byte[] deviceName);

        /// <summary>
        /// The library fills the struct, so QLedInventory_t's field layout must match the native
        /// struct exactly.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern int qlcGetInventory(out QLedInventory_t inventory);

        /// <summary>Returns the adapter handle, or -1 when the adapter cannot be opened.</summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr qlcOpen(byte[] deviceName);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern int qlcClose(IntPtr device);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern int qlcGetLastError(IntPtr device);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern int qlcGetAdapterInventory(IntPtr device, out QLedAdapterInventory_t inventory);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern int qlcSetPlaybackMode(IntPtr device, int mode);

        /// <summary>
        /// The handle is only meaningful when the result is not an error; PatternHandler checks the
        /// result before wrapping the handle in a Pattern.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern int qlcGetAutoPattern(IntPtr device, int index, out IntPtr pattern);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern int qlcGetFlashPattern(IntPtr device, int index, out IntPtr pattern);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern int qlcPlayPattern(IntPtr pattern);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern int qlcStopPattern(IntPtr pattern);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern int qlcStorePattern(IntPtr device, IntPtr pattern, int index);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern int qlcGetFlashInfo(IntPtr device, out QLedFlashInfo_t info);

        /// <summary>data holds the raw bytes of pixels LEDs, one LedInfo.Raw after the other.</summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern int qlcWriteFrame(IntPtr device, byte[] data, uint pixels);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern int qlcFlush(IntPtr device);

        /// <summary>
        /// payload is unmanaged memory of payloadSize bytes passed as it is. The caller allocates
        /// and frees it, and it must stay valid for the whole call.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern int qlcDevCtl(IntPtr device, int controlCode, IntPtr payload, uint payloadSize);
    }
}
