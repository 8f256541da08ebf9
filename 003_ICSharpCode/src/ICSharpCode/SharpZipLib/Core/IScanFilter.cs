namespace ICSharpCode.SharpZipLib.Core;

/// <summary>
/// INameFilter is an interface for matching names
/// </summary>
public interface IScanFilter
{
    /// <summary>
    /// Test a name to see if it 'matches'.
    /// </summary>
    /// <param name="name">The name to test.</param>
    /// <returns>True if the name matches, false otherwise.</returns>
    bool IsMatch(string name);
}
