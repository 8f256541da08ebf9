using com.telbeno.cabinet.context;
using com.telbeno.common.log;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the terminal's screens: a screen is shown while its object is active.
/// </summary>
public abstract class GameTerminalScreen<T> : MonoBehaviour
{
    protected readonly ILog logger = LoggerFactory.getLogger(typeof(T));

    public Text title;
    public Text status;

    protected GameTerminal gameTerminal => GameTerminal.Instance;

    protected HardwareControl hardwareControl => GameTerminal.Instance.hardwareControl;

    protected AbstractGameController gameController => AbstractGameController.Instance;

    public bool IsActive => gameObject.activeSelf;

    public virtual void Activate()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Shown above whatever is on screen.
    /// </summary>
    public virtual void ActivateOverlay()
    {
        gameObject.SetActive(true);
    }

    public virtual void Disable()
    {
        gameObject.SetActive(false);
    }

    public virtual void SetMessage(string message)
    {
        status.text = message;
    }

    public void SetTitle(string text)
    {
        title.text = text;
    }
}
