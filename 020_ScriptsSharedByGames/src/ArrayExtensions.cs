/// <summary>
/// Picks from arrays.
/// </summary>
public static class ArrayExtensions
{
    private static readonly System.Random rng = new System.Random();

    /// <summary>
    /// A random element; default for a null or empty array.
    /// </summary>
    public static T GetRandom<T>(this T[] array)
    {
        if (array == null || array.Length == 0)
            return default;
        return array[rng.Next(array.Length)];
    }
}
