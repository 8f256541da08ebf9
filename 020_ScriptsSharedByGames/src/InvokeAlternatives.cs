using System;
using System.Collections;
using _Core._Scripts.Utility;
using UnityEngine;

/// <summary>
/// MonoBehaviour.Invoke with an action instead of a method name.
/// </summary>
public static class InvokeAlternatives
{
    /// <summary>
    /// Calls the action once, delay seconds from now, in a coroutine of host; it does not run if
    /// host stops its coroutines or is destroyed first.
    /// </summary>
    public static Coroutine Invoke(MonoBehaviour host, float delay, Action action, bool unscaledTime = false)
    {
        return host.StartCoroutine(Delayed(delay, action, unscaledTime));
    }

    private static IEnumerator Delayed(float delay, Action action, bool unscaledTime)
    {
        yield return WaitForSecondsCustom.Get(delay, unscaledTime);
        action();
    }
}
