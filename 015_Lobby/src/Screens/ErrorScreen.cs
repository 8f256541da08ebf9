/// <summary>
/// A hardware or start-up error that stops the terminal, with its reason as title.
/// </summary>
public class ErrorScreen : GameTerminalScreen<ErrorScreen>
{
    public void ActivateAsHardwareError(string message, string reason)
    {
        SetTitle(reason);
        SetMessage(message);
        Activate();
    }

    public void OnOfflineCashoutSucceeded()
    {
        Disable();
    }
}
