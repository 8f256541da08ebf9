/*
 * Runs a two-page Pix deposit dialog. The amount builds up on an add-value page through
 * AddToValue, then a confirmation page shows that same amount. Confirming passes the amount to the
 * QR code screen through SetModePixIn and moves the cabinet state machine to PixQRCode. Every
 * change to currentValue goes through UpdateCashValue, which writes the formatted value to both
 * labels so they always match. Activate resets the amount to zero and shows the add-value page,
 * while Disable hides both pages and exits the PIX_IN control context.
 */
using com.telbeno.cabinet;
using com.telbeno.cabinet.context;
using com.telbeno.cabinet.fsm;
using UnityEngine;
using UnityEngine.UI;

public class PixInScreen : GameTerminalScreen<PixInScreen>
{
    [Header("Action buttons popup add value")]
    [SerializeField] private Button confirmPopupAddValueButton;
    [SerializeField] private Button cancelPopupAddValueButton;
    [SerializeField] private Button clearPopupAddValueButton;

    [Header("Action buttons popup confirmation")]
    [SerializeField] private Button confirmPopupConfirmationButton;
    [SerializeField] private Button cancelPopupConfirmationButton;

    [Header("Value text references")]
    [SerializeField] private Text valueTextPopupAddValue;
    [SerializeField] private Text valueTextPopupConfirmation;

    [Header("Pages")]
    [SerializeField] private GameObject pageAddValue;
    [SerializeField] private GameObject pageConfirmation;

    private int currentValue;

    private void Awake()
    {
        // Both pages start hidden and only become visible through Activate.
        UpdateCashValue(0);
        pageAddValue.SetActive(false);
        pageConfirmation.SetActive(false);

        confirmPopupAddValueButton.onClick.AddListener(() => OnConfirmPopupAddValueClick());
        cancelPopupAddValueButton.onClick.AddListener(() => OnCancelPopupAddValueClick());
        clearPopupAddValueButton.onClick.AddListener(() => OnClearPopupAddValueClick());

        confirmPopupConfirmationButton.onClick.AddListener(() => OnConfirmPopupConfirmationClick());
        cancelPopupConfirmationButton.onClick.AddListener(() => OnCancelPopupConfirmationClick());
    }

    public override void Activate()
    {
        base.Activate();
        // The context is entered without a callback, so this screen sets no hardware button
        // handler. Disable exits the same context.
        gameTerminal.hardwareControl.contextEnter(ControlContext.PIX_IN);
        UpdateCashValue(0);
        pageAddValue.SetActive(true);
        pageConfirmation.SetActive(false);
    }

    public override void Disable()
    {
        base.Disable();
        gameTerminal.hardwareControl.contextExit(ControlContext.PIX_IN);
        pageAddValue.SetActive(false);
        pageConfirmation.SetActive(false);
    }

    public void OnConfirmPopupAddValueClick()
    {
        // A zero or negative amount keeps the user on the add-value page, so the confirmation page
        // never shows a non-positive value.
        if(currentValue <= 0)
        {
            //do nothing
            return;
        }
        pageAddValue.SetActive(false);
        pageConfirmation.SetActive(true);
    }

    public void OnCancelPopupAddValueClick()
    {
        // The screen is closed first and the amount is reset afterwards.
        Disable();
        ClearCurrentValue();
    }

    public void OnClearPopupAddValueClick()
    {
        ClearCurrentValue();
    }

    public void OnConfirmPopupConfirmationClick()
    {
        Disable();
        // SetModePixIn is called before the state change, so modeIsPixIn and pixValue are already
        // set whenever the QR screen's Activate reads them. Disable does not clear currentValue,
        // so the confirmed amount is the one passed on.
        gameTerminal.screenController.pixQRCodeScreen.SetModePixIn(currentValue);
        Cabinet.FSM.Go(CabinetState.PixQRCode);
    }

    public void OnCancelPopupConfirmationClick()
    {
        pageAddValue.SetActive(true);
        pageConfirmation.SetActive(false);
    }

    private string FormatCash(int value)
    {
        // Inserts a space at index 1 of the PulltabsUtility result. String.Insert throws if that
        // result is empty.
        return PulltabsUtility.FormatCash(value).Insert(1, " ");
    }

    private void ClearCurrentValue()
    {
        UpdateCashValue(0);
    }

    public void AddToValue(int value)
    {
        // The sum is stored as is, with no upper bound. For example, adding 500 and then 1000
        // gives 1500 on both labels.
        UpdateCashValue(currentValue + value);
    }

    private void UpdateCashValue(int value)
    {
        currentValue = value;

        var formatedValue = FormatCash(currentValue);

        valueTextPopupAddValue.text = formatedValue;
        valueTextPopupConfirmation.text = formatedValue;
    }
}
