using UnityEngine.UI;

/// <summary>
/// Small texts over the game, such as the deck, form and ticket of the play in the top left corner.
/// </summary>
public class OverlayMiscScreen : GameTerminalScreen<OverlayMiscScreen>
{
    public Text topLeftInfo;

    public void DisplayTopLeftInfo(string text)
    {
        topLeftInfo.text = text;
    }
}
