/*
 * Gives Vector3 animation configs a one-call factory, each argument copied into the field of the
 * same name, as the float config does.
 */
using UnityEngine;

namespace _Core._Scripts.Utility
{
    public sealed class AnimRoutineConfigVector3 : AnimRoutineConfig<Vector3>
    {
        /// <summary>
        /// from and to default to the zero vector; the rest default to one second, the scaled
        /// clock, no delay, no loop and speed 1.
        /// </summary>
        public static AnimRoutineConfigVector3 Get(Vector3 from = default, Vector3 to = default, float duration = 1f, EAnimTimeType timeType = EAnimTimeType.Scaled, float delay = 0f, bool loop = false, float speed = 1f)
        {
            return new AnimRoutineConfigVector3 { from = from, to = to, duration = duration, timeType = timeType, delay = delay, loop = loop, speed = speed };
        }
    }
}
