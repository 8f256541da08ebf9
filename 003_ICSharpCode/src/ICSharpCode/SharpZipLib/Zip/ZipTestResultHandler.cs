namespace ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Delegate for reporting on the progress of zip file testing.
/// </summary>
public delegate void ZipTestResultHandler(TestStatus status, string message);
