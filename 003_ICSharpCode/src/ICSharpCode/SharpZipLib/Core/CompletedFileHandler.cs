namespace ICSharpCode.SharpZipLib.Core;

/// <summary>
/// Delegate invoked after a file has been processed by <see cref="FileSystemScanner"/>.
/// </summary>
/// <param name="sender">The source of the event.</param>
/// <param name="e">The event arguments.</param>
public delegate void CompletedFileHandler(object sender, ScanEventArgs e);
