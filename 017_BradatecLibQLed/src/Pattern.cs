using System;

namespace Bradatec.LibQLed
{
    /// <summary>
    /// A light pattern held by an LED adapter: _handle is the native pattern, _sourceDev the handle
    /// of the adapter it came from, which alone may play, stop or store it.
    /// </summary>
    public class Pattern
    {
        internal IntPtr _handle;
        internal IntPtr _sourceDev;

        /// <summary>
        /// Gets a value indicating whether the pattern was made by the host rather than read from the
        /// adapter's auto or flash engine; only such a pattern can be stored in flash.
        /// </summary>
        public bool IsCustomPattern { get; private set; }

        internal Pattern(IntPtr handle, IntPtr sourceDev, bool isCustomPattern)
        {
            _handle = handle;
            _sourceDev = sourceDev;
            IsCustomPattern = isCustomPattern;
        }
    }
}
