using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The operator menu: its panels list the event logs, the recalled plays and the games to enable;
/// a warning from the cabinet is shown on it.
/// </summary>
public class OperatorMenuScreen : GameTerminalScreen<OperatorMenuScreen>
{
    public static OperatorMenuScreen OperatorMenu { get; private set; }

    public Text warning;
    [SerializeField] private AudioSource audioSource;
    public AudioClip buttonSound;

    private void Awake()
    {
        OperatorMenu = this;
    }

    public static void playBtnSound()
    {
        if (OperatorMenu != null)
            OperatorMenu.audioSource.PlayOneShot(OperatorMenu.buttonSound);
    }

    public void SetNewWarning(string text)
    {
        warning.text = text;
    }
}
