/*
 * Fades a canvas group's alpha in a coroutine on the host MonoBehaviour. FadeInCanvas and
 * FadeOutCanvas are FadeToCanvas with a target of 1 and 0. All three hand back the Coroutine, so a
 * caller can yield on it or stop it through the host.
 */
using System;
using _Core._Scripts.Utility;
using UnityEngine;

namespace QuavoVia.Easing
{
    /// <summary>
    /// Canvas group fades, run on host and yieldable: from the group's alpha now to the target
    /// over the duration, then onComplete.
    /// </summary>
    public static class CanvasGroupExtensions
    {
        public static Coroutine FadeToCanvas(this CanvasGroup canvasGroup, MonoBehaviour host, float duration, float targetAlpha, Interpolator interpolator = null, Action onComplete = null)
        {
            // The start alpha is read once, when the fade is called, and each step maps the
            // progress p onto that span: fading from 0.2 to 1, a p of 0.5 sets the alpha to 0.6.
            float from = canvasGroup.alpha;
            return host.StartCoroutine(new AnimRoutine(duration, 0f, false, 1f, interpolator,
                (t, p) => canvasGroup.alpha = from + (targetAlpha - from) * p, onComplete));
        }

        public static Coroutine FadeInCanvas(this CanvasGroup canvasGroup, MonoBehaviour host, float duration, Interpolator interpolator = null, Action onComplete = null)
        {
            return canvasGroup.FadeToCanvas(host, duration, 1f, interpolator, onComplete);
        }

        public static Coroutine FadeOutCanvas(this CanvasGroup canvasGroup, MonoBehaviour host, float duration, Interpolator interpolator = null, Action onComplete = null)
        {
            return canvasGroup.FadeToCanvas(host, duration, 0f, interpolator, onComplete);
        }
    }
}
