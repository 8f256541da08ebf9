using ICSharpCode.SharpZipLib.Checksum;

namespace ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Operation to perform.
/// </summary>
public enum TestOperation
{
    /// <summary>
    /// Testing is about to begin.
    /// </summary>
    Initialising,

    /// <summary>
    /// Examining the status of an entry prior to testing.
    /// </summary>
    EntryHeader,

    /// <summary>
    /// Testing data in an entry.
    /// </summary>
    EntryData,

    /// <summary>
    /// An individual entry has been tested.
    /// </summary>
    EntryComplete,

    /// <summary>
    /// Testing miscellaneous data.
    /// </summary>
    MiscellaneousTests,

    /// <summary>
    /// Testing is complete
    /// </summary>
    Complete
}
