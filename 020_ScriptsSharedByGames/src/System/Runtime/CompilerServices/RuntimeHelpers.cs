namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The slice of an array that the C# range syntax (array[a..b]) compiles to, which .NET
    /// Framework 4.8 lacks: a new array holding the range's elements.
    /// </summary>
    internal static class RuntimeHelpers
    {
        public static T[] GetSubArray<T>(T[] array, Range range)
        {
            if (array == null) throw new ArgumentNullException(nameof(array));
            (int offset, int length) = range.GetOffsetAndLength(array.Length);
            T[] result = new T[length];
            Array.Copy(array, offset, result, 0, length);
            return result;
        }
    }
}
