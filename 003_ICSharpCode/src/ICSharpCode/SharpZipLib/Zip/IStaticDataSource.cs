using System.IO;

namespace ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Represents a source of data that can evaluated multiple times.
/// </summary>
public interface IStaticDataSource
{
    /// <summary>
    /// Get a <see cref="System.IO.Stream">Stream</see> providing data.
    /// </summary>
    /// <returns>Returns a <see cref="System.IO.Stream">stream</see> for use.</returns>
    Stream GetSource();
}
