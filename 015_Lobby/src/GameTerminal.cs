/*
 * Keeps one persistent terminal object that sits between the cabinet's event bus and the lobby and
 * game screens. Awake applies display and input settings, subscribes OnGameEvent to cabinet game
 * events and prepares hardware control. Start then registers the game state machine states and
 * sends the machine to its startup state, or to the fake-server state when there is no cabinet
 * integration. A round usually runs SelectGame, a GAME_INFO reply that fills formDict,
 * RequestTicket, ConsumeTicket, a GAME_PLAY_RESULTS reply and then EndGameplay. Across these steps
 * the methods share currentState, formDict, selectedGame, selectedForm and the
 * newIformationArrived flag. Credits, the wager form lists and the game recall capture are kept in
 * step with the controller and the player through the same events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.telbeno.cabinet;
using com.telbeno.cabinet.context;
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.fsm;
using com.telbeno.cabinet.gamefsm;
using com.telbeno.cabinet.gamerecall;
using com.telbeno.cabinet.network;
using com.telbeno.common.fsm;
using com.telbeno.common.log;
using com.telbeno.common.model;
using com.telbeno.common.network;
using com.telbeno.common.utils;
using com.telbeno.hardware;
using com.telbeno.utils;
using _Core._Scripts.Utility;
using Lobby;
using NaughtyAttributes;
using Newtonsoft.Json.Linq;
using offlinePlayHandlerNS;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;

/// <summary>
/// A singleton MonoBehaviour that outlives scene loads. Other scripts reach it through Instance,
/// which finds or creates it as needed.
/// </summary>
public class GameTerminal
    : MonoBehaviour {
    private static readonly ILog logger = LoggerFactory.getLogger(typeof(GameTerminal));

    /// <summary>
    /// The backing field for Instance. Both the Instance getter and Awake write to it.
    /// </summary>
    private static GameTerminal instance;

    /// <summary>
    /// True only for a terminal built by CreateInstanceWithoutIntegration. Start returns early when
    /// it is set, and RequestTicket uses it to skip the lobby request when no forms are known.
    /// </summary>
    private bool isInstanced;

    public bool IsInstanced => isInstanced;

    public event Action OnLobbyExitEvent;
    public event Action OnLobbyEnterEvent;

    public bool cacheLocalTicketsDuringSceneLoading = true;
    /// <summary>
    /// The id of the most recent local sample ticket, written by OnLocalSampleTicketIdRecieved.
    /// </summary>
    public int CurrentLocalTicketId = 0;
    /// <summary>
    /// Maps a wager amount to a server form id (game_id). GAME_INFO rebuilds it. If two forms share
    /// a wager, the later one overwrites the earlier entry.
    /// </summary>
    public Dictionary<int, string> formDict = new Dictionary<int, string>();
    /// <summary>
    /// Dropdown labels built alongside formDict, each in the form "game_id  (wager)".
    /// </summary>
    public List<string> serverForms = new List<string>();
    /// <summary>
    /// Stays null until initHardwareControl first runs. Awake calls that method, so Update can use
    /// this field directly.
    /// </summary>
    private HardwareControl _hardwareControl;
    /// <summary>
    /// A cached game controller. RequestLobby clears it so that the GameController getter fetches
    /// the singleton again.
    /// </summary>
    private AbstractGameController gameController;

    private GameRecallProcedure gameRecall;

    [HideInInspector]
    public float creditUpdateCooldown = 10;

    /// <summary>
    /// When false, lobby, game-selection, wager-change and recall requests do nothing, and Start
    /// goes straight to FAKE_SERVER_CONNECTED.
    /// </summary>
    public bool cabinetIntegration;
    public bool executeHardwareSimulator;
    public bool IsGameRecallEnabled = true;

    /// <summary>
    /// TakeGameRecall checks this flag next to cabinetIntegration and IsGameRecallEnabled. When it
    /// is true, no recall is taken.
    /// </summary>
    private bool gameRecallHackDisabled = false;

    /// <summary>
    /// Set by ExecuteHardwareSimulator and killed in OnApplicationQuit.
    /// </summary>
    private System.Diagnostics.Process simulatorProc;

    #region Game Terminal states

    /// <summary>
    /// The terminal's own coarse state, kept apart from the cabinet game state machine. inGame,
    /// inPlay and the cashout button all read it.
    /// </summary>
    [Header("Game Terminal States")] private GameTerminalState _currentState;

    #endregion

    #region References

    [Header("References")] public ScreenController screenController;
    public GameObject auxiliarCamera;
    public LobbyUI lobbyUI;

    #endregion

    #region Audio

    [Header("Audio")]
    [SerializeField] private AudioSource audioSrc;

    public AudioClip BTN_GENERAL;
    public AudioClip CAHSOUT;
    public AudioClip CASHIN;

    #endregion

    /// <summary>
    /// A shared zero-length array, returned when there is no lobby ordering to match against.
    /// </summary>
    private string[] emptyList = new string[0];
    private IReadOnlyList<string> _serverGameList;

    /// <summary>
    /// The setter copies the incoming list, so later changes to the caller's list do not reach this
    /// property.
    /// </summary>
    public IReadOnlyList<string> serverGameList {
        get { return _serverGameList; }
        private set { _serverGameList = new List<string>(value); }
    }

    public LobbyInformationAnswer _lobbyInfo;

    /// <summary>
    /// Every assignment also stamps lobbyInfoUpdateTime with the local time, so readers can tell
    /// how old the lobby data is.
    /// </summary>
    public LobbyInformationAnswer lobbyInfo {
        get { return _lobbyInfo; }
        set {
            _lobbyInfo = value;
            lobbyInfoUpdateTime = DateTime.Now;
        }
    }

    public DateTime lobbyInfoUpdateTime;

    /// <summary>
    /// Set by SelectGame. The GAME_INFO handler compares it against game titles, and RequestTicket
    /// copies it into the play data.
    /// </summary>
    private string selectedGame;

    public string SelectedGame {
        get { return selectedGame; }
    }

    /// <summary>
    /// Set from the "-lightsim" command line flag. When it is on, VideoDeckDisplaySetup leaves the
    /// second display inactive.
    /// </summary>
    public bool LightSimMode { get; private set; }
    /// <summary>
    /// The latest GAME_INFO answer. ChangeWager rebuilds the form lists from it.
    /// </summary>
    private GameInformationAnswer gameInfo;
    public string selectedForm;
    /// <summary>
    /// Set when a lobby change arrives while a game is open. The next handled GAME_INFO clears it
    /// and closes the updating screen, and EndGameplay re-requests game info while it is set.
    /// </summary>
    private bool newIformationArrived = false;

    /// <summary>
    /// Read from the build settings in Awake. A standalone instance forces it to true. It gates the
    /// network delay cycling and the alert windows.
    /// </summary>
    public bool isHacksEnabled { get; private set; }

    #region Ticket

    [Header("Ticket")]
    [TextArea(3, 9)]
    public string currentTicket;

    /// <summary>
    /// Set from each play result. TicketJackpotValue takes balance[2] when the ticket is a jackpot
    /// and 0 otherwise.
    /// </summary>
    public bool CurrentTicketIsJackpot = false;
    public int TicketJackpotValue = 0;

    #endregion

    #region Credits

    [Header("Credits")]
    [SerializeField] private int currentCredits;

    #endregion

    /// <summary>
    /// Lazily resolves the singleton by searching the loaded objects first and only then creating a
    /// standalone terminal. In edit mode the creation path returns null, so the getter can yield
    /// null outside play mode.
    /// </summary>
    public static GameTerminal Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<GameTerminal>() ?? CreateInstanceWithoutIntegration();
            }

            return instance;
        }
    }

    /// <summary>
    /// Returns the server's lobby titles that this build also allows, in server order and with
    /// their original spelling. Both sides are compared through StringUtil.toSimpleForm. For
    /// example, with two server titles where the build list holds the simple form of only the
    /// second, the result has just that one title. It returns the empty array when lobby info or
    /// its ordering is missing.
    /// </summary>
    public string[] GetAllowedLobbyGameTitles() {
        if (lobbyInfo == null || lobbyInfo.lobby_ordering == null) {
            return emptyList;
        }

        logger.BOTH_DEBUG(GameLogCategory.LOADING, "======= Matching Allowed Games: SERVER x BUILD =======");

        // This sequence is lazy and only feeds the log line below; the filtering further down
        // recomputes the simple forms itself.
        var serverGames = lobbyInfo.lobby_ordering.Select(entry => StringUtil.toSimpleForm(entry.title));
        logger.BOTH_DEBUG(GameLogCategory.LOADING, "Game Labels Allowed by SERVER: " + string.Join(", ", serverGames));

        logger.BOTH_DEBUG(GameLogCategory.LOADING,
            "Game Labels Allowed by BUILD: " + string.Join(", ",
                CabinetMain.Instance.gameBuildSettings.allowedGamesInBuild));

        string[] allowedGames = lobbyInfo.lobby_ordering
            .Where(entry => CabinetMain.Instance.gameBuildSettings.allowedGamesInBuild
                .Contains(StringUtil.toSimpleForm(entry.title)))
            .Select(entry => entry.title)
            .ToArray();

        logger.BOTH_DEBUG(GameLogCategory.LOADING,
            "RESULTING Allowed Games after matching SERVER x BUILD: " + string.Join(", ", allowedGames));

        logger.BOTH_DEBUG(GameLogCategory.LOADING, "======= ======= ======= ======= ======= ======= =======");

        return allowedGames;
    }

    /// <summary>
    /// Maps each allowed title to its simple form, keeping the order from
    /// GetAllowedLobbyGameTitles. This gives the same labels the build settings list uses.
    /// </summary>
    public List<string> GetAllowedLobbyGameLabels() {
        var allowedTitles = GetAllowedLobbyGameTitles();
        List<string> allowedSimpleTitles = new List<string>();
        foreach (var title in allowedTitles) {
            allowedSimpleTitles.Add(StringUtil.toSimpleForm(title));
        }

        return allowedSimpleTitles;
    }

    /// <summary>
    /// Resets the played-once flag, so CheckForInsufficientBalance cannot report anything until a
    /// play happens in the new game.
    /// </summary>
    public void GameInitalized() {
        hasGameBeenPlayedOnce = false;
    }


    /// <summary>
    /// Both flags require at least one play since GameInitalized. The check is zero or negative
    /// cash, or cash below the controller's current wager. For example, cash 3 with wager 5 after a
    /// play sets hasBetMoreThanBalance, and autoplay is turned off.
    /// </summary>
    private void CheckForInsufficientBalance() {
        hasZeroBalance = PulltabsPlayer.Instance.CashAmount <= 0 && hasGameBeenPlayedOnce;
        hasBetMoreThanBalance = PulltabsPlayer.Instance.CashAmount < GameController.CurrentWager && hasGameBeenPlayedOnce;
        if (hasZeroBalance || hasBetMoreThanBalance) {
            MainButtonBar.instance.DisableAutoPlay();
        }
    }

    private bool hasZeroBalance;
    private bool hasBetMoreThanBalance;
    private bool hasGameBeenPlayedOnce;

    /// <summary>
    /// Stops any popup routine still running before starting a new one, so at most one
    /// insufficient-balance routine runs at a time.
    /// </summary>
    public void ShowInsufficientPopup() {
        if (insufficientPopupRoutine != null) {
            StopCoroutine(insufficientPopupRoutine);
        }

        insufficientPopupRoutine = StartCoroutine(screenController?.insufficientBalanceScreen
            .ShowInsufficientPopupRoutine());
    }

    private Coroutine insufficientPopupRoutine;

    /// <summary>
    /// Only forwards the request while a game is open, that is, when currentState is not INIT and
    /// the state machine is not in a lobby state.
    /// </summary>
    public void DisableAutoPlay() {
        if (inGame()) {
            MainButtonBar.instance.DisableAutoPlay();
        }
    }


    /// <summary>
    /// Set when addAutoplayCash dispatches a cash-in request. ENROLL_SUCCESS, CASHIN_MSG_ERROR and
    /// CASHIN_MSG_TIMEOUT clear it.
    /// </summary>
    [NonSerialized] public bool autoplayCashRequested;

    /// <summary>
    /// The amount of the last requested autoplay cash-in. CASHIN_MSG_ERROR retries with it, and a
    /// timeout resets it to 0.
    /// </summary>
    private int autoplayCashToInsert;

    /// <summary>
    /// Recalls that have been captured but not yet confirmed. AddPendingRecall keeps NameContext
    /// and CustomGuid pairs unique, and FEATURE_END drains every entry up to a given frame.
    /// </summary>
    public List<com.telbeno.cabinet.events.GameRecallEvent> PendingGameRecalls = new();

    /// <summary>
    /// Sets global engine settings once: single touch only, a fixed step of 0.02 s (50 physics
    /// steps per second), vSync on every refresh, and a 60 fps target.
    /// </summary>
    public void Awake() {
        Input.multiTouchEnabled = false;
        Time.fixedDeltaTime = 0.02f;

        QualitySettings.vSyncCount = 1;

        Application.targetFrameRate = 60;

        // Going through the getter stores this object in the static field, unless another terminal
        // was found first. Marking it DontDestroyOnLoad keeps it alive across scene changes.
        instance = Instance;
        DontDestroyOnLoad(gameObject);

        // Every cabinet game event from here on reaches OnGameEvent.
        Cabinet.gameEvents.registerCallback(OnGameEvent);
        // Reuses an existing recall component or adds one. TakeGameRecall relies on gameRecall
        // being non-null.
        gameRecall = gameObject.GetComponent<GameRecallProcedure>();
        if (gameRecall == null) {
            gameRecall = gameObject.AddComponent<GameRecallProcedure>();
        }

        // The bool conversion of a Unity object is false when CabinetMain does not exist, so hacks
        // stay off without it.
        isHacksEnabled = (bool)CabinetMain.Instance && CabinetMain.Instance.gameBuildSettings.hacksEnabled;

        // The tilt overlay is shown from the start. TILT events later refresh its contents.
        screenController.tiltScreen.ActivateOverlay();
        // Runs here so that _hardwareControl is set before the first Update uses it.
        initHardwareControl();

        // Must be set before VideoDeckDisplaySetup below, which reads it.
        LightSimMode = AppUtils.checkCommandLineArgumentPresence("-lightsim");

        // Video configuration
        VideoDeckDisplaySetup();
        // Auto discover
        StartCoroutine(AutoDiscovery());
    }

    /// <summary>
    /// Polls once per second until the enrollment screen is active, then makes a single decision.
    /// If the cabinet is not enrolled, the serial number is replaced with the MAC address. If that
    /// value is non-empty, a discover click is simulated and the screen is marked as
    /// auto-enrolling. The routine does not loop again after that decision.
    /// </summary>
    private IEnumerator AutoDiscovery() {
        while (!screenController.enrollmentScreen.isActiveAndEnabled) {
            yield return YieldInstructionUtility.RequestWaitForSeconds(1f);
        }

        bool startAutoDiscover = false;
        if (!Cabinet.model.enrolled.Value) {
            // Reset Serial Number to pick up MAC Address on next discover
            Cabinet.model.serial_number.Value = IPManager.GetMacAddress();
        }

        // Only an unenrolled cabinet with a usable serial number starts discovery. An empty MAC
        // result leaves enrollment to the operator.
        if (!Cabinet.model.enrolled.Value && !string.IsNullOrEmpty(Cabinet.model.serial_number.Value)) {
            startAutoDiscover = true;
        }

        if (startAutoDiscover) {
            logger.BOTH_DEBUG(GameLogCategory.GAME_TERMINAL, "Auto Discovery - Discover Click");
            screenController.enrollmentScreen.OnDiscoverClick();
            screenController.enrollmentScreen.autoEnrollInProgress = true;
        }
    }

    /// <summary>
    /// The fixed video deck resolution, used both to place and to activate the second display.
    /// </summary>
    public Vector2Int VideodeckDimension => new Vector2Int(1280, 800);

    /// <summary>
    /// Requires a second physical display and the model flag. VideoDeckDisplaySetup adds a third
    /// condition: LightSimMode must be off.
    /// </summary>
    public bool VideoDeckEnabled =>
        Display.displays.Length > 1 && Cabinet.model.videoDeckEnabled.Value;

    public event Action<string> OnLocalServerTicketRecieved;
    public event Action OnLocalTicketIdRecieved;
    public event Action OnServerTicketIdRecieved;

    /// <summary>
    /// Called for local sample tickets. It marks that a play happened, so the balance check
    /// applies, then stores the id and notifies listeners.
    /// </summary>
    public void OnLocalSampleTicketIdRecieved(int id)
    {
        hasGameBeenPlayedOnce = true;
        CurrentLocalTicketId = id;
        OnLocalTicketIdRecieved.Invoke();
    }

    /// <summary>
    /// Places display 1 at offset 0,0 with the video deck size, then activates it at 60 Hz. With a
    /// single display, nothing happens.
    /// </summary>
    private void VideoDeckDisplaySetup() {
        if (Display.displays.Length > 1 && Cabinet.model.videoDeckEnabled.Value && !LightSimMode) {
            var display_other = Display.displays[1];
            display_other.SetParams(VideodeckDimension.x, VideodeckDimension.y, 0, 0);
            display_other.Activate(VideodeckDimension.x, VideodeckDimension.y, 60);
        }
    }

    /// <summary>
    /// Each read makes sure the hardware control is initialised before handing it out.
    /// </summary>
    public HardwareControl hardwareControl {
        get {
            initHardwareControl();
            return _hardwareControl;
        }
    }

    /// <summary>
    /// The first call takes the cabinet's hardware control and gives it the Credits function plus a
    /// wager getter. Later calls do nothing. The lambda reads the controller singleton each time it
    /// runs, so it follows controller changes.
    /// </summary>
    private void initHardwareControl()
    {
        if (_hardwareControl == null)
        {
            _hardwareControl = Cabinet.hardwareControl;
            _hardwareControl.initGameDetailsFunction(Credits, () => { return Singleton<AbstractGameController>.Instance.CurrentWager; });
        }
    }


    //Used by Graphy to display credits in the information panel.
    int  Credits()
    {
        // Without integration, credits come from the player. With integration, the cabinet credit
        // meter is used unless a controller exists with a non-default input mode; in that case the
        // player's cash is shown.
        if (!cabinetIntegration)
            return PulltabsPlayer.Instance.CashAmount;

        if (Singleton<AbstractGameController>.Instance == null)
            return Cabinet.model.credit_meter;

        return (Singleton<AbstractGameController>.Instance.SelectedInputMode != default(InputMode)) ?
            PulltabsPlayer.Instance.CashAmount :
            Cabinet.model.credit_meter;
    }

    /// <summary>
    /// Checks the static field directly, without triggering the lazy find-or-create that Instance
    /// performs.
    /// </summary>
    public static bool IsInstanceNull => instance == null;

    /// <summary>
    /// Runs one of the two callbacks depending on whether a terminal already exists, again without
    /// creating one.
    /// </summary>
    public static void IfInstanceNotNull(Action<GameTerminal> onNotNull = null, Action onNull = null) {
        if (instance != null) {
            onNotNull?.Invoke(instance);
        } else {
            onNull?.Invoke();
        }
    }

    /// <summary>
    /// Lazily fetches the controller singleton and caches it. The setter allows an explicit
    /// override, and RequestLobby clears the cache.
    /// </summary>
    public AbstractGameController GameController {
        get {
            if (gameController == null)
            {
                gameController = Singleton<AbstractGameController>.Instance;
            }
            return gameController;
        }
        set { gameController = value; }
    }

    /// <summary>
    /// Builds a standalone terminal for scenes that start without the cabinet integration prefab.
    /// AddComponent runs Awake right away, so the fields set below override what Awake computed;
    /// isHacksEnabled ends up true. Start later sees isInstanced and skips the state machine setup.
    /// </summary>
    private static GameTerminal CreateInstanceWithoutIntegration() {
        if (!Application.isPlaying) {
            return null;
        }

        logger.DEBUG(LogCategory.T, "CREATING GAME TERMINAL");
        GameTerminal gt = new GameObject("GameTerminal").AddComponent<GameTerminal>();
        gt.isInstanced = true;
        gt.cabinetIntegration = false;
        gt.executeHardwareSimulator = false;

        gt.isHacksEnabled = true;

        // Unity SDK was initialized with CabinetMain from CabinetServerIntegration prefab, so log was disabled.
        // We need to activate back for scenes without integration, which start on GameTerminal
        CabinetMain.startUnityLog();

        GameObject go = new GameObject("FakeGameFSM", typeof(FakeGameFSM));
        // Instance already points to gt here, because its Awake stored it. Parenting the fake
        // state machine object under it keeps that object alive across loads.
        go.transform.parent = GameTerminal.Instance.transform;

        return gt;
    }

    /// <summary>
    /// Every state change is logged at player level.
    /// </summary>
    public GameTerminalState currentState {
        get { return _currentState; }
        set {
            _currentState = value;
            logger.PLAYER_INFO(GameLogCategory.INFRA, "GameTerminalState: ", value);
        }
    }

    private bool canCashout() {
        return screenController.disabledScreen.canCashout();
    }

    public void PlayBtnSound() {
        audioSrc.PlayOneShot(BTN_GENERAL);
    }

    /// <summary>
    /// The cashout sound plays only in lobby or drop, and only when the model marks it as pending.
    /// The pending flag is cleared either way, so a skipped sound is not played later in another
    /// state.
    /// </summary>
    public void PlayCashout() {
        if (inLobby || inDrop) {
            if (Cabinet.model.completeCashoutSoundPendingPlay) {
                audioSrc.PlayOneShot(CAHSOUT);
            }
        }

        Cabinet.model.completeCashoutSoundPendingPlay = false;
    }

    /// <summary>
    /// Reuses the cashout clip as the jackpot sound effect.
    /// </summary>
    public void PlayJackpotSFX() {
        audioSrc.PlayOneShot(CAHSOUT);
    }

    public void PlayCashin() {
        audioSrc.PlayOneShot(CASHIN);
    }

    /// <summary>
    /// With integration, stores the chosen form and dispatches CHANGE_WAGER with the first
    /// wager-to-form pair whose form id matches. It then rebuilds the dropdown labels from the last
    /// gameInfo; formDict is overwritten per wager rather than cleared. The button LEDs are
    /// re-evaluated in every case.
    /// </summary>
    public void ChangeWager(string formId) {
        if (cabinetIntegration) {
            selectedForm = formId;
            foreach (var p in formDict) {
                if (p.Value == formId) {
                    Cabinet.gameEvents.dispatch(GameEventType.CHANGE_WAGER, p);
                    break;
                }
            }

            serverForms.Clear();
            if (gameInfo != null && gameInfo.games != null) {
                foreach (GameDefinition g in gameInfo.games) {
                    formDict[g.wager] = g.game_id;
                    string textOnDropdown = g.game_id + "  (" + g.wager.ToString() + ")";
                    serverForms.Add(textOnDropdown);
                }
            }
        }

        hardwareControl.EvaluateContexts(); // This will update button LED's
    }

    public void ExitLobby() {
        OnLobbyExitEvent?.Invoke();
    }

    /// <summary>
    /// A standalone terminal does not register state machine states at all. With integration, the
    /// optional simulator starts first, then the startup transition and the initial config event
    /// follow. Without integration, the machine goes straight to FAKE_SERVER_CONNECTED, which
    /// inLobby counts as the lobby.
    /// </summary>
    private void Start() {
        if (isInstanced)
            return;
        registerGameFsms();

        if (cabinetIntegration) {
            if (executeHardwareSimulator) {
                ExecuteHardwareSimulator();
            }

            // The game state machine starts in its startup state, which follows the cabinet's start.
            Cabinet.gameFSM.transition(GameState.GAME_STARTUP);
            Cabinet.gameEvents.dispatch(GameEventType.INITIAL_CONFIG_START);
        } else {
            Cabinet.gameFSM.transition(GameState.FAKE_SERVER_CONNECTED);
        }
    }

    /// <summary>
    /// Creates the game state machine under this object and adds all core and game states. This
    /// must run before any transition on Cabinet.gameFSM.
    /// </summary>
    private void registerGameFsms() {
        Cabinet.gameFSM = GameFSM.AddToScene(transform);

        // Core
        Cabinet.gameFSM.addState(new GameInitBehavior());
        Cabinet.gameFSM.addState(new GameEnrollmentBehavior());
        Cabinet.gameFSM.addState(new GameLobbyBehavior());
        Cabinet.gameFSM.addState(new GameCashoutBehavior());
        Cabinet.gameFSM.addState(new GameDropBehavior());
        Cabinet.gameFSM.addState(new GameOperatorMenuBehavior());
        Cabinet.gameFSM.addState(new GameInvalidStateBehaviour());
        Cabinet.gameFSM.addState(new InGameEnabledBehavior());

        // Core Game
        Cabinet.gameFSM.addState(new GamePrepareBundlesBehavior());
        Cabinet.gameFSM.addState(new BaseGameIdleBehavior());
        Cabinet.gameFSM.addState(new BaseGamePlayingBehavior());
        Cabinet.gameFSM.addState(new BonusPlayingBehavior());
    }

    /// <summary>
    /// Cashout opens only from the lobby or the plain GAME state, so not during PLAY,
    /// WAITING_SERVER_FOR_PLAY or GAME_INFO. It also requires that the disabled screen allows it
    /// and that the cashout screen is not already open.
    /// </summary>
    public void CashoutButton_OnButtonReleased() {
        if (inLobby || currentState == GameTerminalState.GAME) {
            if (canCashout()) {
                if (!screenController.cashOutScreen.IsActive) {
                    screenController.cashOutScreen.Activate();
                }
            }
        }
    }

    #region Network events

    /// <summary>
    /// Before handling any event, this checks the cash-in timer. If a cash-in started more than 20
    /// seconds earlier (for example, 25 s), both timestamps are cleared and the CASHIN context is
    /// exited. The whole body sits in a try, so a failing handler is logged with its event type and
    /// JSON data and does not reach the dispatcher.
    /// </summary>
    private void OnGameEvent(GameEvent evt) {
        try {
            if (Cabinet.model.cashinStartTime != null) {
                var ts = DateTime.Now - Cabinet.model.cashinStartTime.Value;
                if (ts.TotalSeconds > 20) {
                    logger.DEBUG(LogCategory.T, "CASHIN TIMEOUT! It took more than 20 seconds!");
                    Cabinet.model.cashinStartTime = null;
                    Cabinet.model.timestampFirstAttempConfirmBillVoucherStackedInServer = null;
                    Cabinet.hardwareControl.contextExit(ControlContext.CASHIN);
                }
            }

            switch (evt.EventType) {
                // Refreshes the LEDs and credits, then dispatches DECLARE_INTENT_TO_ENABLE as the
                // next step of activation.
                case GameEventType.CONFIG_RECEIVED:
                    hardwareControl.EvaluateContexts();
                    UpdateCurrentCredits();
                    // The cabinet is activated: the game is ready for it to be enabled.
                    Cabinet.gameEvents.dispatch(GameEventType.DECLARE_INTENT_TO_ENABLE);
                    break;
                case GameEventType.HOT_COLD_STATUS:
                    _ = (int)evt.Data;
                    break;
                // Shows a hardware error using the detail text from the event, then unloads all
                // scenes.
                case GameEventType.COLD:
                    var errordetailed = (string)evt.Data;
                    var reason = "Dispositivo desabilitado";
                    screenController.errorScreen.ActivateAsHardwareError(errordetailed, reason);
                    UnityUtils.UnloadAllScenes();
                    break;
                case GameEventType.CORRUPTED_MEMORY:
                    screenController.errorScreen.ActivateAsHardwareError("Memória corrompida.", "Dispositivo desabilitado");
                    break;
                // The payload is a CabinetDisableReason. It is shown on the enrollment screen,
                // whose status area is then made visible.
                case GameEventType.ENROLL_FAILURE:
                    CabinetDisableReason enrollReason = (CabinetDisableReason)evt.Data;

                    screenController.enrollmentScreen.SetEnrollmentError(enrollReason);
                    screenController.enrollmentScreen.SetStatusActive(true);

                    break;
                // Closes the drop screen, applies the disable reason from the payload and resets
                // the lobby cycler. The enrollment screen is hidden only when a lobby UI exists.
                // Credits refresh only in INIT, and any pending autoplay cash-in flag is dropped.
                case GameEventType.ENROLL_SUCCESS:
                    screenController.dropScreen?.Disable();
                    CabinetDisableReason isDisable = (CabinetDisableReason)evt.Data;
                    screenController.disabledScreen.SetDisabledReason(isDisable);

                    lobbyUI?.ResetLobbyCycler();
                    if (lobbyUI != null && screenController.enrollmentScreen.IsActive) {
                        screenController.enrollmentScreen.Disable();
                    }

                    if (currentState == GameTerminalState.INIT) {
                        UpdateCurrentCredits();
                    }

                    autoplayCashRequested = false;
                    break;
                // The payload is a TiltStatus array. Only element 1 is passed to UpdateTilts,
                // while the whole array goes to the historical log.
                case GameEventType.TILT:
                    var ts = (TiltStatus[])evt.Data;
                    screenController.tiltScreen.ActivateOverlay();
                    screenController.tiltScreen.UpdateTilts(ts[1]);
                    LogHelper.addHistoricalLog(ts);

                    break;
                // Acts only while a game is open and no change is already flagged. When the player
                // is idle, game info is re-requested at once behind the updating screen. During a
                // play the request waits for EndGameplay. The flag blocks repeated handling until
                // GAME_INFO clears it.
                case GameEventType.LOBBY_UPDATED:

                    logger.PLAYER_DEBUG(LogCategory.LOBBY, "Received: 'Lobby Information Changed' event.");

                    if (inGame() && !newIformationArrived) {
                        // Flagging to smothly update when player's not playing
                        if (!inPlay()) {

                            screenController.disabledScreen.SetUpdatingNewInformation();
                            RequestGameInformation(selectedGame);
                        }
                        

                        logger.PLAYER_DEBUG(LogCategory.LOBBY, "Flagging Information Changed Event for further processing...");
                        newIformationArrived = true;
                    }

                    break;

                // Shows the enrollment screen and announces that it is shown.
                case GameEventType.POST_WARRANTY:
                    screenController.enrollmentScreen.Activate();
                    Cabinet.gameEvents.dispatch(GameEventType.ENROLLMENT_SCREEN_SHOWN);
                    break;
                // Stores the answer and rebuilds formDict and serverForms from scratch. For
                // example, games with (id "A", wager 1) and (id "B", wager 5) give formDict
                // {1:"A", 5:"B"} and labels "A  (1)" and "B  (5)".
                case GameEventType.GAME_INFO:
                    gameInfo = (GameInformationAnswer)evt.Data;
                    int n = (gameInfo.games == null) ? 0 : gameInfo.games.Length;

                    logger.PLAYER_DEBUG(GameLogCategory.DEFINITIONS,
                        string.Format("Received {0} GameInfo answers for the selected game {1}", n, selectedGame));

                    formDict.Clear();
                    serverForms.Clear();

                    if (n > 0) {

                        foreach (GameDefinition g in gameInfo.games) {
                            formDict[g.wager] = g.game_id;
                            string textOnDropdown = g.game_id + "  (" + g.wager.ToString() + ")";
                            serverForms.Add(textOnDropdown);
                        }

                        // Wager sync happens only with a game open. A missing controller leaves
                        // the switch here, before the new-information cleanup further down.
                        if (inGame()) {
                            #region Setting up Wager

                            if (GameController == null) {
                                logger.WARNING(LogCategory.T, "Game Controller not loaded");
                                break;
                            }

                            PulltabsPlayer.Instance.UpdateActiveGameData(gameInfo, evt.Id);

                            // Checks whether any returned definition carries the selected game's
                            // title.
                            bool hasGame = false;
                            foreach (var game in gameInfo.games) {
                                hasGame |= game.title == selectedGame;
                            }

                            // Outside local samples, the stored form is matched by game_id. With
                            // no match, the default wager is used if the game is still offered;
                            // otherwise the terminal goes back to the lobby. With a match, the
                            // wager index moves to that form's wager. For example, WagerAmounts
                            // [1,2,5], current wager 1 and form wager 5 give SetWagerIndex(2).
                            if (GameController.SelectedInputMode != InputMode.LocalSamples) {
                                GameDefinition selectedGameDefinition = null;

                                foreach (var g in gameInfo.games) {
                                    if (g.game_id == selectedForm) {
                                        selectedGameDefinition = g;
                                        break;
                                    }
                                }

                                if (selectedGameDefinition == null) {
                                    if (hasGame) {
                                        GameController.ChangeToDefaultWager();
                                    } else {
                                        RequestLobby();
                                    }
                                } else {
                                    int cwIdx = selectedGameDefinition.wager;
                                    int cwInGC = GameController.CurrentWager;
                                    if (cwIdx != cwInGC) {
                                        GameController.SetWagerIndex(Array.IndexOf(GameController.WagerAmounts, cwIdx));
                                    }
                                }
                            }

                            logger.INFO(LogCategory.T, "Has Game: ", hasGame, " - form id: ", selectedForm);
                            #endregion
                        }
                    } else {
                        // An empty game list while a game is open sends the terminal back to the
                        // lobby.
                        if (inGame()) {
                            RequestLobby();
                        }
                    }

                    // Cleaning new information tracking
                    if (newIformationArrived) {
                        logger.PLAYER_DEBUG(GameLogCategory.DEFINITIONS,
                            "Finished processing previously Flagged new information. Closing 'updating' tilt.");
                        newIformationArrived = false;
                        screenController.disabledScreen.Disable();
                    }

                    break;
                // Stores the credit value in every mode. Outside local samples, the player's cash
                // is also updated, but only when no play is running, so mid-round balances are not
                // overwritten.
                case GameEventType.CREDIT:
                    var data = (int)evt.Data;

                    if (GameController && GameController.SelectedInputMode == (InputMode.LocalSamples)) 
                    {
                        currentCredits = data;
                    }
                    else
                    {
                        currentCredits = data;
                        if (!inPlay())
                            UpdateCurrentCredits();
                    }

                    break;
                // Handled only with a game open. The state moves to PLAY and the round counts as
                // played. Outside local samples, balance[1] becomes the controller's cash.
                // balance[2] is used as the jackpot value when the ticket is a jackpot. The
                // top-left text is the deck id and the form, plus ticket.id when the JSON has one.
                case GameEventType.GAME_PLAY_RESULTS:
                    GamePlayResultsAnswer gpr = (GamePlayResultsAnswer)evt.Data;

                    if (inGame()) {
                        currentState = GameTerminalState.PLAY;
                        hasGameBeenPlayedOnce = true;

                        if (GameController && GameController.SelectedInputMode != InputMode.LocalSamples) 
                        {
                            GameController.CashAmount = gpr.balance[1];
                        }

                        currentTicket = gpr.ticket.ToString();
                        OnServerTicketIdRecieved.Invoke();

                        CurrentTicketIsJackpot = gpr.Jackpot;
                        TicketJackpotValue = CurrentTicketIsJackpot ? gpr.balance[2] : 0;

                        GameController?.OnServerTicketArrival(currentTicket, gpr.balance);
                        screenController.tiltScreen.OnNextPlay();

                        string text = gpr.id_game_deck.ToString() + ":" + selectedForm;
                        if (gpr.ticket != null) {
                            JToken data2 = gpr.ticket["ticket"];
                            if (data2 != null) {
                                if (data2["id"] != null) {
                                    text += ":" + data2["id"].ToString();
                                }
                            }
                        }
                        screenController.overlayMiscScreen.DisplayTopLeftInfo(text);
                    }

                    break;

                // Builds a local result when the server play fails. The balance array uses the
                // same layout as the server's: {cash, cash minus denomination, cash plus
                // denomination}. For example, cash 100 and denomination 5 give {100, 95, 105}, so
                // the controller cash becomes 95 outside local samples. Jackpot is always false
                // here.
                case GameEventType.GAME_PLAY_RESULTS_FAILED: {
                    if (inGame()) {
                        logger.PLAYER_DEBUG(LogCategory.T, "Failed to connect to server, trying to fetch local dummy ticket");

                        currentState = GameTerminalState.PLAY;
                        hasGameBeenPlayedOnce = true;
                        int wager = gameController.CurrentPaytable.Denomination;
                        int[] balance = new int[] { gameController.CashAmount,  gameController.CashAmount - wager, gameController.CashAmount + wager };
                        
                        if (GameController && GameController.SelectedInputMode != InputMode.LocalSamples)
                        {
                            GameController.CashAmount = balance[1];
                        }

                        currentTicket = (string)evt.Data;
                        OnLocalServerTicketRecieved.Invoke(OfflinePlayHandler.Instance.Ticket_ID);

                        CurrentTicketIsJackpot = false;
                        TicketJackpotValue = CurrentTicketIsJackpot ? balance[2] : 0;

                        GameController?.OnServerTicketArrival(currentTicket, balance);
                        screenController.tiltScreen.OnNextPlay();

                        string text = OfflinePlayHandler.Instance.Game_Form_ID + ":" + selectedForm + ":" + OfflinePlayHandler.Instance.Ticket_ID;
                        
                        screenController.overlayMiscScreen.DisplayTopLeftInfo(text);
                        logger.PLAYER_DEBUG(LogCategory.T, "Fetched Dummy Ticket " + OfflinePlayHandler.Instance.Ticket_ID + " from " + OfflinePlayHandler.Instance.Game_Form_ID);
                    }
                }
                break;
                // Returns to the plain GAME state and leaves the START_BET context, so the start
                // button changes back to its coin-in display.
                case GameEventType.FINISH_PLAY: {
                        currentState = GameTerminalState.GAME;

                        // BTN STARTGAME BEGINS SHOWING COININ
                        hardwareControl.contextExit(ControlContext.START_BET);
                }
                break;
                case GameEventType.CASHIN_SUCCESS:
                    PlayCashin();
                    break;
                case GameEventType.CASHOUT_SUCCESS:
                    // Leaves the CASHOUT context before the sound plays. PlayCashout then decides
                    // from the state whether the sound is audible.
                    hardwareControl.contextExit(ControlContext.CASHOUT);
                    PlayCashout();
                    break;
                case GameEventType.OFFLINE_CASHOUT_SUCCESS:
                    hardwareControl.contextExit(ControlContext.CASHOUT);
                    PlayCashout();
                    screenController.errorScreen.OnOfflineCashoutSucceeded();
                    break;
                case GameEventType.PATCH_BACKUP_SUCCESS:
                    // The payload is a TicketInfo, which is loaded into the printer failed screen.
                    var tplTicket = (TicketInfo)evt.Data;
                    screenController.printerFailedScreen.Load(tplTicket);
                    break;
                case GameEventType.PATCH_BACKUP_FAILURE:
                    _ = ((TicketInfo)evt.Data).reprint;

                    break;
                case GameEventType.COUNTER_MENU_PRINT_SUCCESS:
                    // Removes the voucher notification that belongs to the printed ticket.
                    var ptInfo = ((TicketInfo)evt.Data);
                    screenController.tiltScreen.DeactivateVoucherTopNotification(ptInfo);
                    break;

                // Hides the lobby screen if it is open, then shows the drop screen and closes the
                // operator menu.
                case GameEventType.DROP_EVENT:
                    if (screenController.lobbyScreen.IsActive) {
                        screenController.lobbyScreen.Disable();
                    }

                    screenController.dropScreen.Activate();
                    screenController.operatorMenuScreen.Disable();
                    break;

                // A successful connection test moves the state machine to FAKE_SERVER_CONNECTED,
                // which counts as the lobby.
                case GameEventType.CONNECTION_TEST_OK:
                    ((SimpleFSM<GameState, GameStateEvent>)Cabinet.gameFSM).transition(GameState.FAKE_SERVER_CONNECTED);
                    break;
                case GameEventType.DROP_STATUS:
                    screenController.dropScreen.status.text = (string)evt.Data;
                    break;
                // Returns from drop to lobby, but only when the drop screen is actually showing.
                case GameEventType.DROP_DONE:
                    if (screenController.dropScreen.IsActive) {
                        screenController.dropScreen.Disable();
                        screenController.lobbyScreen.Activate();
                    }

                    break;
                // Clears the request flag. If the controller's wager still exceeds its cash, the
                // remembered amount is requested again. For example, wager 5 and cash 2 with 5000
                // remembered dispatch another 5000 cash-in, or in demo mode add it directly.
                case GameEventType.CASHIN_MSG_ERROR:
                    autoplayCashRequested = false;
                    if (gameController != null && gameController.GetCurrWagerAmount() > gameController.CashAmount) {
                        addAutoplayCash(autoplayCashToInsert);
                    }

                    break;
                // A timeout abandons the request: the remembered amount is reset, so there is
                // nothing left to retry.
                case GameEventType.CASHIN_MSG_TIMEOUT:
                    autoplayCashToInsert = 0;
                    autoplayCashRequested = false;
                    break;

                    case GameEventType.SET_TILT: {
                            string tilt_type = (string)evt.Data;
                            screenController.tiltScreen.GenericAlertTilt(tilt_type);
                        }
                        break;

                case GameEventType.SET_OP_MENU_WARNING: {
                        // The payload string is passed straight to the operator menu as a new
                        // warning.
                        string warning = (string)evt.Data;
                        OperatorMenuScreen.OperatorMenu.SetNewWarning(warning);
                    }
                    break;
                case GameEventType.EDITOR_CONSOLE_TOGGLE:
                    EditorConsole ec = FindObjectOfType<EditorConsole>();
                    if (ec != null) {
                        ec.Toggle();
                    }

                    break;
                // Confirms every pending recall captured at or before the feature's end frame.
                // Matches are collected first and removed afterwards, because removing while
                // walking PendingGameRecalls by index would skip entries. For example, pending
                // frames 100, 140 and 200 with end frame 150 confirm the first two and keep 200.
                case GameEventType.FEATURE_END:

                    com.telbeno.cabinet.events.GameRecallEvent recallEvent = (com.telbeno.cabinet.events.GameRecallEvent)evt.Data;

                    if (recallEvent != null) {

                        int endGameplayFrame = recallEvent.Frame;

                        List<com.telbeno.cabinet.events.GameRecallEvent> recallEvents = new List<com.telbeno.cabinet.events.GameRecallEvent>();
                        for (var i = 0; i < PendingGameRecalls.Count; i++) {
                            if (PendingGameRecalls[i].Frame <= endGameplayFrame) {
                                recallEvents.Add(PendingGameRecalls[i]);
                            }
                        }

                        for (var i = 0; i < recallEvents.Count; i++) {
                            gameController?.OnGameRecallSuccessfullyCaptured(recallEvents[i]);
                            RemovePendingRecall(recallEvents[i]);
                        }
                    }

                    break;
                case GameEventType.END_GAMEPLAY:
                    EndGameplay();
                    break;
                // The jackpot events go to the jackpot screen. The confirm-and-open-lobby case
                // clicks confirm only when in the lobby with the jackpot screen open.
                case GameEventType.JACKPOT_REQUESTED:
                    screenController.jackpotScreen.JackpotRoutineWithDrop();
                    break;
                case GameEventType.JACKPOT_FORCE_CONFIRM:
                    screenController.jackpotScreen.ForceJackpotFinishWithDrop();

                    break;
                case GameEventType.CONFIRM_JACKPOT_AND_OPEN_LOBBY:
                    if (inLobby && Cabinet.status.jackpotScreenOpened) {
                        screenController.jackpotScreen.OnConfirmClick();
                    }

                    break;
                case GameEventType.JACKPOT_DONE:
                    screenController.jackpotScreen.endJackpot();
                    break;
                // Reads the light schema from the cabinet HAL, which is cast to SimpleCabinetHAL.
                case GameEventType.CONFIG_LIGHT_ARRIVED:
                    BezelLightsSchema = ((SimpleCabinetHAL)Cabinet.HAL).lights.getSchema();
                    break;
                case GameEventType.QUARTER_OPEN:
                    OnQuarterOpen(evt.Data);
                    break;
                // Each client messaging event maps to one method on the client message screen.
                case GameEventType.CLIENT_MESSAGING_EVENT_EDB_IMMINENT:
                    screenController.clientMessageScreen.ReceivedEBDImminentMessage();
                    break;
                case GameEventType.CLIENT_MESSAGING_EVENT_BIG_WIN:
                    screenController.clientMessageScreen.ReceivedbigWinMessage();
                    break;
                case GameEventType.CLIENT_MESSAGING_EVENT_JACKPOT:
                    screenController.clientMessageScreen.ReceivedJackpotMessage();
                    break;
                case GameEventType.CLIENT_MESSAGING_EVENT_GAME_CHANGE:
                    screenController.clientMessageScreen.ReceivednewDeckMessage();
                    break;
                case GameEventType.CLIENT_MESSAGING_EVENT_IMAGE_OF_DAY:
                    screenController.clientMessageScreen.ReceivedImageofDayMessage();
                    break;
                // Known and ignored event types
                case GameEventType.UNREGISTERED: case GameEventType.CLIENT_EVENTS_MARK_READ_OK: case GameEventType.CLIENT_EVENTS_FETCH_OK:
                case GameEventType.CLIENT_EVENTS_FETCH_FAIL: case GameEventType.CLIENT_EVENTS_MARK_READ_FAIL: case GameEventType.GAME_PLAY_NEGATIVE:
                case GameEventType.GAME_PLAY_INVALID_AMOUNT: case GameEventType.HARDWARE_ERROR: case GameEventType.CONDITIONAL_EXIT_EQUIPMENT_TILT:
                case GameEventType.BACKUP_PATCH_OK: case GameEventType.BACKUP_PATCH_FAIL: case GameEventType.FINISH_CLIENT_REPLY:
                case GameEventType.CASHIN_MSG_SUCCESS: case GameEventType.CASHIN_QUEUE_EMPTY: case GameEventType.CASHIN_MSG_TRY_AGAIN:
                case GameEventType.CASHIN_OPERATION_BUSY: case GameEventType.CASHIN_LOAD_CONCLUDED:
                case GameEventType.SC_HANDPAY_RESET: case GameEventType.SC_ATTENDANT_PAID: case GameEventType.PGC_INTERNAL_EVENT:
                case GameEventType.OFFLINE_CASHOUT: case GameEventType.PLAY_ERROR: case GameEventType.GENERAL_ERROR:
                case GameEventType.REQUEST_BILL_OP_MENU_ACC: case GameEventType.INTERNAL_VOUCHER: case GameEventType.INITIAL_CONFIG_START:
                break;
   
            }
        } catch (Exception e) {
            // Logs the event name and its data serialised to JSON, then the exception itself.
            logger.PLAYER_DEBUG(LogCategory.T, "GAME_EVENT EXCEPTION " + Enum.GetName(typeof(GameEventType), evt.EventType).ToString() + " " + JsonUtils.toJson(evt.Data));
            logger.EXCEPTION(LogCategory.T, e);
        }
    }

    #endregion

    #region External APIs

    /// <summary>
    /// Sets the demo flag, which addAutoplayCash and inPlay both read.
    /// </summary>
    public void setDemoMode(bool demo) {
        Cabinet.gameModel.demoMode = demo;
    }

    /// <summary>
    /// In demo mode, the controller's cash becomes the player's cash plus value, with no server
    /// involved. Otherwise a cash-in request is dispatched and the amount is remembered, so
    /// CASHIN_MSG_ERROR can retry it.
    /// </summary>
    public void addAutoplayCash(int value) {
        if (Cabinet.gameModel.demoMode) {
            GameController.CashAmount = PulltabsPlayer.Instance.CashAmount + value;
        } else {
            autoplayCashRequested = true;
            autoplayCashToInsert = value;
            Cabinet.gameEvents.dispatch(GameEventType.REQUEST_CASH_IN, value);
        }
    }

    // Request the server to send a new game lobby information
    public void RequestLobby() {
        // Prevents Duplicated "Disable" when More than once request for lobby is made
        gameController = null;

        // Without integration only the cached controller is cleared, and no lobby event goes out.
        if (cabinetIntegration) {
            Cabinet.gameFSM.DispatchEventInStates(GameEventType.REQUEST_LOBBY);
        }
    }

    // Select a game to play from the Lobby
    public void SelectGame(string gameTitle) {
        // Sends the info request, stores the title, tells the states about the selection and moves
        // to GAME. Without integration the call does nothing.
        if (cabinetIntegration) {
            RequestGameInformation(gameTitle);
            selectedGame = gameTitle;
            Cabinet.gameFSM.DispatchEventInStates(GameEventType.SELECT_GAME, gameTitle);
            currentState = GameTerminalState.GAME;
        }
    }

    /// <summary>
    /// Adds a bill that is still waiting for stacking confirmation to the credit meter. For
    /// example, meter 200 with a pending bill of 50 gives 250.
    /// </summary>
    public int GetCashoutCredits() {
        int amount = Cabinet.model.credit_meter;
        if (TiltsHelper.isWaitingStackConfirmation()) {
            amount += Cabinet.model.currentBillState.Value.amount;
        }

        return amount;
    }

    #endregion

    public void EnteredLobby() {
        OnLobbyEnterEvent?.Invoke();
    }

    #region GameInfo

    /// <summary>
    /// Switches between GAME_INFO and GAME and broadcasts the new visibility.
    /// </summary>
    public void ToggleGameInfo(bool active) {
        currentState = active ? GameTerminalState.GAME_INFO : GameTerminalState.GAME;
        Cabinet.gameEvents.dispatch(GameEventType.TOGGLE_GAME_INFO, active);
    }

    /// <summary>
    /// Logs the query twice (debug and player debug) and returns the Guid from the network call.
    /// </summary>
    public Guid RequestGameInformation(string gameTitle) {
        logger.DEBUG(LogCategory.T, "Game info Queried for ", gameTitle);
        logger.PLAYER_DEBUG(LogCategory.T, "Game info Queried for ", gameTitle);
        return Cabinet.network.gameInformation(gameTitle);
    }

    #endregion

    public bool isGameplaying {
        get { return currentState == GameTerminalState.PLAY; }
    }

    public bool waitingServerResponse() {
        return currentState == GameTerminalState.WAITING_SERVER_FOR_PLAY;
    }

    /// <summary>
    /// True while a server answer is awaited, while in PLAY, or in demo mode while the controller
    /// is not idle.
    /// </summary>
    public bool inPlay() {
        return isGameplaying || (Cabinet.gameModel.demoMode && GameController.gameState != global::GameController.GameState.IDLE) || waitingServerResponse();
    }

    /// <summary>
    /// True once the terminal has left INIT and the state machine is not in a lobby state.
    /// </summary>
    public bool inGame() {
        return currentState != GameTerminalState.INIT && !inLobby;
    }

    /// <summary>
    /// Both IDLE and FAKE_SERVER_CONNECTED count as the lobby. The second covers runs without the
    /// cabinet server.
    /// </summary>
    public bool inLobby {
        get {
            return ((SimpleFSM<GameState, GameStateEvent>)Cabinet.gameFSM).getCurrentState().getState() == GameState.IDLE ||
                   ((SimpleFSM<GameState, GameStateEvent>)Cabinet.gameFSM).getCurrentState().getState() == GameState.FAKE_SERVER_CONNECTED;
        } }

    /// <summary>
    /// True only in the state machine's DROP state.
    /// </summary>
    public bool inDrop => ((SimpleFSM<GameState, GameStateEvent>)Cabinet.gameFSM).getCurrentState().getState() == GameState.DROP;

    /// <summary>
    /// Filled when CONFIG_LIGHT_ARRIVED is handled.
    /// </summary>
    public int BezelLightsSchema { get; private set; }

    /// <summary>
    /// A server round first waits for the server's answer. A local round goes straight to PLAY.
    /// </summary>
    public void StartGameplay(bool serverInput = true) {
        currentState = serverInput ? GameTerminalState.WAITING_SERVER_FOR_PLAY : GameTerminalState.PLAY;
    }

    public event Action OnGameplayEnded;

    /// <summary>
    /// Returns to GAME, leaves START_BET, asks the cabinet to finish the play and refreshes credits
    /// before notifying listeners and the controller's idle hook. A lobby change that was deferred
    /// during the round is requested now. The balance check runs last, after credits are refreshed.
    /// </summary>
    public void EndGameplay() {
        currentState = GameTerminalState.GAME;
        Instance.hardwareControl.contextExit(ControlContext.START_BET);

        logger.DEBUG(LogCategory.T, "END GAME PLAY");
        logger.PLAYER_DEBUG(LogCategory.T, "Ending Gameplay");
        Cabinet.gameEvents.dispatch(GameEventType.REQUEST_FINISH_PLAY);
        UpdateCurrentCredits();
        OnGameplayEnded?.Invoke();

        // needed for autoplay, not pretty but works...
        GameController?.InvokeOnGameIdleEvent();

        // Update the game allowed forms after the play round has terminated
        if (newIformationArrived) {

            logger.PLAYER_DEBUG(GameLogCategory.DEFINITIONS,  "Detected flagged new information. Processing...");
            screenController.disabledScreen.SetUpdatingNewInformation();
            RequestGameInformation(selectedGame);
        }

        CheckForInsufficientBalance();
    }

    /// <summary>
    /// Resets to INIT, so inGame is false until a game is selected again.
    /// </summary>
    public void PrepareLobby() {
        currentState = GameTerminalState.INIT;
    }

    /// <summary>
    /// Prepares Cabinet.model.currentPlay for ConsumeTicket and returns whether a play may start.
    /// It returns false, after asking for the lobby, when no forms are known on a non-standalone
    /// terminal. It also returns false, after showing a tilt, when a server wager exceeds the
    /// credit meter. Otherwise the form comes from formDict, or from formID for a local wager that
    /// formDict lacks.
    /// </summary>
    public bool RequestTicket(int wager, bool serverInput = true, int? ticketId = null, string formID = null)
    {
        logger.DEBUG(LogCategory.T, "REQUESTING TICKET");

        if (formDict.Count == 0 && !IsInstanced)
        {
            RequestLobby();
            return false;
        }

        if (serverInput || formDict.ContainsKey(wager))
        {
            selectedForm = formDict[wager];
            if (wager > Cabinet.model.credit_meter && serverInput)
            {
                screenController.tiltScreen.InsufficientFundsTilt();
                return false;
            }
        }
        else
        {
            //regular gameplay
            selectedForm = formID;
        }

        // The ticket is cleared, and a fresh guid tags this play. TakeGameRecall later uses that
        // guid as the default recall id.
        currentTicket = null;
        PlayTicketData playTicketData = new PlayTicketData();
        playTicketData.game = selectedGame;
        playTicketData.gameId = selectedForm;
        playTicketData.form = selectedForm;
        playTicketData.wager = wager;
        playTicketData.guid = Guid.NewGuid();
        playTicketData.local = !serverInput;
        playTicketData.requestedTicketId = ticketId;
        playTicketData.ticketId = -1;
        playTicketData.gameCode = PulltabsPlayer.Instance.ActiveGameData.GameCode;

        Cabinet.model.currentPlay = playTicketData;

        return true;
    }

    /// <summary>
    /// Must follow a successful RequestTicket. It sets the waiting or play state first, then sends
    /// the prepared play data.
    /// </summary>
    public void ConsumeTicket(bool serverInput) {
        StartGameplay(serverInput); // set the time
        Cabinet.gameEvents.dispatch(GameEventType.REQUEST_NEXT_PLAY, Cabinet.model.currentPlay);
    }

    [HideInInspector] public int simulatedNetworkDelay;

    /// <summary>
    /// Steps the simulated delay by 500 ms and wraps to 0 once it passes 4000. For example, 4000
    /// becomes 4500, which exceeds the limit and resets to 0. The cycle is 500, 1000 and so on up
    /// to 4000, then 0. It only acts with hacks enabled.
    /// </summary>
    public void CycleSimulateNetworkDelay() {
        if (isHacksEnabled) {
            simulatedNetworkDelay += 500;
            if (simulatedNetworkDelay > 4000) simulatedNetworkDelay = 0;

            NetworkManager.simulatedNetworkDelay = simulatedNetworkDelay;

            logger.PLAYER_INFO(GameLogCategory.HACKS,
                "Cycling Network Simulated Delay to ~" + simulatedNetworkDelay.ToString() + "ms");
        }
    }

    /// <summary>
    /// Runs only when there is no controller or the controller uses the default input mode. In that
    /// case the credit meter is copied into currentCredits and then into the player. Other input
    /// modes keep their own cash.
    /// </summary>
    public void UpdateCurrentCredits() {
        if (GameController && GameController.SelectedInputMode != default(InputMode)) 
        {
            return;
        }
            int previousCredits = currentCredits;
        currentCredits = Cabinet.model.credit_meter;

        if (previousCredits != currentCredits) {
            logger.PLAYER_DEBUG(LogCategory.T, string.Format("Updating Credits to {0}", currentCredits));
        }

        PulltabsPlayer.Instance.SetCashAmount(currentCredits);
    }

    /// <summary>
    /// Adds a recall only if it has a guid and no pending entry shares both its NameContext and its
    /// CustomGuid. A false result means duplicate or missing guid.
    /// </summary>
    private bool AddPendingRecall(com.telbeno.cabinet.events.GameRecallEvent recall) {

        if (recall.CustomGuid != null && !PendingGameRecalls.Any(x => x.NameContext == recall.NameContext && x.CustomGuid == recall.CustomGuid)) {
            logger.PLAYER_DEBUG(LogCategory.T, "Add to pending game recalls " + recall.NameContext + " with GUID: " + recall.CustomGuid);
            PendingGameRecalls.Add(recall);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Removes the given entry by reference and logs it; a null target is only logged.
    /// </summary>
    public void RemovePendingRecall(com.telbeno.cabinet.events.GameRecallEvent target) {
        if (target != null) {
            PendingGameRecalls.Remove(target);
            logger.PLAYER_DEBUG(LogCategory.T, "Removed pending game recall " + target.NameContext + " with GUID: " + target.CustomGuid);
        } else {
            logger.PLAYER_DEBUG(LogCategory.T, "cant find recall to remove: null");
        }
    }

    /// <summary>
    /// Takes nothing without integration or when recalls are switched off. A recall without a guid
    /// gets the current play's guid. The capture stamps Time.frameCount, which FEATURE_END compares
    /// against. A positive Delay runs the duplicate check and the capture later through
    /// InvokeAlternatives; otherwise both run immediately.
    /// </summary>
    public void TakeGameRecall(com.telbeno.cabinet.events.GameRecallEvent recall) {
        if (!cabinetIntegration || gameRecallHackDisabled || !IsGameRecallEnabled) {
            return;
        }

        recall.CustomGuid = (recall.CustomGuid != null) ? recall.CustomGuid : Cabinet.model.currentPlay.guid;

        logger.PLAYER_DEBUG(LogCategory.T, string.Format("Taking GameRecall '{0}' with GUID '{1}' with delay '{2}'", recall.NameContext, recall.CustomGuid, recall.Delay));

        System.Action target = () => {

            com.telbeno.cabinet.events.GameRecallEvent recallInput = (recall == null) ? new com.telbeno.cabinet.events.GameRecallEvent("GenericContext", 0f, Cabinet.model.currentPlay.guid, false) : recall;

            // for better recall precision, capture snapshot of frame rate
            recallInput.Frame = Time.frameCount;

            logger.DEBUG(LogCategory.T, string.Format("Capturing Screenshot '{0}'  with GUID '{1}' with delay '{2}'", recallInput.NameContext, recallInput.CustomGuid, recallInput.Delay));
            gameRecall.captureScreenshotOfCurrentPlay(recallInput);
        };

        // Need to delay gameRecall not for all but some transitions.
        // All supervisor, features and partial results gamerecalls require true number of balls pulled
        // So, because the notification about the ball number arrives with some delay, we need to compensate this delay.
        // Otherwise, cropped images and true number of balls pulled would dismatch in most cases
        if (recall.Delay > 0) {

            InvokeAlternatives.Invoke(this, recall.Delay, () => {
                if (!AddPendingRecall(recall)) {
                    string message = string.Format("GameRecall '{0}' with GUID '{1}' is being requested by the second time in this frame", recall.NameContext, recall.CustomGuid);
                    logger.PLAYER_DEBUG(LogCategory.T, message);
                    Debug.LogWarning(message);
                    return;
                }

                if (target != null) {
                    target();
                }
            });
            return;
        }


        if (!AddPendingRecall(recall)) {
            string message = string.Format("GameRecall '{0}' with GUID '{1}' is being requested by the second time in this frame", recall.NameContext, recall.CustomGuid);
            logger.PLAYER_DEBUG(LogCategory.T, message);
            Debug.LogWarning(message);
            return;
        }
        
        if (target != null) {
            target();
        }
    }

    /// <summary>
    /// Starts the simulator from the streaming assets folder. The main thread then sleeps for 2 s,
    /// so the simulator can start before the cabinet start transition that follows in Start.
    /// </summary>
    private void ExecuteHardwareSimulator() {
        simulatorProc = new System.Diagnostics.Process();
        simulatorProc.StartInfo.FileName = Application.streamingAssetsPath +
                                           "\\Tools\\HardwareSimulator\\netcoreapp3.1\\HardwareSimulator.exe";
        Debug.Log(simulatorProc.StartInfo.FileName);
        simulatorProc.Start();
        System.Threading.Thread.Sleep(2000);
    }

    /// <summary>
    /// Keeps the first EventSystem found as the persistent one and destroys the game objects of all
    /// others. Any exception from DontDestroyOnLoad is ignored.
    /// </summary>
    public void ClearMultipleEventSystems() {
        var eventSystems = FindObjectsOfType<EventSystem>();

        if (persistentEventSystem == null) {
            persistentEventSystem = eventSystems[0];
            try {
                DontDestroyOnLoad(eventSystems[0]);
            } catch (Exception e) {
            }
        }

        //Destroy if anotherone exists
        for (int i = 0; i < eventSystems.Length; ++i) {
            if (eventSystems[i] != persistentEventSystem) {
                Destroy(eventSystems[i].gameObject);
            }
        }
    }

    private EventSystem persistentEventSystem = null;

    /// <summary>
    /// Ticks the hardware control every frame. In the "devel" profile, joystick button 3 adds 5000
    /// credits: through a cash-in request with integration, or set directly on the player without
    /// it.
    /// </summary>
    void Update() {
        _hardwareControl.Update();

        if (Cabinet.model.profile.Value == "devel") {
            if (Input.GetKeyDown("joystick button 3")) {
                if (cabinetIntegration) {
                    addAutoplayCash(5000);
                } else {
                    PulltabsPlayer.Instance.SetCashAmount(5000);
                }
            }
        }
    }

    /// <summary>
    /// Stops the simulator if one was started. Errors, such as the process having already exited,
    /// are ignored.
    /// </summary>
    private void OnApplicationQuit() {
        try {
            simulatorProc?.Kill();
        } catch (Exception e) {
        }
    }

    /// <summary>
    /// Only with hacks enabled is the condition evaluated and, if true, the alert shown.
    /// </summary>
    public void ShowAlertWindow(AlertPopupEditor.EAlertType type, string message, Func<bool> conditionToShowAlert, bool pauseGame = true) {
        if (!isHacksEnabled)
            return;

        if (conditionToShowAlert.Invoke()) {
            Singleton<AlertPopupEditor>.Instance.Show(type, message, pauseGame);
        }
    }

    /// <summary>
    /// A null payload is ignored. Otherwise the titles from the notification fill the open-quarter
    /// screen before it is shown.
    /// </summary>
    private void OnQuarterOpen(object data) {
        if (data != null) {
            GenericNotification answer = (GenericNotification)data;
            screenController.openQuarterScreen.SetGameTitles(answer.titles);
            screenController.openQuarterScreen.Activate();
        }
    }

    /// <summary>
    /// Stores a copy of the list. When custom game selection is off, every server game also becomes
    /// an allowed game.
    /// </summary>
    public void UpdateAllowedGames(List<string> serverGameList) {
        this.serverGameList = serverGameList;
        
        // overriden if custom selection game check is not activated, in this case it mean that all games avaialbe in the lobby will be selecteds as allowed
        if (Cabinet.model.customGameSelectionCheck.Value == false) {
            Cabinet.model.currentGamesAllowed.Value = this.serverGameList.ToList();
        }
    }

    /// <summary>
    /// The terminal's coarse states. Only INIT, GAME and PLAY are written by the event handlers;
    /// WAITING_SERVER_FOR_PLAY comes from StartGameplay and GAME_INFO from ToggleGameInfo.
    /// </summary>
    public enum GameTerminalState {
        INIT = 0,
        GAME = 1,
        WAITING_SERVER_FOR_PLAY = 2,
        PLAY = 3,
        GAME_INFO = 4,
    }
}
