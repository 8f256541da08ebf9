/*
 * Runs the modal overlay that blocks play while the cabinet is disabled by a server-side reason or
 * has active tilts. SetDisabledReason and SetUpdatingNewInformation set the text and call
 * CheckIfShouldDisabledScreenBeActive, which opens the overlay through ActivateOverlay or closes
 * it through Disable. While open, it holds the DISABLED_SCREEN context, fixes Time.timeScale each
 * LateUpdate and turns on the call-attendant animation after a delay. DoWhenTiltsUpdated runs on
 * tilt changes and on jackpot or cash-out screen opens and closes; it rebuilds the message and
 * decides whether to close, waiting first if the operator menu is open.
 */
using com.telbeno.cabinet;
using com.telbeno.cabinet.context;
using System;
using System.Collections;
using System.Linq;
using com.telbeno.cabinet.fsm;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.telbeno.common.log;
using _Core._Scripts.Utility;

public class DisabledScreen : GameTerminalScreen<DisabledScreen>
{
    [SerializeField] private float waitforServerTimeout = 3;
    [SerializeField] private Text retry;
    private string initialRetryText;

    [SerializeField] private Animator callAttendant;
    [SerializeField] private Button cashoutBtn;
    [SerializeField] private Animator anim;
    [SerializeField] private GameObject background;

    /// <summary>
    /// Time scale restored by Disable; ActivateOverlay resets it to DEFAULT_TIME_SCALE, so closing
    /// always returns the scale to 1.
    /// </summary>
    private float lastTimeScale = DEFAULT_TIME_SCALE;
    /// <summary>
    /// While true, LateUpdate rewrites Time.timeScale to currentTimeScale; it is set in
    /// ActivateOverlay and cleared in Disable.
    /// </summary>
    private bool forceTimeScale = false;

    private float currentTimeScale;

    /// <summary>
    /// Contexts that mean play is in progress; confirmTilt below is true only when none of them is
    /// held.
    /// </summary>
    private ControlContext[] playingContexts =
    {
        ControlContext.SPIN,
    };

    /// <summary>
    /// Reasons recorded by SetDisabledReason and ActivateOverlay; DoWhenTiltsUpdated removes
    /// web-game ones and Disable clears them all.
    /// </summary>
    private HashSet<CabinetDisableReason> disableReasons = new HashSet<CabinetDisableReason>();

    private DisabledScreen()
    {
    }

    /// <summary>
    /// These screens are looked up through the screen controller on every access rather than
    /// cached.
    /// </summary>
    private TiltScreen tiltController { get { return gameTerminal.screenController.tiltScreen; } }
    private JackpotScreen jackpotScreen => gameTerminal.screenController.jackpotScreen;
    private CashOutScreen cashoutScreen => gameTerminal.screenController.cashOutScreen;
    private OperatorMenuScreen operatorMenuScreen => gameTerminal.screenController.operatorMenuScreen;

    /// <summary>
    /// True for the five server-side reason types listed and false when there is no current reason.
    /// </summary>
    private bool isServerUnreachableOrNotAcceptingPlays => Cabinet.status.currentDisabledReason != null
        && (Cabinet.status.currentDisabledReason.type == CabinetDisableReasonType.SERVER_UNREACHABLE
            || Cabinet.status.currentDisabledReason.type == CabinetDisableReasonType.OUT_OF_GEO_ZONE
            || Cabinet.status.currentDisabledReason.type == CabinetDisableReasonType.TRIMESTER_CLOSED
            || Cabinet.status.currentDisabledReason.type == CabinetDisableReasonType.DEVICE_INACTIVE
            || Cabinet.status.currentDisabledReason.type == CabinetDisableReasonType.SERVER_COMMUNICATION_FAILURE);

    private bool isVersionNotAllowed => Cabinet.status.currentDisabledReason != null
        && Cabinet.status.currentDisabledReason.type == CabinetDisableReasonType.INVALID_VERSION;

    /// <summary>
    /// True only when the current reason is TILT_CONFIRM.
    /// </summary>
    private bool isDeviceInactive => Cabinet.status.currentDisabledReason != null
        && Cabinet.status.currentDisabledReason.type == CabinetDisableReasonType.TILT_CONFIRM;

    private bool isPixNotSync => Cabinet.status.currentDisabledReason != null
        && Cabinet.status.currentDisabledReason.type == CabinetDisableReasonType.PIX_NOT_SYNC;

    internal void CheckIfShouldDisabledScreenBeActive()
    {
        // When hidden, the overlay opens if canOpenDisabledScreen agrees and there is an active
        // tilt, a server-side reason with no SPIN context held, or an invalid-version,
        // pix-not-sync or TILT_CONFIRM reason. When shown, this method closes it only for a
        // server-side reason with doors closed and SPIN held; other closes happen in
        // DoWhenTiltsUpdated.
        var doorsOpen = tiltController.hasDoorsOpen();
        var confirmTilt = !Cabinet.hardwareControl.containsAny(playingContexts);

        if (!isActiveAndEnabled)
        {
            if ((tiltController.HasActiveTilts()
                || (confirmTilt && isServerUnreachableOrNotAcceptingPlays)
                || isVersionNotAllowed
                || isPixNotSync
                || isDeviceInactive)
                && canOpenDisabledScreen())
            {
                // Auto-play is stopped before the overlay opens, and DoWhenTiltsUpdated then sets
                // the message and background for the current state.
                GameTerminal.Instance.DisableAutoPlay();
                ActivateOverlay();
                DoWhenTiltsUpdated();
            }
        }
        else if (!doorsOpen && !confirmTilt && isServerUnreachableOrNotAcceptingPlays)
        {
            Disable();
        }
    }

    /// <summary>
    /// Blocks opening while TILT is held, while SPIN is held with doors closed or with a
    /// server-side reason, or in the cash-in, credit-receive and serial-out states. Open doors
    /// override this when TILT is not held and no such state is active, and the three forced
    /// reasons always allow it. Example: SPIN held, no TILT, no transition state,
    /// server-unreachable reason and doors closed gives false; with a door open the second term
    /// gives true.
    /// </summary>
    private bool canOpenDisabledScreen()
    {
        var hasSpinContext = Cabinet.hardwareControl.containsAny(ControlContext.SPIN);
        var hasDoorsOpen = tiltController.hasDoorsOpen();
        var hasDisableScreenContext = Cabinet.hardwareControl.containsAny(ControlContext.TILT);
        var hasTransitionSequenceState =
            Cabinet.FSM.isInState(CabinetState.TOCASH_STANDBY)
                || Cabinet.FSM.isInState(CabinetState.RECEIVING_CREDIT)
                || Cabinet.FSM.isInState(CabinetState.OUTSERIAL);

        var hasOpeningContext = hasDisableScreenContext
            || (hasSpinContext && !hasDoorsOpen)
            || (hasSpinContext && isServerUnreachableOrNotAcceptingPlays);

        return !(hasOpeningContext || hasTransitionSequenceState)
            || (!hasDisableScreenContext && hasDoorsOpen && !hasTransitionSequenceState)
            || isVersionNotAllowed || isPixNotSync || isDeviceInactive;
    }

    private void OnEnable()
    {
        // Each subscription here is undone in OnDisable; the two lists must match, or
        // DoWhenTiltsUpdated would run more than once per event after the screen is re-enabled.
        tiltController.OnTiltsUpdated += DoWhenTiltsUpdated;
        jackpotScreen.onJackpotScreenClose += DoWhenTiltsUpdated;
        jackpotScreen.onJackpotScreenOpen += DoWhenTiltsUpdated;
        cashoutScreen.onCashoutScreenClose += DoWhenTiltsUpdated;
        cashoutScreen.onCashoutScreenOpen += DoWhenTiltsUpdated;
    }

    private void OnDisable()
    {
        // A pending operator-menu wait is stopped and its handle cleared, so DoWhenTiltsUpdated
        // can start a new one later.
        if (checkOperatorMenuRoutine != null)
        {
            StopCoroutine(checkOperatorMenuRoutine);
            checkOperatorMenuRoutine = null;
        }

        tiltController.OnTiltsUpdated -= DoWhenTiltsUpdated;
        jackpotScreen.onJackpotScreenClose -= DoWhenTiltsUpdated;
        jackpotScreen.onJackpotScreenOpen -= DoWhenTiltsUpdated;
        cashoutScreen.onCashoutScreenClose -= DoWhenTiltsUpdated;
        cashoutScreen.onCashoutScreenOpen -= DoWhenTiltsUpdated;
    }

    public override void ActivateOverlay()
    {
        // The overlay is not shown while a PIXOUT context is held.
        if (Cabinet.hardwareControl.containsAny(ControlContext.PIXOUT))
        {
            return;
        }

        // The guard makes repeated activations enter DISABLED_SCREEN only once.
        if (!hardwareControl.containsAny(ControlContext.DISABLED_SCREEN))
        {

            hardwareControl.contextEnter(ControlContext.DISABLED_SCREEN, OnControlEvent);

        }

        if (isServerUnreachableOrNotAcceptingPlays)
        {
            // For any of the five server-side types, one synthetic SERVER_UNREACHABLE reason is
            // recorded; the check is by type, so repeat activations add no second one.
            if (disableReasons.Where(x => x.type == CabinetDisableReasonType.SERVER_UNREACHABLE).FirstOrDefault() == null)
            {
                var serverUnreachable = new CabinetDisableReason(CabinetDisableReasonType.SERVER_UNREACHABLE, CabinetState.SINGLETIP_STANDBY, "Server Unreachable");

                disableReasons.Add(serverUnreachable);
            }
        }

        this.logger.PLAYER_INFO(GameLogCategory.GAME_TERMINAL, "Displaying modal tilt screen and PAUSING the game.");
        base.ActivateOverlay();

        lastTimeScale = DEFAULT_TIME_SCALE;
        // The game is frozen at scale 0 only when a play is in progress and a door is open;
        // otherwise it runs at 1, and forceTimeScale makes LateUpdate hold that value.
        currentTimeScale = gameTerminal.inPlay() && tiltController.hasDoorsOpen() ? 0 : lastTimeScale;

        Time.timeScale = currentTimeScale;
        forceTimeScale = true;

        // Schedules the delayed cash-out expansion unless one is pending or the button is already
        // usable; otherwise it cancels any pending one and hides the button.
        if (canCashout())
        {
            if (!cashoutBtn.interactable && expandCashoutRoutine == null)
            {
                expandCashoutRoutine = StartCoroutine(ExpandCashoutRoutine(DEFAULT_CASHOUT_EXPAND_TIME));
            }
        }
        else
        {
            if (expandCashoutRoutine != null)
            {
                StopCoroutine(expandCashoutRoutine);
                expandCashoutRoutine = null;
            }

            RetreatCashout();
        }

        // The call-attendant animation starts after the same delay as the cash-out expansion;
        // CancelInvoke in Disable drops it if the overlay closes first.
        Invoke(nameof(CallAttendant), DEFAULT_CASHOUT_EXPAND_TIME);

        // Retry text is captured on each activation and written back in Disable.
        initialRetryText = retry.text;

        // While the cash-out button is not usable, any open CashOutScreen is closed.
        if (!cashoutBtn.interactable)
        {
            DisableCashoutScreen();
        }
    }

    private const float DEFAULT_TIME_SCALE = 1f;
    private const float DEFAULT_CASHOUT_EXPAND_TIME = 5f;

    private void OnControlEvent(ControlEvent evt)
    {
        switch (evt.type)
        {
            // OPERATOR events open the operator menu even while the overlay holds the input
            // context.
            case ControlEventType.OPERATOR:
                CabinetHelpers.goToOperatorMenu();
                break;

            case ControlEventType.DATA_CHANGED:
                if (canCashout())
                {
                    // A coroutine can only start on an active object, so the start is skipped
                    // while this screen is hidden.
                    if (isActiveAndEnabled && !cashoutBtn.interactable && expandCashoutRoutine == null)
                    {
                        expandCashoutRoutine = StartCoroutine(ExpandCashoutRoutine(DEFAULT_CASHOUT_EXPAND_TIME));
                    }
                }
                else
                {
                    if (expandCashoutRoutine != null)
                    {
                        StopCoroutine(expandCashoutRoutine);
                        expandCashoutRoutine = null;
                    }

                    RetreatCashout();
                }
                break;
        }
    }

    /// <summary>
    /// Handle of the pending delayed expansion; non-null means one is waiting, and it is cleared by
    /// the routine itself or when cancelled.
    /// </summary>
    private Coroutine expandCashoutRoutine;
    public override void Disable()
    {
        // Repeat calls while already hidden do nothing, so contexts and time scale are restored
        // only once.
        if (!gameObject.activeSelf)
            return;

        if (hardwareControl.containsAny(ControlContext.DISABLED_CASHOUT))
        {
            hardwareControl.contextExit(ControlContext.DISABLED_CASHOUT);
        }

        if (hardwareControl.containsAny(ControlContext.DISABLED_SCREEN))
        {
            hardwareControl.contextExit(ControlContext.DISABLED_SCREEN);
        }

        if (expandCashoutRoutine != null)
        {
            StopCoroutine(expandCashoutRoutine);
            expandCashoutRoutine = null;
        }

        // Contexts, the pending expansion and the button are dealt with before base.Disable;
        // reasons, retry text, the pending CallAttendant and the time scale are reset afterwards.
        RetreatCashout();
        base.Disable();

        disableReasons.Clear();
        retry.text = initialRetryText;

        CancelInvoke();

        // Clearing forceTimeScale stops LateUpdate from overwriting the restored scale.
        Time.timeScale = lastTimeScale;
        forceTimeScale = false;

        this.logger.PLAYER_INFO(GameLogCategory.GAME_TERMINAL, "Hiding modal tilt screen and UNPAUSING the game.");
    }

    public string ActivationMessage
    {
        get
        {
            // Includes the device installation id from the cabinet model; both message builders
            // use it for DEVICE_INACTIVE.
            return "Aguardando ativação externa\nID do dispositivo: " + Cabinet.model.id_gaming_device_installation;
        }
    }

    public void DisplayActivationMessage()
    {
        this.SetMessage(ActivationMessage);
    }

    /// <summary>
    /// Shows and enables the cash-out button, opens its animation, and takes DISABLED_CASHOUT once
    /// so that MENU presses reach OntTiltConfirmationControlEvent.
    /// </summary>
    public void ExpandCashout()
    {
        cashoutBtn.gameObject.SetActive(true);
        cashoutBtn.interactable = true;
        anim.SetBool("open", true);

        if (!hardwareControl.containsAny(ControlContext.DISABLED_CASHOUT))
        {
            hardwareControl.contextEnter(ControlContext.DISABLED_CASHOUT, OntTiltConfirmationControlEvent);
        }
    }

    private void OntTiltConfirmationControlEvent(ControlEvent evt)
    {
        switch (evt.type)
        {
            case ControlEventType.OPERATOR:
                CabinetHelpers.goToOperatorMenu();
                break;

            case ControlEventType.MENU:
                // MENU opens CashOutScreen, whose Activate may still refuse when there is no
                // credit or a cash-in or jackpot context is held.
                EnableCashoutScreen();
                break;

            case ControlEventType.DATA_CHANGED:
                if (canCashout())
                {
                    if (!cashoutBtn.interactable && expandCashoutRoutine == null)
                    {
                        expandCashoutRoutine = StartCoroutine(ExpandCashoutRoutine(DEFAULT_CASHOUT_EXPAND_TIME));
                    }
                }
                else
                {
                    if (expandCashoutRoutine != null)
                    {
                        StopCoroutine(expandCashoutRoutine);
                        expandCashoutRoutine = null;
                    }

                    RetreatCashout();
                }
                break;
        }
    }

    /// <summary>
    /// Undoes ExpandCashout and is also called by CashOutScreen when a cash-out is confirmed; the
    /// context is released only if held, so repeat calls just hide the button again.
    /// </summary>
    public void RetreatCashout()
    {
        if (hardwareControl.containsAny(ControlContext.DISABLED_CASHOUT))
        {
            hardwareControl.contextExit(ControlContext.DISABLED_CASHOUT);
        }

        cashoutBtn.gameObject.SetActive(false);
        cashoutBtn.interactable = false;

        anim.SetBool("open", false);
    }

    public void CallAttendant()
    {
        callAttendant.SetBool("on", true);
    }

    public void EnableCashoutScreen()
    {
        // The IsActive guards keep CashOutScreen's open and close events from firing again, which
        // would re-run DoWhenTiltsUpdated.
        if (cashoutScreen.IsActive)
            return;

        cashoutScreen.Activate();
    }

    public void DisableCashoutScreen()
    {
        if (!cashoutScreen.IsActive)
            return;

        cashoutScreen.Disable();
    }

    public void SetDisabledReason(CabinetDisableReason reason)
    {
        this.logger.DEBUG(LogCategory.DEFAULT, "Disabled: ", reason.type);
        this.logger.PLAYER_DEBUG(LogCategory.DEFAULT, "Setting Disable reason: ", reason.type);
        // The reason is recorded and the title and message are set before visibility is
        // re-evaluated, so the text is in place if the overlay opens.
        disableReasons.Add(reason);

        string displayTitle = "Dispositivo desabilitado";
        string displayMessage = GetDisplayMessage(reason);

        this.SetTitle(displayTitle);
        this.SetMessage(displayMessage);

        CheckIfShouldDisabledScreenBeActive();
    }

    public void SetUpdatingNewInformation()
    {
        this.SetTitle("Dispositivo aguardando");
        this.SetMessage("Atualizando informações do servidor");
        // gameController may be null; the help screen is closed only when it exists.
        gameController?.GameInfoController.ToggleHelpScreen(false);
        CheckIfShouldDisabledScreenBeActive();
    }

    public bool canCashout()
    {
        return false;
    }

    /// <summary>
    /// Starts from the text for the given reason's type, or empty for unlisted types, then appends
    /// each disabled tilt reason with ", " separators. A "SEARCHING PRINTER" tilt is dropped when
    /// reason text exists. Example: SERVER_UNREACHABLE with tilts "SEARCHING PRINTER" and "A" gives
    /// "Server não encontrado, A"; an unlisted type with the same tilts gives "SEARCHING PRINTER,
    /// A".
    /// </summary>
    private string GetDisplayMessage(CabinetDisableReason reason)
    {
        string disabledMessage = string.Empty;

        switch (reason.type)
        {
            case CabinetDisableReasonType.NOT_CONFIGURED:
            case CabinetDisableReasonType.SERVER_UNREACHABLE:
                disabledMessage = "Server não encontrado";
                break;

            case CabinetDisableReasonType.TRIMESTER_CLOSED:
                disabledMessage = "Trimestre não aberto";
                break;

            case CabinetDisableReasonType.OUT_OF_GEO_ZONE:
                disabledMessage = "Local não encontrado";
                break;

            case CabinetDisableReasonType.SERVER_INACTIVE:
                disabledMessage = "Servidor Indisponível.";
                break;

            case CabinetDisableReasonType.DEVICE_INACTIVE:
                disabledMessage = ActivationMessage;
                break;

            case CabinetDisableReasonType.TILT_CONFIRM:
                // TILT_CONFIRM shows the reason's own message in upper case; INVALID_VERSION shows
                // it unchanged.
                disabledMessage = reason.message.ToUpper();
                break;

            case CabinetDisableReasonType.PIX_NOT_SYNC:
                disabledMessage = "FALHA DE COMUNICAÇÃO.\nCHAME UM OPERADOR.";
                break;

            case CabinetDisableReasonType.INVALID_VERSION:
                disabledMessage = reason.message;
                break;
        }

        var tilts = tiltController.GetDisabledTiltReasons();

        var isDisableReasonFilled = !string.IsNullOrEmpty(disabledMessage);
        // Number of parts so far; while it is zero, the next tilt gets no leading separator.
        var totalDisabledReaons = string.IsNullOrEmpty(disabledMessage) ? 0 : 1;

        foreach (var tilt in tilts)
        {
            if (tilt.Equals("SEARCHING PRINTER") && isDisableReasonFilled)
            {
                this.logger.DEBUG(LogCategory.DISABLED_SCREEN, "Avoiding server message stack with searching printer");
                continue;
            }

            disabledMessage += (totalDisabledReaons == 0 ? "" : ", ") + tilt;
            totalDisabledReaons++;
        }

        this.logger.DEBUG(LogCategory.DISABLED_SCREEN, "Updating Disabled message to " + disabledMessage);
        return disabledMessage;
    }

    /// <summary>
    /// Reads Cabinet.status.currentDisabledReason, not the reasons recorded here. Unlike
    /// GetDisplayMessage, it gives OUT_OF_GEO_ZONE and INVALID_VERSION fixed texts of its own and
    /// returns empty for TILT_CONFIRM and any other type.
    /// </summary>
    private string CheckMainReason()
    {
        CabinetDisableReason reason = Cabinet.status.currentDisabledReason;

        if (reason == null)
        {
            return string.Empty;
        }

        switch (reason.type)
        {
            case CabinetDisableReasonType.NOT_CONFIGURED:
            case CabinetDisableReasonType.SERVER_UNREACHABLE:
                return "Server não encontrado";

            case CabinetDisableReasonType.OUT_OF_GEO_ZONE:
                return "Local fechado";

            case CabinetDisableReasonType.TRIMESTER_CLOSED:
                return "Trimestre não aberto";

            case CabinetDisableReasonType.PIX_NOT_SYNC:
                return "FALHA DE COMUNICAÇÃO.\nCHAME UM OPERADOR.";

            case CabinetDisableReasonType.SERVER_INACTIVE:
                return "Servidor Indisponível.";

            case CabinetDisableReasonType.DEVICE_INACTIVE:
                return ActivationMessage;

            case CabinetDisableReasonType.INVALID_VERSION:
                return "Versão inválida.";

            default:
                return string.Empty;
        }
    }

    public void DoWhenTiltsUpdated()
    {
        // A wait for the operator menu is already pending, and it re-runs this method when the
        // menu closes.
        if (checkOperatorMenuRoutine != null)
        {
            return;
        }

        if (operatorMenuScreen.IsActive)
        {
            // A coroutine cannot start on an inactive object, so while hidden the update is simply
            // dropped while the menu is open.
            if (!isActiveAndEnabled)
            {
                return;
            }

            checkOperatorMenuRoutine = StartCoroutine(WaitForOperatorMenuClose());
            return;
        }

        // The background is hidden while the jackpot or cash-out screen is shown over it.
        background.SetActive(!jackpotScreen.IsActive && !cashoutScreen.IsActive);

        // The jackpot confirm button is enabled only with all doors closed.
        jackpotScreen.EnableConfirmButton(!tiltController.hasDoorsOpen());

        // The cash-out button is usable only when it is visible and neither the cash-out nor the
        // jackpot screen is open.
        cashoutBtn.interactable = cashoutBtn.isActiveAndEnabled && !cashoutScreen.IsActive && !jackpotScreen.IsActive;

        var mainReason = CheckMainReason();
        var isDisableReasonFilled = !string.IsNullOrEmpty(mainReason);

        var tilts = tiltController.GetDisabledTiltReasons();
        var totalDisabledReaons = string.IsNullOrEmpty(mainReason) ? 0 : 1;

        // Here "SEARCHING PRINTER" is not filtered; a server-unreachable reason with tilts "A" and
        // "B" yields "Server não encontrado, A, B".
        foreach (var tilt in tilts)
        {
            mainReason += (totalDisabledReaons == 0 ? "" : ", ") + tilt;
            totalDisabledReaons++;
        }

        this.logger.DEBUG(LogCategory.DISABLED_SCREEN, "Tilt received: Updating Disabled message to " + mainReason);

        // Empty text leaves the previous message on screen, and web-game disable reasons are
        // dropped from the set.
        if (!string.IsNullOrEmpty(mainReason))
        {
            SetMessage(mainReason);
        }
        else
        {
            disableReasons.RemoveWhere(r => r.type == CabinetDisableReasonType.PDM_WEBGAME_DISABLED);
        }

        // A current reason keeps the overlay open, and only the cash-out state is refreshed.
        if (isDisableReasonFilled)
        {
            CheckCashoutOnTiltUpdated();

            if (isActiveAndEnabled && !canCashout())
            {
                DisableCashoutScreen();
            }
        }
        else
        {
            // With no reason and the overlay hidden, there is nothing to close.
            if (!isActiveAndEnabled)
            {
                return;
            }

            if (!canCashout())
            {
                DisableCashoutScreen();
            }

            // ActivateOverlay sets scale 0 for a play with a door open; once the doors are closed,
            // the overlay closes.
            if (Time.timeScale == 0 && !tiltController.hasDoorsOpen())
            {
                Disable();
            }
            else if (tilts.Count == 0 &&
                !tiltController.hasDoorsOpen() &&
                Cabinet.hardwareControl.containsAny(ControlContext.DISABLED))
            {
                Disable();
            }
            else
            {
                CheckCashoutOnTiltUpdated();
            }
        }
    }

    /// <summary>
    /// When canCashout is false, cancels any pending expansion and hides the button. When true,
    /// starts one delayed expansion unless one is pending, the button is already usable or the
    /// object is inactive.
    /// </summary>
    private void CheckCashoutOnTiltUpdated()
    {
        bool value = canCashout();

        if (!value)
        {
            if (expandCashoutRoutine != null)
            {
                StopCoroutine(expandCashoutRoutine);
                expandCashoutRoutine = null;
            }
            RetreatCashout();
        }
        else if (value)
        {
            if (expandCashoutRoutine != null)
            {
                return;
            }
            if (cashoutBtn.interactable)
            {
                return;
            }

            if (gameObject.activeSelf)
            {
                expandCashoutRoutine = StartCoroutine(ExpandCashoutRoutine(DEFAULT_CASHOUT_EXPAND_TIME));
            }
        }
    }

    /// <summary>
    /// Waits the given delay, shows the button, then clears the handle so a later check can
    /// schedule again.
    /// </summary>
    private IEnumerator ExpandCashoutRoutine(float time)
    {
        yield return WaitForSecondsCustom.Get(time);
        ExpandCashout();
        expandCashoutRoutine = null;
    }

    private Coroutine checkOperatorMenuRoutine;

    private IEnumerator WaitForOperatorMenuClose()
    {
        // WaitWhile checks every frame; the handle is cleared before the re-run, so
        // DoWhenTiltsUpdated is not turned away by its own guard.
        yield return new WaitWhile(() => operatorMenuScreen.IsActive);
        checkOperatorMenuRoutine = null;
        DoWhenTiltsUpdated();
    }

    private bool? gamInputStateWhenPaused = null;

    /// <summary>
    /// Runs after every Update, so any change to Time.timeScale made during the frame is
    /// overwritten; while the operator menu is open, the scale is left as others set it.
    /// </summary>
    private void LateUpdate()
    {
        // Force time to be the same if something changes on the Time scale
        if (!operatorMenuScreen.IsActive && forceTimeScale)
            Time.timeScale = currentTimeScale;
    }
}
