using System;

namespace Bradatec.LibQLed
{
    /// <summary>Native getter of the pattern at index on an adapter (qlcGetAutoPattern, qlcGetFlashPattern).</summary>
    internal delegate int PatternGetter(IntPtr device, int index, out IntPtr pattern);

    /// <summary>
    /// Gives the patterns of one playback engine of an adapter by index. Count is null when the
    /// adapter does not tell how many there are; the native getter then decides which index exists.
    /// </summary>
    public class PatternHandler
    {
        private readonly IntPtr _device;
        private readonly PatternGetter _getter;

        public int? Count { get; private set; }

        internal PatternHandler(IntPtr device, int? count, PatternGetter getter)
        {
            _device = device;
            Count = count;
            _getter = getter;
        }

        public Pattern this[int index]
        {
            get
            {
                if (index < 0 || (Count.HasValue && index >= Count.Value))
                    throw new ArgumentOutOfRangeException("index");

                IntPtr pattern;
                int result = _getter(_device, index, out pattern);
                if (LibQLedResult.IsError(result))
                    throw new LedLibraryException(result);
                return new Pattern(pattern, _device, false);
            }
        }
    }
}
