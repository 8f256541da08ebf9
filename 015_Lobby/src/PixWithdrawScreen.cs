/*
 * Shows the Pix withdraw screen. Activate shows a loading state with every button hidden and
 * requests withdraw data. The reply arrives through WithdrawSucceded or WithdrawFailed, which fill
 * in the texts and reveal the buttons that apply. From there the user can go back to the
 * Discovering state, open the change-key screen whose URL was set from the reply, or close this
 * screen and open the cash-out screen. The PIX_QR_CODE_IN_AND_OUT control context is entered on
 * Activate and exited on Disable.
 */
using UnityEngine;
using UnityEngine.UI;
using com.telbeno.cabinet;
using com.telbeno.cabinet.context;
using com.telbeno.cabinet.fsm;
using com.telbeno.cabinet.network;

public class PixWithdrawScreen : GameTerminalScreen<PixWithdrawScreen>
{
    [Header("Value text references")]
    [SerializeField] private Text subtitleText;
    [SerializeField] private Text changeKeyButtonText;

    [Header("Action buttons")]
    [SerializeField] private Button changeKeyButton;
    [SerializeField] private Button backButton;
    [SerializeField] private Button cashoutButton;

    private void Awake()
    {
        backButton.onClick.AddListener(OnBackClick);
        changeKeyButton.onClick.AddListener(OnChangeKeyClick);
        cashoutButton.onClick.AddListener(OnCashoutClick);
    }

    public void WithdrawSucceded(PixWithdrawAnswer.AnswerItem firstAnswerItem)
    {
        // An Error of 3 closes the screen without showing anything. Unlike OnBackClick, this does
        // not change the cabinet state.
        if(firstAnswerItem.Error == 3)
        {
            Disable();
        }
        else
        {
            SetTitle(firstAnswerItem.Title);
            SetMessage(firstAnswerItem.MsgLine.Message);
            subtitleText.text = firstAnswerItem.Subtitle;
            subtitleText.gameObject.SetActive(true);

            backButton.gameObject.SetActive(true);
            changeKeyButton.gameObject.SetActive(true);
            cashoutButton.gameObject.SetActive(true);
            // Only the first BtnName entry is read. The change-key URL is that entry's QrCodeLink
            // with the stored Pix token appended.
            changeKeyButtonText.text = firstAnswerItem.BtnName[0].Title;
            gameTerminal.screenController.pixChangeKeyScreen.SetURL(firstAnswerItem.BtnName[0].QrCodeLink + Cabinet.model.pixToken);
        }
    }

    public void WithdrawFailed()
    {
        SetTitle("Error");
        SetMessage("Não foi possivel efetuar o saque, por favor tente novamente.");
        backButton.gameObject.SetActive(true);
        subtitleText.gameObject.SetActive(false);
        changeKeyButton.gameObject.SetActive(false);
        cashoutButton.gameObject.SetActive(false);
    }

    public override void Activate()
    {
        base.Activate();
        // PixQRCodeScreen uses this same context.
        gameTerminal.hardwareControl.contextEnter(ControlContext.PIX_QR_CODE_IN_AND_OUT);
        SetTitle("");
        subtitleText.text = "";
        // The title and message are blanked and the buttons hidden until a reply decides what to
        // show. The back button appears only after a success or failure.
        subtitleText.gameObject.SetActive(true);
        backButton.gameObject.SetActive(false);
        SetMessage("Carregando...");
        changeKeyButton.gameObject.SetActive(false);
        cashoutButton.gameObject.SetActive(false);
        Cabinet.network.pixWithdraw();
    }

    public override void Disable()
    {
        base.Disable();
        gameTerminal.hardwareControl.contextExit(ControlContext.PIX_QR_CODE_IN_AND_OUT);
    }

    public void OnBackClick()
    {
        Disable();
        Cabinet.FSM.Go(CabinetState.Discovering);
    }

    public void OnChangeKeyClick()
    {
        // The change-key screen opens without disabling this one, so the withdraw screen stays
        // active behind it.
        gameTerminal.screenController.pixChangeKeyScreen.Activate();
    }

    public void OnCashoutClick()
    {
        Disable();
        gameTerminal.screenController.cashOutScreen.Activate();
    }
}
