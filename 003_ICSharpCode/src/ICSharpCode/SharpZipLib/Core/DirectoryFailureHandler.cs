namespace ICSharpCode.SharpZipLib.Core;

/// <summary>
/// Delegate invoked when a directory failure is detected by a <see cref="FileSystemScanner"/>.
/// </summary>
/// <param name="sender">The source of the event.</param>
/// <param name="e">The event arguments.</param>
public delegate void DirectoryFailureHandler(object sender, ScanFailureEventArgs e);
