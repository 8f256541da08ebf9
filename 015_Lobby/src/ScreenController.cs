/*
 * Holds references to the lobby screens so other code can reach them, and shuts screens down in
 * bulk. DisableAll closes a fixed set of screens, and DisableAllPixScreens runs each Pix screen's
 * own cancel or back handler. The controller also closes the insufficient-balance screen when the
 * model's carousel event fires. Each frame it asks the disabled screen to check whether it should
 * be shown.
 */
using UnityEngine;
using com.telbeno.cabinet;

public class ScreenController : MonoBehaviour
{
    //Base.
    public LobbyScreen lobbyScreen;
    public StartupScreen startupScreen;
    public DownloadScreen downloadScreen;
    public EnrollmentScreen enrollmentScreen;
    public DisabledScreen disabledScreen;
    public InsufficientBalanceScreen insufficientBalanceScreen;
    public CashOutScreen cashOutScreen;
    public ClientMessageScreen clientMessageScreen;
    public JackpotScreen jackpotScreen;
    public PixInstallScreen pixInstallScreen;
    public PixInScreen pixInScreen;
    public PixQRCodeScreen pixQRCodeScreen;
    public PixWithdrawScreen pixWithdrawScreen;
    public PixChangeKeyScreen pixChangeKeyScreen;
    public PrinterFailedScreen printerFailedScreen;
    public OperatorMenuScreen operatorMenuScreen;
    public ErrorScreen errorScreen;
    public DropScreen dropScreen;
    public TiltScreen tiltScreen;
    public OverlayMiscScreen overlayMiscScreen;
    public OpenQuarterScreen openQuarterScreen;
    public AutoCashoutScreen autoCahoutScreen;
    public PixConfirmBetPopup pixConfirmBetPopup;

    private void Awake()
    {
        DisableAll();
        // The subscription is removed in OnDestroy.
        Cabinet.model.onCarrousellActivated += DisablePopupsOnActiveCarrousell;
    }

    private void OnDestroy()
    {
        Cabinet.model.onCarrousellActivated -= DisablePopupsOnActiveCarrousell;
    }

    /// <summary>
    /// Passing false for cashotScreen leaves the cash-out screen open. Null references are skipped.
    /// </summary>
    public void DisableAll(bool cashotScreen = true)
    {
        enrollmentScreen?.Disable();
        if (cashotScreen)
        {
            cashOutScreen?.Disable();
        }
        errorScreen?.Disable();
        dropScreen?.Disable();
    }

    public void DisableAllPixScreens()
    {
        // Each screen's own handler runs its cleanup. For example, PixQRCodeScreen only sets
        // cancelRequested while a payment is still in progress, and PixWithdrawScreen's back
        // handler also moves the state to Discovering.
        pixInstallScreen?.OnCancelPopupAddValueClick();
        pixInScreen?.OnCancelPopupAddValueClick();
        pixInScreen?.OnCancelPopupConfirmationClick();
        pixQRCodeScreen?.OnCancelClick();
        pixWithdrawScreen?.OnBackClick();
        pixChangeKeyScreen?.OnCancelClick();
        pixConfirmBetPopup?.Disable();
        cashOutScreen?.OnCancelClick();
    }

    private void DisablePopupsOnActiveCarrousell()
    {
        if (insufficientBalanceScreen.gameObject.activeSelf)
        {
            insufficientBalanceScreen.Disable();
        }
    }

    public void Update()
    {
        disabledScreen.CheckIfShouldDisabledScreenBeActive();
    }
}
