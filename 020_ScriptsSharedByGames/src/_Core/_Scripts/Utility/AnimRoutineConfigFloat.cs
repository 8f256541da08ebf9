/*
 * Gives float animation configs a one-call factory that copies each argument into the field of the
 * same name.
 */
namespace _Core._Scripts.Utility
{
    public sealed class AnimRoutineConfigFloat : AnimRoutineConfig<float>
    {
        /// <summary>
        /// Left out, it runs 0 to 1 over one second on the scaled clock, with no delay, no loop and
        /// speed 1.
        /// </summary>
        public static AnimRoutineConfigFloat Get(float from = 0f, float to = 1f, float duration = 1f, EAnimTimeType timeType = EAnimTimeType.Scaled, float delay = 0f, bool loop = false, float speed = 1f)
        {
            return new AnimRoutineConfigFloat { from = from, to = to, duration = duration, timeType = timeType, delay = delay, loop = loop, speed = speed };
        }
    }
}
