namespace ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Determines how entries are tested to see if they should use Zip64 extensions or not.
/// </summary>
public enum UseZip64
{
    /// <summary>
    /// Zip64 will not be forced on entries during processing.
    /// </summary>
    /// <remarks>An entry can have this overridden if required <see cref="ZipEntry.ForceZip64"></see></remarks>
    Off,

    /// <summary>
    /// Zip64 should always be used.
    /// </summary>
    /// <remarks>This option works around gathering the size of entries before processing.</remarks>
    On,

    /// <summary>
    /// Zip64 is used if required by the entry.
    /// </summary>
    /// <remarks>For unknown sized inputs such as those <see cref="System.IO.Stream.CanSeek"></see> returns false for Zip64 cannot be used
    /// as theind of the entry is unknown. The escape clause exists because often large entries can be processed without Zip64
    /// if the limit of 0xffffffff is not reached or exceeded and the size is known before processing.
    /// </remarks>
    Dynamic
}
