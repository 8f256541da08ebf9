namespace System
{
    /// <summary>
    /// An index from the start, or from the end (^n), of a sequence: what the C# index and range
    /// syntax needs and .NET Framework 4.8 lacks.
    /// </summary>
    internal readonly struct Index
    {
        private readonly int value;

        public Index(int value, bool fromEnd = false)
        {
            if (value < 0) throw new ArgumentOutOfRangeException(nameof(value));
            this.value = fromEnd ? ~value : value;
        }

        public static Index Start => new Index(0);

        public static Index End => new Index(0, true);

        public bool IsFromEnd => value < 0;

        public int Value => value < 0 ? ~value : value;

        public int GetOffset(int length) => IsFromEnd ? length - Value : Value;

        public static implicit operator Index(int value) => new Index(value);
    }
}
