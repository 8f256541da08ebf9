using UnityEngine.UI;

/// <summary>
/// Announces a new quarter with the titles the server sent.
/// </summary>
public class OpenQuarterScreen : GameTerminalScreen<OpenQuarterScreen>
{
    public Text gameTitles;

    public void SetGameTitles(string[] titles)
    {
        gameTitles.text = string.Join("\n", titles);
    }
}
