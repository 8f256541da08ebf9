using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An alert window shown over the game, pausing it if asked.
/// </summary>
public class AlertPopupEditor : Singleton<AlertPopupEditor>
{
    public enum EAlertType
    {
        INFO,
        WARNING,
        ERROR
    }

    public Text message;

    public void Show(EAlertType type, string text, bool pauseGame)
    {
        message.text = type + ": " + text;
        gameObject.SetActive(true);
        if (pauseGame)
            Time.timeScale = 0;
    }
}
