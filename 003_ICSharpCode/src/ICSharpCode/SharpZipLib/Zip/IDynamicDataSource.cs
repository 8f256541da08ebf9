using System.IO;

namespace ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// A source of data that is resolved per entry.
/// </summary>
public interface IDynamicDataSource
{
    /// <summary>
    /// Get a stream with the data for an entry.
    /// </summary>
    /// <param name="entry">The entry the data is for.</param>
    /// <param name="name">The name of the data to get.</param>
    /// <returns>A stream with the data, or null if none is available.</returns>
    Stream GetSource(ZipEntry entry, string name);
}
