/*
 * Fades a rendering Volume's weight to a target value with a quint ease-out. The fade runs as a
 * coroutine on the given host, so the caller can yield on it or stop it.
 */
using System.Collections;
using QuavoVia.Easing;
using UnityEngine;
using UnityEngine.Rendering;

// ReSharper disable once CheckNamespace
public static class VolumeExtensionMethods 
{
    public static Coroutine FadeTo(this Volume volume, MonoBehaviour host, float to, float duration = 1f) 
    {
        return host.StartCoroutine(Fade());

        IEnumerator Fade()
        {
            // The start value is read when the coroutine begins, not when FadeTo is called.
            var from = volume.weight;

            yield return CoroutineUtility.FloatRoutine(from, to, duration, EaseStyle.QuintEaseOut, onUpdate: (onUpdate) =>
            {
                volume.weight = onUpdate.value;
            });
        }
    }
}
