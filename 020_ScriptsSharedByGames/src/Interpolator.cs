/*
 * Turns an animation's normalised time into its progress. Get wraps either an easing formula or an
 * AnimationCurve in a delegate, and Evaluate calls that delegate. Ease picks one formula per
 * style, and the alias names in EaseStyle share values, so they reach the same case.
 */
using System;
using UnityEngine;

/// <summary>
/// Maps the normalised time of an animation (0..1) onto its progress, by an easing curve or an
/// AnimationCurve.
/// </summary>
public sealed class Interpolator
{
    /// <summary>
    /// The one mapping each instance holds, fixed when it is built.
    /// </summary>
    private readonly Func<float, float> function;

    private Interpolator(Func<float, float> function)
    {
        this.function = function;
    }

    public float Evaluate(float t)
    {
        return function(t);
    }

    public static Interpolator Get(EaseStyle style)
    {
        // The lambda captures style, so Ease's switch runs on every Evaluate call.
        return new Interpolator(t => Ease(style, t));
    }

    public static Interpolator Get(AnimationCurve curve)
    {
        // The curve object is read at each Evaluate, so later edits to its keys change the
        // progress this returns.
        return new Interpolator(curve.Evaluate);
    }

    /// <summary>
    /// Every curve gives 0 at 0 and 1 at 1; In curves start slow, Out curves end slow, InOut
    /// curves do both and pass 0.5 at 0.5.
    /// </summary>
    public static float Ease(EaseStyle style, float t)
    {
        switch (style)
        {
            case EaseStyle.QuadIn: return t * t;
            case EaseStyle.QuadOut: return 1f - (1f - t) * (1f - t);
            // At t = 0.25 this gives 2 × 0.0625 = 0.125; at t = 0.75 it gives 1 − 0.5² / 2 =
            // 0.875, the mirror image about 0.5.
            case EaseStyle.QuadInOut: return t < 0.5f ? 2f * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 2) / 2f;
            case EaseStyle.CubicIn: return t * t * t;
            case EaseStyle.CubicOut: return 1f - (float)Math.Pow(1f - t, 3);
            case EaseStyle.CubicInOut: return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
            case EaseStyle.QuintIn: return (float)Math.Pow(t, 5);
            case EaseStyle.QuintOut: return 1f - (float)Math.Pow(1f - t, 5);
            case EaseStyle.QuintInOut: return t < 0.5f ? 16f * (float)Math.Pow(t, 5) : 1f - (float)Math.Pow(-2f * t + 2f, 5) / 2f;
            case EaseStyle.SineIn: return 1f - (float)Math.Cos(t * Math.PI / 2);
            case EaseStyle.SineOut: return (float)Math.Sin(t * Math.PI / 2);
            case EaseStyle.SineInOut: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
            // 2^(−10) at t = 0 is about 0.001, not 0, so t <= 0 is pinned to 0; ExpoOut pins t >=
            // 1 to 1 for the same reason.
            case EaseStyle.ExpoIn: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
            case EaseStyle.ExpoOut: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
            case EaseStyle.ExpoInOut:
                // Both halves miss the ends by about 0.0005, so 0 and 1 are returned exactly here.
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
            case EaseStyle.CircleIn: return 1f - (float)Math.Sqrt(1f - t * t);
            case EaseStyle.CircleOut: return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
            case EaseStyle.CircleInOut:
                return t < 0.5f ? (1f - (float)Math.Sqrt(1f - 4f * t * t)) / 2f : ((float)Math.Sqrt(1f - (float)Math.Pow(-2f * t + 2f, 2)) + 1f) / 2f;
            // Linear, and any value not listed above, returns t unchanged.
            default: return t;
        }
    }
}
