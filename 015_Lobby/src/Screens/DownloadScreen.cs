/// <summary>
/// A screen with no members of its own; GameTerminalScreen supplies all its behaviour.
/// </summary>
public class DownloadScreen : GameTerminalScreen<DownloadScreen>
{
}
