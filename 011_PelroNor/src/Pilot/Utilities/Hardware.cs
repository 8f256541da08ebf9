/*
 * Managed mirrors of Win32 structures and enums, kept in one static class so they are reached as
 * Hardware.X. Sequential layout keeps each struct's fields in declaration order to match the
 * native definitions when marshalled, so fields must not be reordered, added or removed.
 */
using System;
using System.Runtime.InteropServices;

namespace Pilot.Utilities
{
    /// <summary>
    /// Win32 structures and enumerations used with CreateProcessAsUser and DuplicateTokenEx.
    /// </summary>
    public static class Hardware
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct SECURITY_ATTRIBUTES
        {
            /// <summary>
            /// Win32 expects this to hold the structure's size in bytes, such as Marshal.SizeOf of
            /// this struct.
            /// </summary>
            public uint nLength;
            public IntPtr lpSecurityDescriptor;
            public bool bInheritHandle;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct STARTUPINFO
        {
            /// <summary>
            /// Set cb to this structure's size in bytes before a call, as Win32 requires.
            /// </summary>
            public uint cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public uint dwX;
            public uint dwY;
            public uint dwXSize;
            public uint dwYSize;
            public uint dwXCountChars;
            public uint dwYCountChars;
            public uint dwFillAttribute;
            public uint dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public uint dwProcessId;
            public uint dwThreadId;
        }

        public enum SECURITY_IMPERSONATION_LEVEL
        {
            SecurityAnonymous,
            SecurityIdentification,
            SecurityImpersonation,
            SecurityDelegation
        }

        public enum TOKEN_TYPE
        {
            /// <summary>
            /// Explicit 1 because the native TOKEN_TYPE starts at 1, while the impersonation levels
            /// above start at 0 like theirs.
            /// </summary>
            TokenPrimary = 1,
            TokenImpersonation
        }
    }
}
