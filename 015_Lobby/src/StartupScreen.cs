/*
 * Animates the startup status text by adding a dot every half second of real time, showing up to
 * three dots before going back to the base message. The loop starts each time the component is
 * enabled and stops when it is disabled. SetMessage only replaces the base text, which appears at
 * the start of the next cycle. The screen can also show a Pix install panel with a QR code, a
 * message and a terminal ID.
 */
using com.telbeno.cabinet.context;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StartupScreen : GameTerminalScreen<StartupScreen>
{
    [SerializeField] private GameObject pixInstallScreen;
    [SerializeField] private QRCodeImage pixTargetImage;
    [SerializeField] private Text pixMessageText;

    private string initialStatus;

    private bool loadingAnimating;

    /// <summary>
    /// A single cached real-time wait is reused on every loop pass, so the timing ignores the time
    /// scale.
    /// </summary>
    private WaitForSecondsRealtime wait = new WaitForSecondsRealtime(0.5f);

    private void Awake()
    {
        initialStatus = status.text;
    }

    private void OnEnable()
    {
        StartCoroutine(ConnectingAnimation());
    }

    public override void SetMessage(string message)
    {
        initialStatus = message;
    }

    private void OnDisable()
    {
        // Lets the while loop exit at its next check.
        loadingAnimating = false;
    }

    private IEnumerator ConnectingAnimation()
    {
        // The visible sequence is base, then base with one dot, two dots and three dots, half a
        // second each. When count reaches 4 it wraps to 0, and the base text replaces the fourth
        // dot straight away.
        var count = 0;
        loadingAnimating = true;
        while (loadingAnimating)
        {
            if(count == 0)
                status.text = initialStatus;
            yield return wait;
            status.text += ".";
            ++count;
            if (count == 4)
                count = 0;
        }
    }

    public void ShowPixInstallScreen(string qr_code_url, string message, string terminalID)
    {
        // The message updates even when the panel is already open, but the QR image is only set
        // when the panel was hidden.
        pixMessageText.text = message + "\nTerminal ID: " + terminalID;
        if (pixInstallScreen.gameObject.activeInHierarchy)
            return;

        pixInstallScreen.gameObject.SetActive(true);
        pixTargetImage.SetImage(qr_code_url);
    }

    public void HidePixInstallScreen()
    {
        pixInstallScreen.gameObject.SetActive(false);
    }
}
