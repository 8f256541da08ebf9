namespace ICSharpCode.SharpZipLib.Core;

/// <summary>
/// Delegate invoked during processing of a file or directory
/// </summary>
/// <param name="sender">The sender of this event.</param>
/// <param name="e">The event arguments.</param>
public delegate void ProgressHandler(object sender, ProgressEventArgs e);
