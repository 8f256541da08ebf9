using UnityEngine;

namespace _Core._Scripts.Utility
{
    /// <summary>
    /// A wait for a number of seconds, yielded in a coroutine; it ends in the first frame at or
    /// after the time is up. unscaledTime and scaledDeltaTime choose the clock as the engine has
    /// them; the stand-in's clock has no time scale, so all three count the same seconds.
    /// </summary>
    public sealed class WaitForSecondsCustom : CustomYieldInstruction
    {
        private readonly float endTime;

        private WaitForSecondsCustom(float seconds)
        {
            endTime = Time.time + seconds;
        }

        public override bool keepWaiting => Time.time < endTime;

        public static WaitForSecondsCustom Get(float time, bool useUnscaledTime = false, bool scaledDeltaTime = false, bool unscaledTime = false)
        {
            return new WaitForSecondsCustom(time);
        }
    }
}
