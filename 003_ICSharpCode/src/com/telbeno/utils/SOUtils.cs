/*
 * Declares native Windows and helper-DLL entry points and wraps a few of them: restart
 * registration, free memory via wmic, and uptime from a performance counter or the tick count.
 * Most members are raw P/Invoke signatures whose behavior lives in the native libraries, so their
 * parameter types and the enum below must match those libraries exactly.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace com.telbeno.utils
{
    public static class SOUtils
    {
        [DllImport("netprofm.dll", EntryPoint = "GetConnectivity")]
        public static extern int GetConnectivity(IntPtr pConnectivity);

        [DllImport("Wininet.dll", EntryPoint = "InternetGetConnectedState")]
        public static extern bool InternetGetConnectedState(IntPtr lpdwFlags, int dwReserved);

        [DllImport("Kernel32.dll", EntryPoint = "RegisterApplicationRestart")]
        public static extern int RegisterApplicationRestart(
            [MarshalAs(UnmanagedType.LPWStr)] string pwzCommandline,
            int dwFlags);

        #region DDLInvocationWithEnums

        /// <summary>
        /// Passed to the native volume functions as its integer value, so Decibel must stay 0 and
        /// Scalar 1; reordering changes what the DLL receives.
        /// </summary>
        public enum VolumeUnit
        {
            Decibel,
            Scalar
        };

        [DllImport("VolumeDLL.dll", EntryPoint = "GetSystemVolume")]
        public static extern float GetSystemVolume(VolumeUnit vUnit);

        [DllImport("VolumeDLL.dll", EntryPoint = "SetSystemVolume")]
        public static extern void SetSystemVolume(double newVolume, VolumeUnit vUnit);

        #endregion DDLInvocationWithEnums

        [DllImport("ProcessHelperMethods.dll", EntryPoint = "GetSystemMemoryUsage")]
        public static extern long GetSystemMemoryUsage();

        [DllImport("ProcessHelperMethods.dll", EntryPoint = "GetProgramMemoryUsage")]
        public static extern long GetProgramMemoryUsage();

        [DllImport("Kernel32.dll", EntryPoint = "GetTickCount64")]
        private static extern Int64 GetTickCount64();

        public static void restartApplication()
        {
            // Skip(0) keeps every argument, including element 0, the executable path. The parts
            // are joined with single spaces and not quoted, so an argument containing spaces
            // splits into several on restart.
            string args = string.Join(" ", Environment.GetCommandLineArgs().Skip(0));
            RegisterApplicationRestart(args, 0);
        }

        [DllImport("User32.dll", EntryPoint = "GetSystemMetrics")]
        public static extern int GetSystemMetrics(int nIndex);

        [DllImport("User32.dll", EntryPoint = "SetWindowPos")]
        public static extern bool SetWindowPos(IntPtr hwnd, Int32 hWndInsertAfter, Int32 X, Int32 Y, Int32 cx, Int32 cy, Int32 uFlags);

        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("User32.dll", EntryPoint = "GetWindowRect")]
        public static extern bool GetWindowRect(IntPtr hWnd, out SOUtils.RECT lpRect);

        /// <summary>
        /// Sequential layout keeps the four ints in Win32 RECT order for GetWindowRect.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("Kernel32.dll", EntryPoint = "GetLastError")]
        public static extern uint GetLastError();

        public static string? getFreePhysicalMemory()
        {
            Process process = new Process()
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "wmic.exe",
                    Arguments = "OS get FreePhysicalMemory",
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                }
            };
            if (process.Start() == false)
            {
                return "";
            }

            // Output is read only after the process exits. The second line, after wmic's header
            // line, is the value, and fewer than two lines makes the indexing throw.
            process.WaitForExit();
            string output = process.StandardOutput.ReadToEnd();
            string result = output.Split('\n')[1].Trim();
            return result;
        }

        public static float getSystemUptimeInSeconds()
        {
            using (var sysUpTime = new PerformanceCounter("System", "System Up Time"))
            {
                // The first NextValue only primes the counter; the second gives uptime in seconds.
                sysUpTime.NextValue();
                return sysUpTime.NextValue();
            }
        }

        public static long GetUpTime()
        {
            // Milliseconds since system start, as a 64-bit count.
            return GetTickCount64();
        }
    }
}
