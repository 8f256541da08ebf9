using System;
using System.Collections;
using UnityEngine;

namespace _Core._Scripts.Utility
{
    /// <summary>
    /// A routine that runs normalised time from 0 to 1 over a duration, one step a frame, and
    /// hands each step (after the interpolator) to its callback; the last step is exactly 1.
    /// speed may change while it runs: 0 holds it, 1 is normal. Looping, it starts over at 1 and
    /// never completes.
    /// </summary>
    public sealed class AnimRoutine : IEnumerator
    {
        private readonly IEnumerator steps;

        public float speed;

        public AnimRoutine(float duration, float delay, bool loop, float speed, Interpolator interpolator, Action<float, float> onStep, Action onComplete)
        {
            this.speed = speed;
            steps = Run(duration, delay, loop, interpolator, onStep, onComplete);
        }

        public object Current => steps.Current;

        public bool MoveNext() => steps.MoveNext();

        public void Reset()
        {
        }

        private IEnumerator Run(float duration, float delay, bool loop, Interpolator interpolator, Action<float, float> onStep, Action onComplete)
        {
            if (delay > 0f)
                yield return WaitForSecondsCustom.Get(delay);
            do
            {
                float elapsed = 0f;
                while (true)
                {
                    float t = duration > 0f ? Math.Min(1f, elapsed / duration) : 1f;
                    onStep(t, interpolator != null ? interpolator.Evaluate(t) : t);
                    if (t >= 1f)
                        break;
                    yield return null;
                    elapsed += Time.deltaTime * speed;
                }
            } while (loop);
            onComplete?.Invoke();
        }
    }
}
