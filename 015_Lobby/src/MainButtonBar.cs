/*
 * Drives the in-game button bar: it wires player clicks to public events (play, wager up and down,
 * help, lobby), keeps the enabled and interactable state of every button in step with balance,
 * wager limits and open panels, and runs autoplay by simulating play clicks. The base class keeps
 * a shared list of buttons and makes them non-interactable while the autoplay terminal reports
 * itself active. MainButtonBar fills that list in Awake, subscribes to ticket and wager events,
 * and adds listeners in Start. The two panel flags (menu open, pix open) and IsAutoPlayOn feed
 * into ToggleButtons, which every enable path funnels through.
 */
using System;
using System.Collections.Generic;
using com.telbeno.cabinet;
using UnityEngine;
using UnityEngine.UI;
using static PixCash;
using Input = UnityEngine.Input;


public abstract class ButtonBarBase : MonoBehaviour
{
    protected static readonly com.telbeno.common.log.ILog logger =
        com.telbeno.common.log.LoggerFactory.getLogger(typeof(ButtonBarBase));
    /// <summary>
    /// Filled by subclasses; entries may be null, and every loop over it skips nulls.
    /// </summary>
    protected List<GenericButton> buttons = new List<GenericButton>();

    protected virtual void Start()
    {
        // Subscription happens only if the autoplay terminal exists at Start; OnDestroy mirrors
        // the same check.
        if (AutoplayTerminal.Instance != null)
            AutoplayTerminal.Instance.OnActiveChanged += SetUserIteraction;
    }
    protected virtual void OnDestroy()
    {
        if (AutoplayTerminal.Instance != null)
            AutoplayTerminal.Instance.OnActiveChanged -= SetUserIteraction;
    }

    /// <summary>
    /// Sets Disabled value to all Buttons based on value.
    /// </summary>
    /// <param name="value"> true to enable, false to disable. </param>
    public virtual void SetButtonsEnabled(bool value)
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            GenericButton genericButton = buttons[i];

            if (genericButton == null)
                continue;

            genericButton.Disabled = !value;
        }
    }

    /// <summary>
    /// Sets Interactable value to all Buttons based on value.
    /// </summary>
    /// <param name="value"> true to make intetractable, false to make not intetractable. </param>
    protected virtual void SetButtonsIteractable(bool value)
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            GenericButton genericButton = buttons[i];

            if (genericButton != null)
                genericButton.Interactable = value;
        }
    }

    /// <summary>
    /// The flag is inverted: when the autoplay terminal becomes active, the buttons lose
    /// interactivity, and they regain it when it goes inactive.
    /// </summary>
    private void SetUserIteraction(bool value)
    {
        SetButtonsIteractable(!value);
    }
}
public class MainButtonBar : ButtonBarBase
{
    public event Action OnPlayActionEvent;
    public event Action OnStopActionEvent;
    public event Action OnReturnToLobbyActionEvent;
    public event Action OnIncreaseWagerActionEvent;
    public event Action OnDecreaseWagerActionEvent;
    public event Action OnToggleHelpScreenActionEvent;

    public GenericButton MenuButton => homeButton;

    [Header("Pix Button References")]
    [SerializeField] protected GenericButton pixButton;
    [SerializeField] protected GenericButton cashInButton;
    [SerializeField] protected GenericButton cashOutButton;

    [Header("Main Button References")]
    [SerializeField] protected GenericButton menuButton;
    [SerializeField] protected UnityEngine.UI.Button soundButton;
    [SerializeField] protected GenericButton gameInfoButton;
    [SerializeField] protected GenericButton homeButton;

    [Header("Wager Button References")]
    [SerializeField] protected GenericButton increaseWagerButton;
    [SerializeField] protected GenericButton decreaseWagerButton;

    [Header("Play Button References")]
    [SerializeField] protected GenericButton playButton;
    [SerializeField] protected GenericButton autoPlayButton;
    [SerializeField] protected GenericButton stopAutoPlayButton;
    [Header("Misc")]
    [SerializeField] protected UnityEngine.UI.Button fakePlayButton;
    [SerializeField] protected UnityEngine.UI.Button fakeAutoPlayButton;
    [SerializeField] protected GameObject[] fakeButtonGOs;
    [SerializeField] protected float onEnableAutoPlayDelay;
    [SerializeField] protected UnityEngine.UI.Text CurrentTicketId;
    private const string TICKET = "BILHETE: ";

    private bool isMenuButtonClicked = false;
    private bool isPixButtonClicked = false;

    public bool IsAutoPlayOn { get; private set; } = false;
    public bool IsPlaying { get; private set; } = false;
    public static MainButtonBar instance { get; private set; }

    /// <summary>
    /// First instance wins; a later MainButtonBar keeps running but does not replace the static
    /// reference.
    /// </summary>
    protected virtual void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }
        // Only menu, pix and the two wager buttons go in the shared list, so play is handled
        // separately, as in the SetButtonsIteractable override.
        buttons.Add(menuButton);
        buttons.Add(pixButton);
        buttons.Add(increaseWagerButton);
        buttons.Add(decreaseWagerButton);
        
        // These handlers are removed again in OnDestroy; both require GameTerminal.Instance to
        // exist.
        GameTerminal.Instance.OnServerTicketIdRecieved += SetCurrentTicketId;
        GameTerminal.Instance.OnLocalServerTicketRecieved += SetLocalServerTicketId;
        GameTerminal.Instance.OnLocalTicketIdRecieved += SetCurrentLocalTicketId;
    }

    protected virtual void OnEnable()
    {
        // If autoplay was on when the bar was disabled, play resumes after onEnableAutoPlayDelay
        // seconds through a simulated click.
        if (IsAutoPlayOn)
        {
            Invoke(nameof(ExecutePlaySimulateClick), onEnableAutoPlayDelay);
        }
    }

    private void SetCurrentTicketId()
    {
        CurrentTicketId.text = TICKET + Cabinet.model.pixCurrentTicketID;
    }

    private void SetLocalServerTicketId(string ticketId)
    {
        CurrentTicketId.text = TICKET + ticketId;
    }

    private void SetCurrentLocalTicketId()
    {
        CurrentTicketId.text = TICKET + GameTerminal.Instance.CurrentLocalTicketId.ToString();
    }

    protected override void Start()
    {
        base.Start();
        Singleton<AbstractGameController>.IfInstanceNotNull(gameController =>
        {
            gameController.OnWagerChangeEvent += UpdateWagerButtons;
        });

        // Turn off fake play buttons
        SetFakeButtonGameobjectsActiveState(false);

        menuButton?.onClick.AddListener(OnMenuButtonClick);
        pixButton?.onClick.AddListener(OnPixButtonClick);

        playButton?.onClick.AddListener(OnPlayAction);
        increaseWagerButton?.onClick.AddListener(IncreaseWager);
        decreaseWagerButton?.onClick.AddListener(DecreaseWager);
        homeButton?.onClick.AddListener(ReturnToLobby);
        gameInfoButton?.onClick.AddListener(ToggleHelpScreen);
        autoPlayButton?.onClick.AddListener(OnAutoPlayButtonClick);
        stopAutoPlayButton?.onClick.AddListener(() =>
        {
            ToggleAutoPlayButtons(false);
            stopAutoPlayButton.GetComponent<WorldButtonBase>().PlaySfx();
        });
        // Unlike the other listeners, the fake buttons have no null check, so both references must
        // be assigned.
        fakePlayButton.onClick.AddListener(OnFakeButtonClick);
        fakeAutoPlayButton.onClick.AddListener(OnFakeButtonClick);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameTerminal.Instance.OnServerTicketIdRecieved -= SetCurrentTicketId;
        GameTerminal.Instance.OnLocalServerTicketRecieved -= SetLocalServerTicketId;
        GameTerminal.Instance.OnLocalTicketIdRecieved -= SetCurrentLocalTicketId;

        Singleton<AbstractGameController>.IfInstanceNotNull(gameController =>
        {
            gameController.OnWagerChangeEvent -= UpdateWagerButtons;
        });
    }

    /// <summary>
    /// The wager argument is ignored; limits come from the controller's WagerIndex. With five wager
    /// amounts, index 0 disables decrease and index 4 disables increase; a single-amount array
    /// disables both.
    /// </summary>
    protected virtual void UpdateWagerButtons(int wager = 0)
    {
        var gameController = Singleton<AbstractGameController>.Instance;
        int currentIndex = gameController.WagerIndex;
        int maxWagerIndex = gameController.WagerAmounts.Length - 1;
        decreaseWagerButton.Disabled = currentIndex == 0;
        increaseWagerButton.Disabled = currentIndex == maxWagerIndex;
    }

    private void OnFakeButtonClick()
    {
        // Pix button popup is show when not sufficient balalnce
        GameTerminal.Instance.ShowInsufficientPopup();
    }

    /// <summary>
    /// Sets Disabled value to all Buttons based on value.
    /// </summary>
    /// <param name="value"> true to enable, false to disable. </param>
    public override void SetButtonsEnabled(bool value)
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            GenericButton genericButton = buttons[i];

            if (genericButton == null)
                continue;

            // Wager buttons are not simply enabled; on enable they are re-evaluated so a button at
            // a limit stays disabled.
            if (genericButton == decreaseWagerButton || genericButton == increaseWagerButton)
            {
                if (value)
                    UpdateWagerButtons();
                else
                    genericButton.Disabled = true;
            }
            else
            {
                // Skipping keeps the other panel's button locked while one panel is open; the
                // click handlers set these locks.
                if (genericButton == pixButton && isMenuButtonClicked) continue;
                if (genericButton == menuButton && isPixButtonClicked) continue;

                genericButton.Disabled = !value;
            }

        }

        if (!value)
        {
            // Disabling also turns off play and autoplay and clears IsPlaying.
            ToggleButtons(false);
        }
        if(homeButton != null)
        {
            // With only one game there is no lobby to return to, so home stays disabled;
            // ReturnToLobby applies the same check.
            if(Cabinet.model.TotalAvaiableGames == 1)
            {
                homeButton.Disabled = true;
            }
        }
    }

    protected virtual void OnMenuButtonClick()
    {
        MenuButton?.GetComponent<WorldButtonBase>().PlaySfx();
        // Each click flips the menu panel. Opening it disables play and autoplay and pix; closing
        // it re-enables play only if the balance covers the current wager.
        isMenuButtonClicked = !isMenuButtonClicked;
        bool buttonsEnabled = !isMenuButtonClicked && HasSufficientBalance();
        ToggleButtons(buttonsEnabled);

        pixButton.Disabled = isMenuButtonClicked;

        homeButton.gameObject.SetActive(isMenuButtonClicked);
        gameInfoButton.gameObject.SetActive(isMenuButtonClicked);
        soundButton.gameObject.SetActive(isMenuButtonClicked);
    }

    public virtual void OnPixButtonClick()
    {
        pixButton?.GetComponent<WorldButtonBase>().PlaySfx();
        // Same pattern as the menu click, with the roles of menu and pix swapped and the cash-in
        // and cash-out buttons shown while open.
        isPixButtonClicked = !isPixButtonClicked;
        bool buttonsEnabled = !isPixButtonClicked && HasSufficientBalance();
        ToggleButtons(buttonsEnabled);

        menuButton.Disabled = isPixButtonClicked;

        cashInButton.gameObject.SetActive(isPixButtonClicked);
        cashOutButton.gameObject.SetActive(isPixButtonClicked);
    }

    protected override void SetButtonsIteractable(bool value)
    {
        // Play is not in the shared list, so it is set here before the listed buttons.
        if (playButton != null)
            playButton.Interactable = value;

        base.SetButtonsIteractable(value);
    }

    protected virtual void ToggleHelpScreen()
    {
        // Greys out sound, home and info while the help screen is being shown.
        SetButtonsStateOnInfoPageToggle(false);
        OnToggleHelpScreenActionEvent?.Invoke();
    }

    protected virtual void ReturnToLobby()
    {
        if(Cabinet.model.TotalAvaiableGames == 1)
        {
            return;
        }
        OnReturnToLobbyActionEvent?.Invoke();
    }

    protected virtual void IncreaseWager()
    {
        increaseWagerButton?.GetComponent<WorldButtonBase>().PlaySfx();
        OnIncreaseWagerActionEvent?.Invoke();
    }

    protected virtual void DecreaseWager()
    {
        decreaseWagerButton?.GetComponent<WorldButtonBase>().PlaySfx();
        OnDecreaseWagerActionEvent?.Invoke();
    }

    protected virtual void OnPlayAction()
    {
        logger.PLAYER_DEBUG(GameLogCategory.BUTTON_BAR, $"Processing OnPlayAction");
        OnPlayActionEvent?.Invoke();
        // During autoplay the click sound is skipped; OnAutoPlayButtonClick sets IsAutoPlayOn
        // before its simulated click, so even the first autoplay round is silent here.
        if (!IsAutoPlayOn)
        {
            playButton?.GetComponent<WorldButtonBase>().PlaySfx();
        }
        // IsPlaying blocks ExecutePlaySimulateClick until ToggleButtons(false) or DisableAutoPlay
        // clears it.
        IsPlaying = true;
    }

    public virtual void ToggleButtons(bool value)
    {
        // An open menu or pix panel keeps play and autoplay disabled whatever value is passed.
        bool isSelectedMenuOrChash = isMenuButtonClicked || isPixButtonClicked;
       
        if (playButton != null)
        {
            playButton.Disabled = isSelectedMenuOrChash || !value;
            if (!value)
            {
                IsPlaying = false;
            }
        }
   
        if (autoPlayButton != null)
        {
            autoPlayButton.Disabled = isSelectedMenuOrChash || !value;
        }

        // The fake buttons are refreshed only while autoplay is off.
        if (fakePlayButton != null && fakeAutoPlayButton != null && !IsAutoPlayOn)
            ToggleFakePlayAndAutoPlayButtons();
    }

    private void ToggleFakePlayAndAutoPlayButtons()
    {
        // Fake buttons are shown and clickable only when the balance can't cover the wager;
        // clicking them opens the insufficient-balance popup.
        fakePlayButton.interactable = !HasSufficientBalance();
        fakeAutoPlayButton.interactable = !HasSufficientBalance();
        fakePlayButton.gameObject.SetActive(!HasSufficientBalance());
        fakeAutoPlayButton.gameObject.SetActive(!HasSufficientBalance());
    }
    
    public virtual void ExecutePlaySimulateClick()
    {
        // Prevents starting a second round while one is in progress.
        if (IsPlaying) return;
        if (playButton != null)
        {
            logger.PLAYER_DEBUG(GameLogCategory.BUTTON_BAR, "Executing Play button simulate click");
            playButton.DoSimulateClick();
        }
    }
    
    public bool CanExecutePlayButton()
    {
        return playButton.Interactable && !playButton.Disabled;
    }

    protected void OnAutoPlayButtonClick()
    {
        logger.PLAYER_DEBUG(GameLogCategory.BUTTON_BAR, "Processing OnAutoPlayAction");
        autoPlayButton?.GetComponent<WorldButtonBase>().PlaySfx();
        // Autoplay state is switched on before the simulated click so OnPlayAction already sees
        // IsAutoPlayOn.
        ToggleAutoPlayButtons(true);
        playButton.DoSimulateClick();
    }

    private static bool HasSufficientBalance()
    {
        // Needs a positive balance of at least the current wager. Cash 0 gives false; cash 5 with
        // wager 10 gives false; cash 10 with wager 10 gives true.
        return
            PulltabsPlayer.Instance.CashAmount > 0 &&
            !(PulltabsPlayer.Instance.CashAmount < Singleton<AbstractGameController>.Instance.CurrentWager);
    }

    private static bool IsBetMoreThanBalance()
    {
        return PulltabsPlayer.Instance.CashAmount > 0 && PulltabsPlayer.Instance.CashAmount < Singleton<AbstractGameController>.Instance.CurrentWager;
    }

    private void ToggleAutoPlayButtons(bool isAutoPlayClicked)
    {
        // The autoplay button is only changed while play is usable.
        if (CanExecutePlayButton())
        {
            autoPlayButton.Disabled = isAutoPlayClicked;
        }
        
        SetFakeButtonGameobjectsActiveState(isAutoPlayClicked);
        stopAutoPlayButton.gameObject.SetActive(isAutoPlayClicked);

        // The flag is flipped, not set from the argument; DisableAutoPlay calls this only when
        // IsAutoPlayOn is true.
        IsAutoPlayOn = !IsAutoPlayOn;
    }

    public void DisableAutoPlay()
    {
        if (IsPlaying)
        {
            IsPlaying = false;
        }
        
        if (!HasSufficientBalance())
        {
            ToggleFakePlayAndAutoPlayButtons();
        }

        if (IsAutoPlayOn)
        {
            ToggleAutoPlayButtons(false);
        }
    }

    private void SetFakeButtonGameobjectsActiveState(bool value)
    {
        // Every entry must be non-null; a null element throws here.
        foreach (GameObject fakeButtonGO in fakeButtonGOs)
        {
            fakeButtonGO.SetActive(value);
        }
    }

    public void SetButtonsStateOnInfoPageToggle(bool enable = true)
    {
        soundButton.interactable = enable;
        Singleton<VolumeToogle>.Instance.SetTransitionAnimtionOnInfoPage(enable);
        soundButton.GetComponent<Image>().color = enable ? UnityEngine.Color.white : UnityEngine.Color.grey;
        homeButton.Disabled = !enable;
        gameInfoButton.Disabled = !enable;
    }

}
