using UnityEngine;

/// <summary>
/// Shows the QR code of the page where the player changes the Pix key.
/// </summary>
public class PixChangeKeyScreen : GameTerminalScreen<PixChangeKeyScreen>
{
    [SerializeField] private QRCodeImage qrCode;

    public void SetURL(string url)
    {
        qrCode.SetImage(url);
    }

    public void OnCancelClick()
    {
        qrCode.ClearQRCode();
        Disable();
    }
}
