using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.telbeno.cabinet;
using com.telbeno.cabinet.events;
using com.telbeno.common.log;
using UnityEngine;

/// <summary>
/// The base of a game's controller, the one Singleton&lt;AbstractGameController&gt;. It holds the
/// wager (an index in the wager list), the player's cash, the game's settings and the play cycle:
/// PlayLocalGame takes the wager and, with local input, builds the play's grid data from a sample
/// ticket (BuildGridData); a server ticket comes through OnServerTicketArrival. The grid reveals
/// the play; the game's RevealInEnded shows the winlines and adds the prize (AddToWinOutputs, which
/// the layout rolls up) or starts the bonus the play names (StartBonus), whose end comes back
/// through EndBonusSequence; with the prize shown the game goes back to idle.
/// </summary>
public abstract class AbstractGameController : Singleton<AbstractGameController>
{
    protected static readonly ILog logger = LoggerFactory.getLogger(typeof(AbstractGameController));

    [SerializeField] protected AbstractGrid grid;
    [SerializeField] protected AbstractGameLayout layout;
    [SerializeField] protected InputMode inputMode = InputMode.Local;
    [SerializeField] protected TextAsset[] ticketSamples;
    [SerializeField] protected TextAsset ticketDummy;
    [SerializeField] protected string ticketSamplesFolder;
    [SerializeField] protected TextAsset gameSettings;
    [SerializeField] protected int[] wagerAmounts = { 25, 50, 100, 200, 500 };
    [SerializeField] protected int defaultWagerIndex;
    [SerializeField] protected bool topSymbolsExpectation = true;
    [SerializeField] protected bool useScatterExpectation = true;
    [SerializeField] public bool bypassGameRecallInStates;
    [SerializeField] protected ServerData serverData = new ServerData();
    [SerializeField] protected MainButtonBar buttonBar;
    [SerializeField] public GameInfoController GameInfoController;

    protected GameTerminal gameTerminal;

    private static Dictionary<string, Dictionary<string, object>> settings = new Dictionary<string, Dictionary<string, object>>();

    public event Action<int> OnWagerChangeEvent;
    public event Action<int> OnCashChangeEvent;
    public event Action OnPrizeWinEvent;
    public event Action OnPlayStartEvent;
    public event Action OnGameIdleEvent;
    public event Action OnGameReadyEvent;
    public event Action OnSceneLoadedEvent;
    public event Action<InputMode> OnInputModeChangedEvent;
    public event Action<int> OnBonusStartEvent;
    public event Action<BonusBase> OnBonusTransitionInStart;
    public event Action<BonusBase> OnBonusTransitionOutStart;
    public event Action<BonusBase> OnBonusTransitionOutEnd;
    public event Action<BonusBase> OnBonusEndEvent;
    public event Action<GameRecallEvent> OnGameRecallRequestedEvent;

    public GameController.GameState gameState = GameController.GameState.IDLE;

    public AbstractGridData currentData { get; protected set; }

    public BonusBase CurrentBonus { get; protected set; }

    public bool InBonusScene { get; protected set; }

    /// <summary>
    /// From a bonus's start until its transition out ends the bonus is on screen; a play that
    /// ends meanwhile ends when it has gone (its bonus takes no new play until then).
    /// </summary>
    private bool bonusOnScreen, playEndHeld;

    public bool InBonus => CurrentBonus != null && gameState == GameController.GameState.BONUS;

    public int WagerIndex { get; private set; }

    public int[] WagerAmounts => wagerAmounts;

    public int CurrentWager => wagerAmounts[WagerIndex];

    public InputMode SelectedInputMode => inputMode;

    public AbstractGrid Grid => grid;

    public AbstractGameLayout Layout => layout;

    public GameController.GameState GameState => gameState;

    public ServerData ServerData => serverData;

    public MainButtonBar ButtonBar => buttonBar;

    public PaytableValues CurrentPaytable => serverData.GetCurrentPaytable();

    protected bool TopSymbolsExpectation => topSymbolsExpectation;

    protected bool UseScatterExpectation => useScatterExpectation;

    public virtual int BonusCount => 0;

    /// <summary>
    /// The player's cash (cents), kept by the PulltabsPlayer.
    /// </summary>
    public int CashAmount
    {
        get => PulltabsPlayer.Instance.CashAmount;
        set => PulltabsPlayer.Instance.SetCashAmount(value);
    }

    protected override void Awake()
    {
        base.Awake();
        gameTerminal = FindObjectOfType<GameTerminal>();
        if (gameSettings != null)
            LoadSettings(gameSettings.text);
        WagerIndex = Mathf.Clamp(defaultWagerIndex, 0, wagerAmounts.Length - 1);
    }

    /// <summary>
    /// Without sample tickets set, the game's own are read from ticketSamplesFolder (every .json
    /// file, the first also standing for the dummy ticket).
    /// </summary>
    protected virtual void Start()
    {
        if ((ticketSamples == null || ticketSamples.Length == 0) && !string.IsNullOrEmpty(ticketSamplesFolder))
        {
            ticketSamples = Directory.GetFiles(ticketSamplesFolder, "*.json").OrderBy(f => f).Select(f => new TextAsset(File.ReadAllText(f))).ToArray();
            ticketDummy = ticketDummy ?? ticketSamples.FirstOrDefault();
        }
        PulltabsPlayer.Instance.OnActiveGameDataUpdatedEvent += OnActiveGameDataUpdated;
        if (layout != null)
            layout.OnWinOutputRollupEndedEvent += OnPrizeShown;
        if (buttonBar != null)
        {
            // The button bar's requests: a play, the wager one step along the list, and the lobby.
            buttonBar.OnPlayActionEvent += () => PlayLocalGame();
            buttonBar.OnReturnToLobbyActionEvent += () => gameTerminal.RequestLobby();
            buttonBar.OnIncreaseWagerActionEvent += () => ChangeWager(WagerIndex + 1);
            buttonBar.OnDecreaseWagerActionEvent += () => ChangeWager(WagerIndex - 1);
        }
        OnSceneLoadedEvent?.Invoke();
    }

    protected override void OnDestroy()
    {
        if (PulltabsPlayer.Instance != null)
            PulltabsPlayer.Instance.OnActiveGameDataUpdatedEvent -= OnActiveGameDataUpdated;
        if (layout != null)
            layout.OnWinOutputRollupEndedEvent -= OnPrizeShown;
        base.OnDestroy();
    }

    /// <summary>
    /// The game's settings: a JSON object of groups of named values, such as
    /// {"Grid": {"RevealEndDelay": 0.5}}. A setting the game doesn't give is defaultValue.
    /// </summary>
    public static float GetFloatSetting(string group, string name, float defaultValue = 0f)
    {
        if (settings.TryGetValue(group, out Dictionary<string, object> values) && values.TryGetValue(name, out object value))
            return Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
        return defaultValue;
    }

    public static void LoadSettings(string json)
    {
        settings = ((Dictionary<string, object>)AbstractGridData.ParseJson(json))
            .ToDictionary(group => group.Key, group => (Dictionary<string, object>)group.Value);
    }

    public T GetGrid<T>() where T : AbstractGrid => grid as T;

    public T GetLayout<T>() where T : AbstractGameLayout => layout as T;

    #region Wager

    public int GetCurrWagerAmount() => CurrentWager;

    /// <summary>
    /// Moves to a place in the wager list; a place outside it goes to the nearest end.
    /// </summary>
    public void ChangeWager(int wagerIndex)
    {
        WagerIndex = Mathf.Clamp(wagerIndex, 0, wagerAmounts.Length - 1);
        OnWagerChangeEvent?.Invoke(CurrentWager);
    }

    public void SetWagerIndex(int wagerIndex) => ChangeWager(wagerIndex);

    public void ChangeToDefaultWager() => ChangeWager(defaultWagerIndex);

    #endregion

    #region Play cycle

    /// <summary>
    /// Starts a play at the current wager. With local input the wager is taken from the cash and
    /// the play's grid data comes from a sample ticket; with server input the game state machine
    /// is told of the play and the ticket (ticketId asks for one) comes through
    /// OnServerTicketArrival.
    /// </summary>
    public virtual void PlayLocalGame(int? ticketId = null)
    {
        gameState = GameController.GameState.PLAYING;
        if (inputMode != InputMode.Local)
        {
            // Without the credit for the wager no ticket is asked for and the game stays idle.
            if (!gameTerminal.RequestTicket(CurrentWager, true, ticketId))
            {
                gameState = GameController.GameState.IDLE;
                return;
            }
            Cabinet.gameFSM?.DispatchEventInStates(GameEventType.AUTOAPI_PLAY_REQUESTED, (inputMode, CurrentWager, CashAmount));
            // The play holds the buttons until the game is idle again (the idle state's end of play
            // leaves this context): the game hears that it lost them, and its play button resets.
            gameTerminal.hardwareControl.contextEnter(com.telbeno.cabinet.context.ControlContext.CTX_GAME_PLAYING, OnHardwareControl);
            gameTerminal.ConsumeTicket(true);
            return;
        }

        CashAmount -= CurrentWager;
        InvokeOnCashChangeEvent(CashAmount);
        AbstractGridData gridData = BuildGridData<AbstractGridData>();
        RefineGridData(gridData);
        layout?.UpdateWinOutput(0);
        grid.PlayWithData(gridData);
        AssignPrizeIndex(gridData);
        InvokeOnPlayStartEvent();
    }

    /// <summary>
    /// The play's grid data, of the game's own kind, from the next local ticket.
    /// </summary>
    protected abstract GRIDDATA BuildGridData<GRIDDATA>() where GRIDDATA : AbstractGridData;

    /// <summary>
    /// The grid data of a ticket that comes without a play (a recall or a ticket set by hand).
    /// </summary>
    protected abstract void GenerateGridData(string ticket);

    public abstract void OnServerTicketArrival(string rawTicket, int[] balances);

    public virtual void OnServerTicketFailed()
    {
        gameState = GameController.GameState.IDLE;
    }

    /// <summary>
    /// Makes the grid data the current play's.
    /// </summary>
    protected virtual void RefineGridData(AbstractGridData gridData)
    {
        currentData = gridData;
    }

    /// <summary>
    /// The play's prize index: the place of its best paying winline, -1 without winlines.
    /// </summary>
    protected virtual void AssignPrizeIndex(AbstractGridData gridData)
    {
        gridData.prizeIndex = -1;
        for (int i = 0; i < gridData.winlinesData.Length; i++)
            if (gridData.prizeIndex < 0 || gridData.winlinesData[i].prize > gridData.winlinesData[gridData.prizeIndex].prize)
                gridData.prizeIndex = i;
    }

    /// <summary>
    /// The celebration level of a winline's symbol; 0 unless the game ranks its symbols.
    /// </summary>
    public virtual int GetComemorationIndex(SymbolType symbol) => 0;

    public virtual void RevealInStarted()
    {
    }

    /// <summary>
    /// A play without prize ends here; the games show their prizes and bonuses first.
    /// </summary>
    public virtual void RevealInEnded()
    {
        EndGameplay();
    }

    /// <summary>
    /// Shows a prize on the layout, which rolls it up; with local input the cash takes it.
    /// </summary>
    public virtual void AddToWinOutputs(int amount, bool isAdditive, int comingFrom = 1, bool skipBigwin = false)
    {
        InvokeOnPrizeWinEvent();
        layout.UpdateWinOutput(amount, isAdditive, true, comingFrom, skipBigwin);
        if (inputMode == InputMode.Local)
            CashAmount += amount;
    }

    private void OnPrizeShown()
    {
        if (gameState == GameController.GameState.PLAYING)
            EndGameplay();
    }

    /// <summary>
    /// The play is over: the game state machine hears that the reveal ended and the terminal ends
    /// the play, which brings the game back to idle (a game run without the terminal goes back to
    /// idle itself).
    /// </summary>
    protected virtual void EndGameplay()
    {
        playEndHeld = bonusOnScreen;
        if (playEndHeld)
            return;
        if (gameTerminal != null)
        {
            Cabinet.gameFSM?.DispatchEventInStates(GameEventType.REVEAL_END);
            gameTerminal.EndGameplay();
        }
        else
            InvokeOnGameIdleEvent();
    }

    public void InvokeOnGameIdleEvent()
    {
        gameState = GameController.GameState.IDLE;
        OnGameIdleEvent?.Invoke();
    }

    public virtual IEnumerator LoadScreenWait()
    {
        yield break;
    }

    public virtual void OnActiveGameDataUpdated(Guid guid)
    {
        OnGameReadyEvent?.Invoke();
    }

    public virtual void OnHardwareControl(com.telbeno.cabinet.context.ControlEvent controlEvent)
    {
    }

    public void SetInputMode(InputMode mode)
    {
        inputMode = mode;
        OnInputModeChangedEvent?.Invoke(mode);
    }

    #endregion

    #region Bonus

    protected virtual BonusBase GetBonus(int index) => null;

    /// <summary>
    /// Hands the play over to the bonus its index names (index 1 is the first bonus).
    /// </summary>
    public virtual void StartBonus()
    {
        CurrentBonus = GetBonus(currentData.bonusIndex - 1);
        gameState = GameController.GameState.BONUS;
        InBonusScene = true;
        bonusOnScreen = true;
        CurrentBonus.OnTransitionInStartEvent += InvokeOnBonusTransitionInStartEvent;
        CurrentBonus.OnTransitionOutStartEvent += InvokeOnBonusTransitionOutStartEvent;
        CurrentBonus.OnTransitionOutEndEvent += InvokeOnBonusTransitionOutEndEvent;
        CurrentBonus.OnBonusEndedEvent += EndBonusReturn;
        OnBonusStartEvent?.Invoke(currentData.bonusIndex);
        CurrentBonus.Setup();
    }

    public virtual void EndBonusReturn(bool addToWinOutputs = true)
    {
        CurrentBonus.OnBonusEndedEvent -= EndBonusReturn;
        InBonusScene = false;
        EndBonusSequence(addToWinOutputs);
    }

    /// <summary>
    /// Back from the bonus: its prize is shown (the play ends when the rollup has), or the play
    /// ends now.
    /// </summary>
    protected void EndBonusSequence(bool addToWinOutputs)
    {
        BonusBase bonus = CurrentBonus;
        CurrentBonus.OnTransitionInStartEvent -= InvokeOnBonusTransitionInStartEvent;
        gameState = GameController.GameState.PLAYING;
        OnBonusEndEvent?.Invoke(bonus);
        if (addToWinOutputs && currentData.totalPrize > 0)
            AddToWinOutputs(currentData.totalPrize, false, 2);
        else
            EndGameplay();
    }

    #endregion

    #region Game recall

    /// <summary>
    /// Asks for a picture of the game (a game recall) in delay seconds, under a context name.
    /// </summary>
    public void TakeGameRecall(string nameContext, float delay = 0f)
    {
        if (bypassGameRecallInStates) return;
        var recall = new GameRecallEvent(nameContext, delay);
        OnGameRecallRequestedEvent?.Invoke(recall);
        if (gameTerminal != null)
            gameTerminal.TakeGameRecall(recall);
    }

    public virtual void OnGameRecallSuccessfullyCaptured(GameRecallEvent recall)
    {
    }

    #endregion

    #region Event invokers

    protected void InvokeOnPrizeWinEvent() => OnPrizeWinEvent?.Invoke();

    protected void InvokeOnCashChangeEvent(int cash) => OnCashChangeEvent?.Invoke(cash);

    protected void InvokeOnPlayStartEvent() => OnPlayStartEvent?.Invoke();

    protected void InvokeOnBonusTransitionInStartEvent() => OnBonusTransitionInStart?.Invoke(CurrentBonus);

    protected void InvokeOnBonusTransitionOutStartEvent() => OnBonusTransitionOutStart?.Invoke(CurrentBonus);

    protected void InvokeOnBonusTransitionOutEndEvent()
    {
        OnBonusTransitionOutEnd?.Invoke(CurrentBonus);
        bonusOnScreen = false;
        if (playEndHeld)
            EndGameplay();
    }

    #endregion
}
