using UnityEngine;

/// <summary>
/// The game's help (paytable and rules) screen.
/// </summary>
public class GameInfoController : MonoBehaviour
{
    public void ToggleHelpScreen(bool show)
    {
        gameObject.SetActive(show);
    }
}
