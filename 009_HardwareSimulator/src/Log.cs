/*
 * Writes each message to the console, prefixed with local time to milliseconds.
 */
using System;

namespace HardwareSimulator
{
    static class Log
    {
        public static void info(string message)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + message);
        }
    }
}
