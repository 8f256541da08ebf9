/*
 * Carries a struct to and from a native device control call. The constructor copies the struct
 * into unmanaged memory, and ConvertToPayload hands out that pointer for the call. After the call,
 * ConvertToContent reads the struct back from the same memory. Dispose frees that memory, so it
 * has to come after the content is read.
 */
using System;
using System.Runtime.InteropServices;

namespace Bradatec.LibQLed.Plugins
{
    public interface ILedControl<T>
    {
        int ControlCode { get; set; }
        uint PayloadSize { get; }

        IntPtr ConvertToPayload();
        T ConvertToContent(IntPtr payload);
    }

    public abstract class LedControlRequest<T> : ILedControl<T>, IDisposable where T : struct
    {
        IntPtr _payload;
        public int ControlCode { get; set; }
        public uint PayloadSize { get { return (uint)(Marshal.SizeOf(typeof(T))); } }

        public int CommandCode { get; protected set; }
        public T Content
        {
            get
            {
                return (T)Marshal.PtrToStructure(this._payload, typeof(T));
            }
        }

        public LedControlRequest(int command, T content)
        {
            ControlCode = command;
            this._payload = Marshal.AllocHGlobal(Marshal.SizeOf(content));
            Marshal.StructureToPtr(content, this._payload, false);
        }

        public void Dispose()
        {
            Marshal.FreeHGlobal(this._payload);
        }

        public IntPtr ConvertToPayload()
        {
            return this._payload;
        }

        /// <summary>
        /// Ignores its argument and rereads the buffer allocated in the constructor.
        /// </summary>
        public T ConvertToContent(IntPtr payload)
        {
            return this.Content;
        }
    }
}
