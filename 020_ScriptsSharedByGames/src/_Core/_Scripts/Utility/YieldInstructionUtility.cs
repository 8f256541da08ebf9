/*
 * Gives coroutines what to yield: null to wait one frame, or a timed wait built by
 * WaitForSecondsCustom.
 */
using UnityEngine;

namespace _Core._Scripts.Utility
{
    public static class YieldInstructionUtility
    {
        /// <summary>
        /// Yielded, waits one frame.
        /// </summary>
        public static object WaitForUpdate => null;

        public static CustomYieldInstruction RequestWaitForSeconds(float seconds, bool unscaledTime = false, bool scaledDeltaTime = false)
        {
            // Both flags are handed to Get, which ignores them, so every wait here counts
            // Time.time seconds.
            return WaitForSecondsCustom.Get(seconds, unscaledTime, scaledDeltaTime);
        }
    }
}
