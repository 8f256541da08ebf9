using System;
using UnityEngine;

namespace _Core._Scripts.Utility
{
    public static class TransformExtensions
    {
        /// <summary>
        /// Scales the transform from its scale now to target over the config's duration, on host.
        /// onStep gets each step's normalised time and scale.
        /// </summary>
        public static Coroutine ScaleTo(this Transform transform, MonoBehaviour host, AnimRoutineConfigVector3 config, Vector3 target, Interpolator interpolator = null, Action onComplete = null, Action<float, Vector3> onStep = null)
        {
            Vector3 from = transform.localScale;
            return host.StartCoroutine(new AnimRoutine(config.duration, config.delay, config.loop, config.speed, interpolator, (t, p) =>
            {
                transform.localScale = Vector3.LerpUnclamped(from, target, p);
                onStep?.Invoke(t, transform.localScale);
            }, onComplete));
        }
    }
}
