using System;
using com.telbeno.cabinet;
using UnityEngine.UI;

/// <summary>
/// Warns of the automatic cash-out of an idle lobby with credit: in its last seconds it counts
/// down what is left of the cabinet's auto cash-out time after the idle time it is given.
/// </summary>
public class AutoCashoutScreen : GameTerminalScreen<AutoCashoutScreen>
{
    public float warningSeconds = 10f;
    public Text countdown;

    public void SetCashoutTime(float idleTime)
    {
        float left = Cabinet.model.autocashoutTimer - idleTime;
        if (idleTime <= 0 || left > warningSeconds)
        {
            if (IsActive)
                Disable();
            return;
        }
        countdown.text = Math.Ceiling(Math.Max(left, 0)).ToString();
        if (!IsActive)
            Activate();
    }
}
