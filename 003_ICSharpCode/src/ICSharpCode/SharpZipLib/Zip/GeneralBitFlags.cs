using System;

namespace ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Defines general purpose bit flags for <see cref="ZipEntry"/>.
/// </summary>
/// <remarks>Presently only three bits are active.  Bits 5-11 are reserved for internal use by PKZIP.
/// </remarks>
[Flags]
public enum GeneralBitFlags
{
    /// <summary>
    ///		Bit 0 : set if the entry is encrypted.  Clear if not encrypted.
    /// </summary>
    Encrypted = 0x0001,

    /// <summary>
    ///	Bit 1-2 : Used to indicate compression used.
    ///<code>
    ///     0 - The file is stored (no compression)
    ///     1 - Compressed using flags -cxp/-exp
    ///     2 - Compressed using flags -cx/-ex
    ///     3 - Compressed using flags -cn/-en
    ///     4 - Compressed using flags -cs/-es
    ///     5 - Compressed using flags -cs4/-es4
    ///     6 - Compressed using flags -cs6/-es6
    /// </code>
    ///</summary>
    Method = 0x0006,

    /// <summary>
    /// Bit 3: File data sizes are stored in a data descriptor at the end of the local header
    /// </summary>
    /// <remarks>
    ///	<para>
    /// If set crc, compressed and actual sizes are zero in the local header and must be read
    /// from the entry in the central directory.</para>
    /// <para>Note that WinZip 8.1 can create archives that do not follow this
    /// specification.</para>s
    /// </remarks>
    Descriptor = 0x0008,

    /// <summary>
    /// Bit 4 : Reserved for use by PKZIP for enhanced deflating.
    /// </summary>
    ReservedPKware4 = 0x0010,

    /// <summary>
    /// Bit 5: Indicates the file is a compressed patch file.
    /// </summary>
    Patched = 0x0020,

    /// <summary>
    /// Bit 6: Set when encryption uses a strong algorithm or encrypted entry contains an encrypted central directory.  Requires enhanced decryption
    /// </summary>
    StrongEncryption = 0x0040,

    /// <summary>
    /// Bit 7: Currently unused.
    /// </summary>
    Unused7 = 0x0080,

    /// <summary>
    /// Bit 8: Currently unused.
    /// </summary>
    Unused8 = 0x0100,

    /// <summary>
    /// Bit 9: Currently unused.
    /// </summary>
    Unused9 = 0x0200,

    /// <summary>
    /// Bit 10: Currently unused.
    /// </summary>
    Unused10 = 0x0400,

    /// <summary>
    /// Bit 11: Language Encoding flag (EFS).  If set UTF-8 is used for name and comments, otherwise IBM437 codepage.
    /// </summary>
    UnicodeText = 0x0800,

    /// <summary>
    /// Bit 12: Reserved by PKware for enhanced compression
    /// </summary>
    EnhancedCompress = 0x1000,

    /// <summary>
    /// Bit 13: Set if central header contents are encrypted.  Local header contents are never encrypted.
    /// </summary>
    HeaderMasked = 0x2000,

    /// <summary>
    /// Bit 14: Reserved by PKware for alternative streams.
    /// </summary>
    ReservedPkware14 = 0x4000,

    /// <summary>
    /// Bit 15: Reserved by PKware.
    /// </summary>
    ReservedPkware15 = 0x8000
}
