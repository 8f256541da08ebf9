namespace ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Identifies how file system entries should be updated in a zip file.
/// </summary>
public enum FileUpdateMode
{
    /// <summary>
    /// Perform standard safe updating using a temporary file.
    /// This is the default.
    /// </summary>
    Safe = 0,

    /// <summary>
    /// Perform direct updates possibly leaving the zip file corrupted in the advent of an error.
    /// </summary>
    Direct = 1
}
