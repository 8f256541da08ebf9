/*
 * Shows a blocking native Windows message box owned by the calling thread's active window.
 */
using System;
using System.Runtime.InteropServices;

namespace com.telbeno.utils
{
    public static class NativeWinAlert
    {
        [DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
        private static extern IntPtr GetActiveWindow();

        [DllImport("user32.dll", EntryPoint = "MessageBox", SetLastError = true)]
        private static extern int MessageBox(IntPtr hwnd, String lpText, String lpCaption, uint uType);

        public static IntPtr GetWindowHandle()
        {
            return GetActiveWindow();
        }

        public static void ShowMessage(string text, string caption)
        {
            try
            {
                // With no active window the handle is zero and the box has no owner; any
                // exception, such as user32 being unavailable, is swallowed.
                MessageBox(GetWindowHandle(), text, caption, 0x00000010);
            }
            catch (Exception)
            {
            }
        }
    }
}
