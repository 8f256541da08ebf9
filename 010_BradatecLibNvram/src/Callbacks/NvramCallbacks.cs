/*
 * Exposes four cdecl entry points of the native libnvram.dll as static methods: setup, reading and
 * writing through a caller-supplied unmanaged buffer, and a size query.
 */
using System;
using System.Runtime.InteropServices;

namespace Bradatec.LibNvram.Callbacks
{
    public class NvramCallbacks
    {
        const string LIB_NAME = "libnvram.dll";
        [DllImport(LIB_NAME,
            EntryPoint = "qxtMemoryInit",
            CharSet=CharSet.Ansi,
            CallingConvention=CallingConvention.Cdecl)]
        public static extern UInt32 Init();

        /// <summary>
        /// The IntPtr is passed to native code unchanged, so the caller must allocate the buffer,
        /// keep it valid for the call and copy results out.
        /// </summary>
        [DllImport(LIB_NAME,
            EntryPoint = "qxtMemoryRead",
            CharSet=CharSet.Ansi,
            CallingConvention=CallingConvention.Cdecl)]
        public static extern UInt32 Read(
          UInt32 offset,
          UInt32 length,
          IntPtr data);

        [DllImport(LIB_NAME,
            EntryPoint = "qxtMemoryWrite",
            CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 Write(
          UInt32 offset,
          UInt32 length,
          IntPtr data);

        /// <summary>
        /// The size comes back through the out parameter, separate from the returned status code.
        /// </summary>
        [DllImport(LIB_NAME,
            EntryPoint = "qxtMemorySize",
            CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 Size(out UInt32 size);
    }
}
