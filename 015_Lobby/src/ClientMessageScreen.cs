/*
 * Forwards each incoming notification to its own ClientMessage, which shows itself for a fixed
 * time. It also passes help requests and image-of-the-day settings through, and opens the image of
 * the day when credits rise from zero.
 */
using UnityEngine;
using com.telbeno.cabinet;

public class ClientMessageScreen : GameTerminalScreen<ClientMessageScreen>
{
    [Header("Notification References")]
    [SerializeField] private ClientMessage jackpotMessage;
    [SerializeField] private ClientMessage EBDMessage;
    [SerializeField] private ClientMessage EBDImminentMessage;
    [SerializeField] private ClientMessage bigWinMessage;
    [SerializeField] private ClientMessage newDeckMessage;
    [SerializeField] private ClientMessage imageofDayMessage;

    [Header("Image of the day")]
    [SerializeField] private ImageOfTheDay imageOfTheDay;

    /// <summary>
    /// Credits seen on the previous CheckImageOfDay call; it starts at 0, so the first call with
    /// positive credits counts as a rise.
    /// </summary>
    private int lastCredits;

    public void ReceivedJackpotMessage()
    {
        jackpotMessage.Activate();
    }

    public void ReceivedEBDMessage()
    {
        EBDMessage.Activate();
    }

    public void ReceivedEBDImminentMessage()
    {
        EBDImminentMessage.Activate();
    }

    public void ReceivedbigWinMessage()
    {
        bigWinMessage.Activate();
    }

    public void ReceivednewDeckMessage()
    {
        newDeckMessage.Activate();
    }

    public void ReceivedImageofDayMessage()
    {
        imageofDayMessage.Activate();
    }

    public void RequestHelp()
    {
        CabinetHelpers.requestHelp();
    }

    public void SetImageOfTheDay(bool enabled, string url)
    {
        imageOfTheDay.SetImageEnabled(enabled);
        imageOfTheDay.SetImage(url);
    }

    public void CheckImageOfDay(int currentCredits)
    {
        // Fires only on a rise from exactly zero: 0 to 500 activates, 500 to 300 does not, and 300
        // to 0 followed by 0 to 100 activates again.
        if (lastCredits == 0 && currentCredits > 0)
        {
            imageOfTheDay.Activate();
        }

        lastCredits = currentCredits;
    }
}
