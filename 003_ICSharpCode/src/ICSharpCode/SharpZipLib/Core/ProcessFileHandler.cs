namespace ICSharpCode.SharpZipLib.Core;

/// <summary>
/// Delegate invoked before file processing starts.
/// </summary>
/// <param name="sender">The sender of the event.</param>
/// <param name="e">The event arguments.</param>
public delegate void ProcessFileHandler(object sender, ScanEventArgs e);
