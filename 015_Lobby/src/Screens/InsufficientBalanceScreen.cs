using System.Collections;
using UnityEngine;

/// <summary>
/// The popup that tells the player the balance does not cover the wager.
/// </summary>
public class InsufficientBalanceScreen : GameTerminalScreen<InsufficientBalanceScreen>
{
    public float showSeconds = 3f;

    public IEnumerator ShowInsufficientPopupRoutine()
    {
        Activate();
        yield return new WaitForSeconds(showSeconds);
        Disable();
    }
}
