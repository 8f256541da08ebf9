namespace ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// The possible values of <see cref="ZipEntry.CompressionMethod"></see>
/// </summary>
public enum CompressionMethod
{
    /// <summary>
    /// Stored - The entry is stored (no compression)
    /// </summary>
    Stored = 0,

    /// <summary>
    /// Deflated - The entry is Deflated
    /// </summary>
    Deflated = 8,

    /// <summary>
    /// Deflated using Deflate64(tm)
    /// </summary>
    Deflate64 = 9,

    /// <summary>
    /// The entry was compressed using BZip2
    /// </summary>
    BZip2 = 12,

    /// <summary>
    /// The entry was compressed using LZMA.
    /// Microsoft use this format inside at least .cab files.
    /// </summary>
    LZMA = 14,

    /// <summary>
    /// The entry was compressed using PPMd+.
    /// Microsoft use this format inside at least .cab files.
    /// </summary>
    PPMd = 98,

    /// <summary>
    /// Not currently in use - WinZip AES encryption used
    /// </summary>
    WinZipAES = 99
}
