namespace ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Strategy to perform zip testing.
/// </summary>
public enum TestStrategy
{
    /// <summary>
    /// Find the first error only.
    /// </summary>
    FindFirstError,

    /// <summary>
    /// Find all possible errors.
    /// </summary>
    FindAllErrors
}
