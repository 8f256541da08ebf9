using System.IO;

namespace ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Storage used while an archive is being updated.
/// </summary>
public interface IArchiveStorage
{
    /// <summary>
    /// Get the update mode this storage applies.
    /// </summary>
    FileUpdateMode UpdateMode { get; }

    /// <summary>
    /// Get a stream to write temporary output to.
    /// </summary>
    /// <returns>The temporary output stream.</returns>
    Stream GetTemporaryOutput();

    /// <summary>
    /// Turn the temporary output into the final archive.
    /// </summary>
    /// <returns>A stream on the final archive.</returns>
    Stream ConvertTemporaryToFinal();

    /// <summary>
    /// Make a temporary copy of the given stream.
    /// </summary>
    /// <param name="stream">The stream to copy.</param>
    /// <returns>A stream on the copy.</returns>
    Stream MakeTemporaryCopy(Stream stream);

    /// <summary>
    /// Open the given stream so it can be updated in place.
    /// </summary>
    /// <param name="stream">The stream to open.</param>
    /// <returns>A stream usable for direct updates.</returns>
    Stream OpenForDirectUpdate(Stream stream);

    /// <summary>
    /// Release the resources held by this storage.
    /// </summary>
    void Dispose();
}
