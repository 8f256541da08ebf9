using com.telbeno.cabinet;
using com.telbeno.cabinet.events;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The operator menu: its panels list the event logs, the recalled plays and the games to enable;
/// a warning from the cabinet is shown on it. Its exit, or the server's request to leave it, takes
/// the cabinet out of the menu.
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

    private void OnEnable()
    {
        Cabinet.gameEvents.registerCallback(OnGameEvent);
    }

    private void OnDisable()
    {
        Cabinet.gameEvents.unregisterCallback(OnGameEvent);
    }

    private void OnGameEvent(GameEvent gameEvent)
    {
        if (gameEvent.EventType == GameEventType.CABINET_REQUEST_EXIT_OPERATOR)
            OnExitClick();
    }

    public void OnExitClick()
    {
        Cabinet.gameEvents.dispatch<object>(GameEventType.CABINET_EXIT_OPERATOR, null);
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
