/*
 * Drives Pix installation. Activate asks the network for install data, and SetInstallData then
 * does one of two things. It either shows a QR code with a message and the terminal ID, or it
 * stores the terminal ID and starts Pix authentication, whose reply closes the screen through
 * OnPixAuthResponse. Entering the PIX_IN control context also acts as a guard, so activating again
 * while it is entered sends no second install request.
 */
using com.telbeno.cabinet;
using com.telbeno.cabinet.context;
using com.telbeno.cabinet.network;
using UnityEngine;
using UnityEngine.UI;

public class PixInstallScreen : GameTerminalScreen<PixInScreen>
{
    [Header("Action buttons popup add value")]
    [SerializeField] private Button cancelPopupAddValueButton;
    [SerializeField] private QRCodeImage pixTargetImage;
    [SerializeField] private Text pixMessageText;

    private void Awake()
    {
        cancelPopupAddValueButton.onClick.AddListener(() => OnCancelPopupAddValueClick());
    }

    public override void Activate()
    {
        base.Activate();

        // If PIX_IN is already entered, whether by this screen or by PixInScreen, the UI reset and
        // the install request are both skipped.
        if (!gameTerminal.hardwareControl.containsAny(ControlContext.PIX_IN))
        {
            gameTerminal.hardwareControl.contextEnter(ControlContext.PIX_IN);
            pixTargetImage.gameObject.SetActive(false);
            pixMessageText.text = "";
            Cabinet.network.pixInstall();
        }
    }

    public void SetInstallData(PixInstallAnswer data)
    {
        // A PixStatus of 0 shows the QR code to scan. Any other value goes straight to storing the
        // terminal ID and calling pixAuth.
        if(data.PixStatus == 0)
        {
            pixMessageText.text = data.Message + "\nTerminal ID: " + data.TerminalID;
            pixTargetImage.gameObject.SetActive(true);
            pixTargetImage.SetImage(data.QRCodeUrl);
        }
        else
        {
            Cabinet.model.pixTerminalID.Value = data.TerminalID;
            Cabinet.network.pixAuth();
        }
    }

    public void SetInstallError()
    {
        pixMessageText.text = "Erro na instalação do pix.";
    }

    /// <summary>
    /// Called when the auth reply arrives. Closing the screen here also exits PIX_IN.
    /// </summary>
    public void OnPixAuthResponse()
    {
        Disable();
    }

    public override void Disable()
    {
        base.Disable();

        gameTerminal.hardwareControl.contextExit(ControlContext.PIX_IN);
    }

    public void OnCancelPopupAddValueClick()
    {
        Disable();
    }
}
