using System;
using _Core._Scripts.Utility;
using UnityEngine;

/// <summary>
/// Animation routines to run with StartCoroutine or to yield: each runs from a start to an end
/// value over a duration on the frame clock and reports every step.
/// </summary>
public static class CoroutineUtility
{
    public static AnimRoutine FloatRoutine(AnimRoutineConfigFloat config, Interpolator interpolator = null, Action<UpdateResult<float>> onUpdate = null, Action onComplete = null)
    {
        return new AnimRoutine(config.duration, config.delay, config.loop, config.speed, interpolator,
            (t, p) => onUpdate?.Invoke(new UpdateResult<float>(config.from + (config.to - config.from) * p, t)), onComplete);
    }

    public static AnimRoutine FloatRoutine(float from, float to, float duration, EaseStyle easeStyle, Action<UpdateResult<float>> onUpdate = null, Action onComplete = null)
    {
        return FloatRoutine(AnimRoutineConfigFloat.Get(from, to, duration), Interpolator.Get(easeStyle), onUpdate, onComplete);
    }

    public static AnimRoutine ColorRoutine(Color from, Color to, float duration, EaseStyle easeStyle, Action<UpdateResult<Color>> onUpdate = null, Action onComplete = null)
    {
        return new AnimRoutine(duration, 0f, false, 1f, Interpolator.Get(easeStyle),
            (t, p) => onUpdate?.Invoke(new UpdateResult<Color>(Color.LerpUnclamped(from, to, p), t)), onComplete);
    }

    /// <summary>
    /// Reports (normalised time, curve value at that time).
    /// </summary>
    public static AnimRoutine CurveRoutine(float duration, AnimationCurve curve, Action<float, float> onUpdate, Action onComplete = null)
    {
        return new AnimRoutine(duration, 0f, false, 1f, Interpolator.Get(curve), onUpdate, onComplete);
    }

    /// <summary>
    /// Without a curve the value is the normalised time itself.
    /// </summary>
    public static AnimRoutine CurveRoutine(float duration, Action<float, float> onUpdate, Action onComplete = null)
    {
        return new AnimRoutine(duration, 0f, false, 1f, null, onUpdate, onComplete);
    }
}
