using System;
using com.telbeno.cabinet;
using com.telbeno.cabinet.context;
using UnityEngine.UI;

/// <summary>
/// The jackpot lock: shown while the cabinet holds a jackpot; the attendant confirms it once the
/// doors are shut (with a drop, the confirm finishes it).
/// </summary>
public class JackpotScreen : GameTerminalScreen<JackpotScreen>
{
    public Button confirmButton;

    public event Action onJackpotScreenOpen;
    public event Action onJackpotScreenClose;

    public void JackpotRoutineWithDrop()
    {
        Cabinet.status.jackpotScreenOpened = true;
        hardwareControl.contextEnter(ControlContext.JACKPOT);
        Activate();
        onJackpotScreenOpen?.Invoke();
    }

    public void ForceJackpotFinishWithDrop()
    {
        OnConfirmClick();
    }

    public void EnableConfirmButton(bool enable)
    {
        confirmButton.interactable = enable;
    }

    public void OnConfirmClick()
    {
        endJackpot();
    }

    public void endJackpot()
    {
        if (!IsActive) return;
        Cabinet.status.jackpotScreenOpened = false;
        hardwareControl.contextExit(ControlContext.JACKPOT);
        Disable();
        onJackpotScreenClose?.Invoke();
    }
}
