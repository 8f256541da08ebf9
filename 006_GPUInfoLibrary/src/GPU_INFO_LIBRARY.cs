/*
 * Exposes GPU statistics through one interface backed by native DLL exports called through
 * P/Invoke. The factory picks the implementation from the enum value alone: NVIDIA gets the class
 * bound to NVIDIA_GPU_INFO.dll, and every other value, AMD included, gets the class bound to
 * DUMMY_GPU_INFO.dll. Each instance calls the native initialize when constructed and destroy when
 * disposed or finalized, so its lifetime brackets one native session. Each string getter lends the
 * native side a 256-byte unmanaged buffer, copies the ANSI text back into a managed string and
 * frees the buffer.
 */
using System;
using System.Runtime.InteropServices;

namespace GPUInfoLibrary
{
    public enum GRAPHICS_VENDOR { NVIDIA, AMD, OTHERS };

    /// <summary>
    /// Extends IDisposable because each implementation holds native state that Dispose releases
    /// through the native destroy.
    /// </summary>
    public interface IGPUInfo : IDisposable
    {
        void update();
        string getDriverVersion();
        string getMemoryDedicated();
        string getMemoryAvailable();
        string getCurrentGPUTemperature();
        int deviceCount();
    }

    public class GPUInfoFactory
    {
        /// <summary>
        /// No hardware is queried here; for example, GRAPHICS_VENDOR.AMD and GRAPHICS_VENDOR.OTHERS
        /// both take the else branch.
        /// </summary>
        public static IGPUInfo createGPUInfo(GRAPHICS_VENDOR vendor)
        {
            if(vendor == GRAPHICS_VENDOR.NVIDIA)
            {
                return new NvidiaGPUInfo();
            }
            else
            {
                return new DummyGPUInfo();
            }
        }

        /// <summary>
        /// Each import binds by method name to an export of NVIDIA_GPU_INFO.dll, which is loaded on
        /// first call, so a missing library or export surfaces as an exception from the
        /// constructor's initialize call.
        /// </summary>
        private class NvidiaGPUInfo : IGPUInfo, IDisposable
        {
            [DllImport("NVIDIA_GPU_INFO.dll")]
            private static extern int initialize();

            [DllImport("NVIDIA_GPU_INFO.dll")]
            private static extern void destroy();

            [DllImport("NVIDIA_GPU_INFO.dll")]
            private static extern void updateStats();

            [DllImport("NVIDIA_GPU_INFO.dll")]
            private static extern void getDriverVersion(IntPtr ansiStr);

            [DllImport("NVIDIA_GPU_INFO.dll")]
            private static extern int getMemoryDedicated(IntPtr ansiStr);

            [DllImport("NVIDIA_GPU_INFO.dll")]
            private static extern void getMemoryAvailable(IntPtr ansiStr);

            [DllImport("NVIDIA_GPU_INFO.dll")]
            private static extern void getCurrentGPUTemperature(IntPtr ansiStr);

            [DllImport("NVIDIA_GPU_INFO.dll")]
            private static extern int getDeviceCount();

            /// <summary>
            /// Set by Dispose so that a finalizer running after an explicit Dispose skips the
            /// second call to destroy.
            /// </summary>
            bool finalized = false;

            public NvidiaGPUInfo()
            {
                initialize();
            }

            /// <summary>
            /// Runs only when the garbage collector collects the object; if Dispose already ran,
            /// the flag stops destroy from running again.
            /// </summary>
            ~NvidiaGPUInfo()
            {
                if (!finalized)
                {
                    Dispose();
                }
            }

            public void update()
            {
                updateStats();
            }

            public string getDriverVersion()
            {
                // The native function must write a null-terminated string of at most 255
                // characters plus terminator into these 256 bytes; PtrToStringAnsi reads up to the
                // first null.
                IntPtr ansiStr = Marshal.AllocHGlobal(256);
                getDriverVersion(ansiStr);
                string retVal = Marshal.PtrToStringAnsi(ansiStr);
                // Freeing is safe to do here because PtrToStringAnsi has already copied the text
                // into a new managed string.
                Marshal.FreeHGlobal(ansiStr);
                return retVal;
            }

            public string getMemoryDedicated()
            {
                IntPtr ansiStr = Marshal.AllocHGlobal(256);
                // This import returns an int, but only the text written into the buffer reaches
                // the caller.
                getMemoryDedicated(ansiStr);
                string retVal = Marshal.PtrToStringAnsi(ansiStr);
                Marshal.FreeHGlobal(ansiStr);
                return retVal;
            }

            public string getMemoryAvailable()
            {
                IntPtr ansiStr = Marshal.AllocHGlobal(256);
                getMemoryAvailable(ansiStr);
                string retVal = Marshal.PtrToStringAnsi(ansiStr);
                Marshal.FreeHGlobal(ansiStr);
                return retVal;
            }

            public string getCurrentGPUTemperature()
            {
                IntPtr ansiStr = Marshal.AllocHGlobal(256);
                getCurrentGPUTemperature(ansiStr);
                string retVal = Marshal.PtrToStringAnsi(ansiStr);
                Marshal.FreeHGlobal(ansiStr);
                return retVal;
            }

            public int deviceCount()
            {
                // Returns the native count directly, with no conversion or validation.
                return getDeviceCount();
            }

            public void Dispose()
            {
                // The native session is torn down first; the flag is set afterwards.
                destroy();
                finalized = true;
            }
        }

        /// <summary>
        /// Mirrors the NVIDIA class method for method, but every import binds to
        /// DUMMY_GPU_INFO.dll, so the two classes load separate libraries.
        /// </summary>
        private class DummyGPUInfo : IGPUInfo, IDisposable
        {
            [DllImport("DUMMY_GPU_INFO.dll")]
            private static extern int initialize();

            [DllImport("DUMMY_GPU_INFO.dll")]
            private static extern void destroy();

            [DllImport("DUMMY_GPU_INFO.dll")]
            private static extern void updateStats();

            [DllImport("DUMMY_GPU_INFO.dll")]
            private static extern void getDriverVersion(IntPtr ansiStr);

            [DllImport("DUMMY_GPU_INFO.dll")]
            private static extern int getMemoryDedicated(IntPtr ansiStr);

            [DllImport("DUMMY_GPU_INFO.dll")]
            private static extern void getMemoryAvailable(IntPtr ansiStr);

            [DllImport("DUMMY_GPU_INFO.dll")]
            private static extern void getCurrentGPUTemperature(IntPtr ansiStr);

            [DllImport("DUMMY_GPU_INFO.dll")]
            private static extern int getDeviceCount();

            /// <summary>
            /// Plays the same role as in the NVIDIA class, suppressing destroy in the finalizer
            /// after Dispose.
            /// </summary>
            bool finalized = false;

            public DummyGPUInfo()
            {
                initialize();
            }

            ~DummyGPUInfo()
            {
                if(!finalized)
                {
                    Dispose();
                }
            }

            public void update()
            {
                updateStats();
            }

            public string getDriverVersion()
            {
                // Uses the same 256-byte buffer contract as the NVIDIA getters.
                IntPtr ansiStr = Marshal.AllocHGlobal(256);
                getDriverVersion(ansiStr);
                string retVal = Marshal.PtrToStringAnsi(ansiStr);
                Marshal.FreeHGlobal(ansiStr);
                return retVal;
            }

            public string getMemoryDedicated()
            {
                IntPtr ansiStr = Marshal.AllocHGlobal(256);
                getMemoryDedicated(ansiStr);
                string retVal = Marshal.PtrToStringAnsi(ansiStr);
                Marshal.FreeHGlobal(ansiStr);
                return retVal;
            }

            public string getMemoryAvailable()
            {
                IntPtr ansiStr = Marshal.AllocHGlobal(256);
                getMemoryAvailable(ansiStr);
                string retVal = Marshal.PtrToStringAnsi(ansiStr);
                Marshal.FreeHGlobal(ansiStr);
                return retVal;
            }

            public string getCurrentGPUTemperature()
            {
                IntPtr ansiStr = Marshal.AllocHGlobal(256);
                getCurrentGPUTemperature(ansiStr);
                string retVal = Marshal.PtrToStringAnsi(ansiStr);
                Marshal.FreeHGlobal(ansiStr);
                return retVal;
            }

            public int deviceCount()
            {
                return getDeviceCount();
            }

            public void Dispose()
            {
                // Ends this class's native session.
                destroy();
                finalized = true;
            }
        }
    }
}
