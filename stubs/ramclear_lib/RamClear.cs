// Stands in for the RAM-clear library that clears the cabinet's battery-backed memory device, absent here.
using System;

namespace ramclear_lib
{
    public static class RamClear
    {
        /// <summary>
        /// This machine has no battery-backed memory to clear; the request is only reported.
        /// </summary>
        public static void PerformFullRamClear()
        {
            Console.WriteLine("RamClear: full RAM clear requested (no memory device on this machine)");
        }
    }
}
