using System.Collections.Generic;

/// <summary>
/// Lets a KeyValuePair be deconstructed, (key, value) = pair, as .NET Framework 4.8 doesn't.
/// </summary>
public static class KeyValuePairExtensions
{
    public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
    {
        key = pair.Key;
        value = pair.Value;
    }
}
