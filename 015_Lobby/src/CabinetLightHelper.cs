/*
 * Static color math for light output: quantizing to 8-bit steps, blend modes that write the result
 * into the first argument by reference, and an HSV adjustment of brightness, contrast and hue.
 */
using System;
using UnityEngine;

public static class CabinetLightHelper
{
    private const float resolution = 255f;
    private const float mult = 1f / resolution;

    /// <summary>
    /// Snaps each RGB channel to the nearest of 256 levels, so 0.5 × 255 = 127.5 rounds to 128,
    /// giving about 0.502. Alpha is untouched.
    /// </summary>
    public static void RemapColor(ref Color color)
    {
        int r = Mathf.RoundToInt(color.r * resolution);
        color.r = r * mult;

        int g = Mathf.RoundToInt(color.g * resolution);
        color.g = g * mult;

        int b = Mathf.RoundToInt(color.b * resolution);
        color.b = b * mult;
    }

    public static void Add(ref Color a, ref Color b)
    {
        a += b;
    }

    public static void Multiply(ref Color a, ref Color b)
    {
        a *= b;
    }

    public static void Screen(ref Color a, ref Color b)
    {
        // Screen blend of 1 - (1-a)(1-b) per channel, alpha included, so 0.5 and 0.5 give 0.75.
        a = Color.white - (Color.white - a) * (Color.white - b);
    }

    public static void Average(ref Color a, ref Color b)
    {
        a = (a + b) * 0.5f;
    }

    public static Color ApplyContrastBrightnessHue(float brightness, float contrast, float contrastPivot, float hue,
        Color value)
    {
        Color.RGBToHSV(value, out var h, out var s, out var v);

        //brightness
        float delta = v - contrastPivot;
        // Values move away from contrastPivot in proportion to their distance. For example, v 0.7,
        // pivot 0.5 and contrast 0.5 give 0.8, and brightness 0.1 then gives 0.88 before clamping.
        float contrastDelta = Math.Abs(delta) * contrast;
        v = v + contrastDelta * Math.Sign(delta);
        v = v * (1 + brightness);

        v = Mathf.Clamp01(v);

        //hue
        h = h + hue;
        // Wraps hue into 0..1 even when the shift makes it negative, so -0.25 becomes 0.75.
        h = h - Mathf.Floor(h); //h %= 1

        return Color.HSVToRGB(h, s, v);
    }
}
