/*
 * Pairs a start and end Index and resolves them against a sequence length into an offset and
 * count, which RuntimeHelpers.GetSubArray uses to copy an array slice.
 */
namespace System
{
    /// <summary>
    /// A range start..end of a sequence, for the C# range syntax that .NET Framework 4.8 lacks.
    /// </summary>
    internal readonly struct Range
    {
        public Index Start { get; }

        public Index End { get; }

        public Range(Index start, Index end)
        {
            Start = start;
            End = end;
        }

        public static Range All => new Range(Index.Start, Index.End);

        public static Range StartAt(Index start) => new Range(start, Index.End);

        public static Range EndAt(Index end) => new Range(Index.Start, end);

        public (int Offset, int Length) GetOffsetAndLength(int length)
        {
            int start = Start.GetOffset(length);
            int end = End.GetOffset(length);
            // The unsigned casts also reject negative offsets: for length 5, ^7..^0 gives start
            // -2, which as a uint is larger than end 5, so it throws.
            if ((uint)end > (uint)length || (uint)start > (uint)end) throw new ArgumentOutOfRangeException("length");
            return (start, end - start);
        }
    }
}
