/*
 * Runs a Pix payment as a polling loop. Activate sends a first pix-in or pix-out request, and each
 * network reply comes back through the matching Succeded or Failed handler. That handler updates
 * the QR code and message, then schedules the next request after Cabinet.model.pixInInterval
 * milliseconds. Each handler first stops the poll held in countRoutine, so only one request is
 * ever pending. finishedPix stops further polling, cancelRequested holds a cancel until the server
 * reports a final status, and validator is a random number sent with every request in one session.
 * SetModePixIn or SetModePixOut must be called before Activate to choose the flow.
 */
using com.telbeno.cabinet.context;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using com.telbeno.cabinet;
using com.telbeno.cabinet.network;
using System.Collections.Generic;
using System.Text;
using com.telbeno.cabinet.fsm;
using com.telbeno.common.log;

public class PixQRCodeScreen : GameTerminalScreen<PixQRCodeScreen>
{
    [Header("QR CodeImage")]
    [SerializeField] private QRCodeImage targetImage;
    [Header("Action buttons")]
    [SerializeField] private Button cancelButton;

    /// <summary>
    /// Set by SetModePixIn or SetModePixOut and cleared by Disable, so a pix-in run needs
    /// SetModePixIn before every Activate.
    /// </summary>
    private bool modeIsPixIn;
    /// <summary>
    /// Stays false until the first pix-in success reply. That reply loads the QR code, and later
    /// replies carry the payment status.
    /// </summary>
    private bool receivedInitialResponse;
    private bool finishedPix;
    /// <summary>
    /// Set when cancel is pressed before the flow has finished. Later pix-in polls then send 2
    /// instead of 1 as the second pixIn argument, and a final invalid, expired or cancel status
    /// closes the screen.
    /// </summary>
    private bool cancelRequested;
    private int pixValue;
    private int validator;

    private Coroutine countRoutine;

    private void Awake()
    {
        cancelButton.onClick.AddListener(() => OnCancelClick());
        targetImage.ClearQRCode();
        targetImage.gameObject.SetActive(false);

    }

    public override void Activate()
    {
        base.Activate();
        gameTerminal.hardwareControl.contextEnter(ControlContext.PIX_QR_CODE_IN_AND_OUT);
        // Random.Range with int bounds excludes the maximum, so this is a value from 0 to 99.
        // Disable resets it to 0.
        validator = UnityEngine.Random.Range(0, 100);
        // Reset here because Disable leaves finishedPix true.
        finishedPix = false;
        if (modeIsPixIn)
        {
            PixIn();
        }
        else
        {
            PixOut();
        }
    }

    public override void Disable()
    {
        base.Disable();

        if (countRoutine != null)
        {
            StopCoroutine(countRoutine);
            countRoutine = null;
        }

        modeIsPixIn = false;
        pixValue = 0;
        validator = 0;
        receivedInitialResponse = false;
        // Marked finished so that a callback which still runs does not send another request.
        finishedPix = true;
        cancelRequested = false;
        targetImage.gameObject.SetActive(false);
        gameTerminal.hardwareControl.contextExit(ControlContext.PIX_QR_CODE_IN_AND_OUT);
        // Every Disable, including one from cancel or from a final status, returns the cabinet to
        // the Discovering state.
        Cabinet.FSM.Go(CabinetState.Discovering);
    }

    public void LoadQRCodeImage(string url)
    {
        // While the image is visible, only the first URL is shown; later calls are ignored until
        // something hides the image.
        if (targetImage.gameObject.activeInHierarchy)
            return;

        targetImage.gameObject.SetActive(true);
        targetImage.SetImage(url);
    }

    public void OnCancelClick()
    {
        // Before the flow finishes, cancel only sets a flag. The next poll carries that flag, and
        // the screen closes when a final status arrives.
        if(finishedPix)
        {
            Disable();
        }
        else
        {
            cancelRequested = true;
        }
    }

    public void SetModePixIn(int value)
    {
        modeIsPixIn = true;
        pixValue = value;
        cancelButton.gameObject.SetActive(true);
    }

    public void SetModePixOut()
    {
        modeIsPixIn = false;
        pixValue = 0;
        cancelButton.gameObject.SetActive(false);
    }

    private void PixIn()
    {
        SetMessage("Aguarde");
        logger.DEBUG(LogCategory.QUICKPAY, "Pix IN routine started");
        // The first request sends 0 as its second argument. Follow-up polls send 1, or 2 after a
        // cancel.
        Cabinet.network.pixIn(pixValue, 0, validator);
    }

    private void PixOut()
    {
        SetMessage("Aguarde");
        logger.DEBUG(LogCategory.QUICKPAY, "Pix OUT routine started");
        Cabinet.network.pixOut(validator);
    }

    public void PixInDataSucceded(PixResponseAnswer.PixAnswerItem pixAnswerItem)
    {
        if (countRoutine != null)
        {
            StopCoroutine(countRoutine);
            countRoutine = null;
        }

        // The first reply shows the QR code and the MsgLine text, then schedules a poll. A later
        // reply with "paid" ends the flow, and "invalid", "expired" or "cancel" also end it,
        // closing the screen if cancel was pressed. Any other status schedules another poll.
        if (!receivedInitialResponse)
        {
            receivedInitialResponse = true;
            LoadQRCodeImage(pixAnswerItem.PayLink);
            SetMessage(GetMessagesWithLineBreaks(pixAnswerItem.MsgLine));
            countRoutine = StartCoroutine(CountDownRoutine(Cabinet.model.pixInInterval, () =>
            {
                if(!finishedPix)
                    Cabinet.network.pixIn(pixValue, 1, validator);
            }));
        }
        else
        {
            // Status strings are compared exactly. A "paid" result leaves the screen open even
            // when cancelRequested is set, and the next cancel click then closes it.
            if(pixAnswerItem.PayStatus.Equals("paid"))
            {
                finishedPix = true;
                targetImage.gameObject.SetActive(false);
                SetMessage(pixAnswerItem.Message);
            }
            else if(pixAnswerItem.PayStatus.Equals("invalid") || pixAnswerItem.PayStatus.Equals("expired") || pixAnswerItem.PayStatus.Equals("cancel"))
            {
                finishedPix = true;
                targetImage.gameObject.SetActive(false);
                SetMessage(pixAnswerItem.Message);
                if(cancelRequested)
                {
                    Disable();
                }
            }
            else
            {
                countRoutine = StartCoroutine(CountDownRoutine(Cabinet.model.pixInInterval, () =>
                {
                    if (!finishedPix)
                        Cabinet.network.pixIn(pixValue, cancelRequested  ? 2 : 1, validator);
                }));
            }
        }
    }

    public void PixInDataFailed(bool closeScreen = false)
    {
        if (countRoutine != null)
        {
            StopCoroutine(countRoutine);
            countRoutine = null;
        }
        // When closeScreen is true, polling ends and a failure message is shown. The screen stays
        // up until cancel is pressed.
        if(closeScreen)
        {
            finishedPix = true;
            SetMessage("A operação falhou, tente novamente mais tarde.");
        }
        else
        {
            countRoutine = StartCoroutine(CountDownRoutine(Cabinet.model.pixInInterval, () =>
            {
                if (finishedPix)
                    return;

                // A retry resends the step the flow had reached: 0 if no first reply has arrived
                // yet, otherwise 1, or 2 after a cancel.
                if (receivedInitialResponse)
                    Cabinet.network.pixIn(pixValue, cancelRequested ? 2 : 1, validator);
                else
                    Cabinet.network.pixIn(pixValue, 0, validator);
            }));
        }
    }

    private IEnumerator CountDownRoutine(float milliseconds, System.Action callback)
    {
        // The interval is given in milliseconds, so 3000 waits 3 seconds. WaitForSeconds uses
        // scaled game time.
        float timeInSeconds = milliseconds / 1000;
        yield return new WaitForSeconds(timeInSeconds);
        callback?.Invoke();
    }

    public void PixOutDataSucceded(PixOutAnswer data)
    {
        PixOutAnswer.BodyData.TransactionDetails transactionDetails = data.PixResponse.Body.Message;

        if (countRoutine != null)
        {
            StopCoroutine(countRoutine);
            countRoutine = null;
        }

        // The QR code loads only when a PayStatus is present. Only the first PayInfo is shown,
        // because LoadQRCodeImage ignores calls while the image is visible.
        if (!string.IsNullOrEmpty(transactionDetails.PayStatus))
            LoadQRCodeImage(transactionDetails.PayInfo);

        if (!string.IsNullOrEmpty(transactionDetails.Message))
            SetMessage(transactionDetails.Message);

        if (!string.IsNullOrEmpty(transactionDetails.PayStatus))
        {
            // "processed" or "error" ends the flow and shows the cancel button, which
            // SetModePixOut had hidden, so the user can close the screen.
            if (transactionDetails.PayStatus.Equals("processed") || transactionDetails.PayStatus.Equals("error"))
            {
                finishedPix = true;
                cancelButton.gameObject.SetActive(true);
                SetMessage(transactionDetails.Message);
                return;
            }
        }

        countRoutine = StartCoroutine(CountDownRoutine(Cabinet.model.pixInInterval, () =>
        {
            // finishedPix can change between scheduling and firing, for example through Disable.
            // In that case the poll only reveals the cancel button.
            if (finishedPix)
            {
                cancelButton.gameObject.SetActive(true);
                return;
            }

            Cabinet.network.pixOut(validator);
        }));
    }

    public void PixOutDataFailed(bool closeScreen = false)
    {
        if (countRoutine != null)
        {
            StopCoroutine(countRoutine);
            countRoutine = null;
        }

        if(closeScreen)
        {
            finishedPix = true;
            SetMessage("A operação falhou, tente novamente mais tarde.");
            cancelButton.gameObject.SetActive(true);
        }
        else
        {
            countRoutine = StartCoroutine(CountDownRoutine(Cabinet.model.pixInInterval, () =>
            {
                if (finishedPix)
                {
                    cancelButton.gameObject.SetActive(true);
                    return;
                }

                Cabinet.network.pixOut(validator);

            }));
        }
    }

    /// <summary>
    /// Reused across calls and cleared at the start of each one, so the result holds only the
    /// current dictionary's values. Each value is on its own line, in the dictionary's enumeration
    /// order.
    /// </summary>
    private StringBuilder sb = new StringBuilder();
    private string GetMessagesWithLineBreaks(in Dictionary<string, string> messages)
    {
        sb.Clear();
        foreach (KeyValuePair<string, string> dic in messages)
        {
            sb.AppendLine(dic.Value);
        }
        return sb.ToString();
    }
}
