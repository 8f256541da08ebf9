namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The compiler looks this type up by its full name, so keep the namespace, name and
    /// constructors as they are.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Event |
        AttributeTargets.Field |
        AttributeTargets.GenericParameter |
        AttributeTargets.Parameter |
        AttributeTargets.Property |
        AttributeTargets.ReturnValue,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        // Single byte, for the whole type / method / field / whatever
        public NullableAttribute(byte a)
        {
            NullableFlags = new byte[] { a };
        }

        // Possibly multiple bytes, for the whole type / method / field / whatever
        public NullableAttribute(byte[] a)
        {
            // The array is stored as given, not copied.
            NullableFlags = a;
        }
    }
}
