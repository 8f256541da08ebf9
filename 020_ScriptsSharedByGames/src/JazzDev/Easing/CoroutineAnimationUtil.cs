using System;
using System.Collections;
using UnityEngine;

namespace JazzDev.Easing
{
    public static class CoroutineAnimationUtil
    {
        /// <summary>
        /// A fall with a bounce: from target + startOffset to target at speed × globalSpeed units a
        /// second along fallEase, then onLanded; then a bounce past the target and back of the given
        /// amplitude (units) and frequency (bounces a second), dying away at decay (per second)
        /// and along overshootEase, for overshootDuration / globalSpeed seconds, then
        /// onComplete. onUpdate gets each frame's position and its change since the last frame.
        /// </summary>
        public static IEnumerator OvershootMovement(Vector3 startOffset, Vector3 target, float globalSpeed, float speed, float amplitude, float frequency, float decay, float overshootDuration, EaseStyle fallEase, EaseStyle overshootEase, Action<Vector3, Vector3> onUpdate, Action onLanded, Action onComplete)
        {
            Vector3 start = target + startOffset;
            Vector3 last = start;
            float distance = (float)Math.Sqrt(startOffset.x * startOffset.x + startOffset.y * startOffset.y + startOffset.z * startOffset.z);
            float fallTime = speed * globalSpeed > 0f ? distance / (speed * globalSpeed) : 0f;

            for (float elapsed = 0f; ; elapsed += Time.deltaTime)
            {
                float t = fallTime > 0f ? Math.Min(1f, elapsed / fallTime) : 1f;
                Vector3 position = Vector3.LerpUnclamped(start, target, Interpolator.Ease(fallEase, t));
                onUpdate?.Invoke(position, position - last);
                last = position;
                if (t >= 1f)
                    break;
                yield return null;
            }
            onLanded?.Invoke();

            Vector3 direction = distance > 0f ? startOffset * (1f / distance) : Vector3.zero;
            float bounceTime = globalSpeed > 0f ? overshootDuration / globalSpeed : 0f;
            for (float elapsed = 0f; elapsed < bounceTime; elapsed += Time.deltaTime)
            {
                yield return null;
                float t = Math.Min(1f, (elapsed + Time.deltaTime) / bounceTime);
                float seconds = t * bounceTime;
                float wave = (float)(Math.Sin(2 * Math.PI * frequency * seconds) * Math.Exp(-decay * seconds));
                Vector3 position = target - direction * (amplitude * wave * (1f - Interpolator.Ease(overshootEase, t)));
                onUpdate?.Invoke(position, position - last);
                last = position;
            }
            onUpdate?.Invoke(target, target - last);
            onComplete?.Invoke();
        }
    }
}
