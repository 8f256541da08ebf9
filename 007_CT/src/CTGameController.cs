/*
 * Drives the base game: it turns ticket strings (a local ticket controller, a random sample, a
 * dummy or a server ticket) into CT_GridData, lets the CT_Grid reveal them, and then, in
 * RevealInEndedRoutine, shows winlines and pays, starts a bonus, or returns to idle. Grid events
 * hooked in Start bring control back here at each reveal stage. Bonus transition points switch the
 * main-game cameras and UI canvas off and on. Hardware control events become play clicks,
 * cash-out, the operator menu or autoplay steps, and the line-info and top-message texts show the
 * player the current state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using _Core._Scripts.Utility;
using com.telbeno.cabinet;
using com.telbeno.cabinet.context;
using com.telbeno.common.model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CT
{
    public class CTGameController : AbstractGameController
    {
        /// <summary>
        /// Raised from RevealInEndedRoutine just before winlines are shown, on both the bonus and
        /// the regular win path, and only when the data has at least one winline.
        /// </summary>
        public event Action OnWin;

        /// <summary>
        /// Kept by SetFeatureTotalPlays: it grows with each non-zero value until a call with 0
        /// resets it.
        /// </summary>
        public int TotalFeaturePlays { get; private set; }

        public CTWinlineController WinlineController => winlineController;

        public bool IsGoldMode { get; private set; }

        /// <summary>
        /// Null when the active grid is not a CT_GridBase&lt;CT_GridSlotBase&gt;, because it uses
        /// an as-cast.
        /// </summary>
        public CT_GridBase<CT_GridSlotBase> baseGrid => grid as CT_GridBase<CT_GridSlotBase>;

        /// <summary>
        /// Also used as the upper bound when a ticket's bonusIndex is clamped in the grid-data
        /// builders.
        /// </summary>
        public override int BonusCount => bonuses.Length;

        [Header("General")]
        [SerializeField] private bool bypassBonus;
        [SerializeField] private float idlebreakerInterval = 4f;
        /// <summary>
        /// Indexed by GetBonus; Start subscribes to each entry's transition points to toggle
        /// main-game rendering.
        /// </summary>
        [SerializeField] private CT_BonusBase[] bonuses;
        [SerializeField] private CTWinlineController winlineController;
        
        [Header("Info Text")]
        [SerializeField] private TextMeshProUGUI lineInfoText;
        [SerializeField] private TextMeshPro topMessageText;

        [Header("Camera/Canvas")]
        [SerializeField] private List<Camera> mainGameCameras;
        [SerializeField] private Canvas mainGameUICanvas;

        /// <summary>
        /// Filled with the paytable's line match patterns and the bonus flag before each
        /// ShowWinlines call in RevealInEndedRoutine.
        /// </summary>
        private CT_WinlineControllerData winlineControllerData;

        private CT_Grid basegameGrid;

        /// <summary>
        /// Set to true on the first OnActiveGameDataUpdated and never reset here; it releases
        /// waitUntilGameServer.
        /// </summary>
        private bool gameServerInitialized;

        /// <summary>
        /// Built once in Awake and yielded by LoadScreenWait, so the load screen waits until game
        /// data has arrived.
        /// </summary>
        private WaitUntil waitUntilGameServer;

        /// <summary>
        /// Last type passed to SetTopMessage, used to skip repeated text updates.
        /// </summary>
        private TopMessageType currentMessageType;

        private readonly bool isGameModeChanging;

        /// <summary>
        /// Seconds to wait after winlines before they end and a bonus starts, and before winlines
        /// are paused and resumed for collectables.
        /// </summary>
        private const float winlineWait = 0.25f;

        private const string GOOD_LUCK = "Boa Sorte!";
        private const string LINE = "Linha: ";
        private const string WIN = " Ganhos: ";
        private const string TOTAL_WIN = "Ganho Total : ";
        
        /// <summary>
        /// These messages use TextMeshPro sprite tags; the index inside each tag picks an image
        /// from the text's sprite asset.
        /// </summary>
        private const string FREE_SPIN_MESSAGE = "3 <sprite=0> ATIVA O FORTUNE FESTA";
        private const string WHEEL_SPIN_MESSAGE = "3 <sprite=1> ATIVA O CARNAVAL FORTUNES";
        private const string SPECIAL_SYMBOL_MESSAGE = "<sprite=2> NOS ROLOS 1 E 2 ATIVA O RESPIN";
        private const string EXTRA_SPIN_MESSAGE = "<sprite=3> CONCEDE 1 RODADA GRÁTIS";
        
        /// <summary>
        /// Static, so every subscriber is shared across instances; raised from OnWagerChanged after
        /// the line text resets and winlines stop.
        /// </summary>
        public static Action OnWagerChange;

        public static Action OnServerTicketFail;

        protected override void Awake()
        {
            // Unity polls this predicate each frame while a coroutine yields on it, so it reads
            // the current value of gameServerInitialized.
            waitUntilGameServer = new WaitUntil(() => { return gameServerInitialized; });

            base.Awake();

            // Starts with main-game rendering on, the same state restored when a bonus reaches its
            // transition-out point.
            SetMainGameRendering(true);
        }

        protected override void Start()
        {
            base.Start();

            SetDefaultTextOnLineInfoText();

            basegameGrid = GetGrid<CT_Grid>();

            basegameGrid.OnRevealSymbolsInStartedEvent += RevealInStarted;
            basegameGrid.OnRevealFinishedEvent += RevealInEnded;
            basegameGrid.OnRevealSymbolsOutStartedEvent += BasegameGrid_OnRevealSymbolsOutStartedEvent;
            // Assigned rather than subscribed, so it replaces any routine already set on the grid;
            // the assigned routine yields nothing.
            basegameGrid.AfterRevealInRoutine = BaseGrid_AfterRevealInEnded;

            OnWagerChangeEvent += OnWagerChanged;

            // ResetWager unsubscribes itself, so the wager reset runs only on the first
            // load-screen fade after Start.
            SceneLoader.OnLoadScreenFadeStartEvent += ResetWager;

            // Once a bonus transition out ends, the line info shows the total prize of the current
            // data.
            OnBonusTransitionOutEnd += InvokeOnBonusTransitionInEndEvent;
            
            // Each bonus hides main-game rendering at its transition-in point and restores it at
            // its transition-out point.
            for (var i = 0; i < bonuses.Length; i++)
            {
                bonuses[i].OnBonusTransitionInPointReachEvent += OnBonusTransitionInPointReachEvent;
                bonuses[i].OnBonusTransitionOutPointReachEvent += OnBonusTransitionOutPointReachEvent;
            }
        }

        public override void OnActiveGameDataUpdated(Guid guid)
        {
            // Only the first update changes the flag; later ones just forward to the base.
            if (!gameServerInitialized)
            {
                gameServerInitialized = true;
            }

            base.OnActiveGameDataUpdated(guid);
        }

        public override void PlayLocalGame(int? ticketId = null)
        {
            SetDefaultTextOnLineInfoText();
            
            // In SERVER mode the grid's reveal is started here, before the base call runs.
            if (SelectedInputMode == InputMode.SERVER)
            {
                basegameGrid.RevealRoutine();
            }

            base.PlayLocalGame(ticketId);
        }

        public override void RevealInEnded()
        {
            StartCoroutine(RevealInEndedRoutine());
        }

        public override void RevealInStarted()
        {
            ((CT_Grid)grid).SetFocusedReset();
            
            base.RevealInStarted();
        }

        public override void AddToWinOutputs(int amount, bool isAdditive, int comingFrom = 1, bool skipBigwin = false)
        {
            InvokeOnPrizeWinEvent();
            
            layout.UpdateWinOutput(amount, isAdditive, true, comingFrom, skipBigwin);

            // With cabinet integration in server mode cash is not added here;
            // OnServerTicketArrival sets it from the balances sent with the ticket.
            if (!gameTerminal.cabinetIntegration || (inputMode == InputMode.LOCAL))
            {
                CashAmount += amount;
            }
        }

        public override void EndBonusReturn(bool addToWinOutputs = true)
        {
            // Removing before adding leaves a single subscription of each transition-out handler
            // across repeated bonuses; the bonus-ended handler is detached and not attached again.
            CurrentBonus.OnTransitionOutStartEvent -= InvokeOnBonusTransitionOutStartEvent;
            CurrentBonus.OnTransitionOutEndEvent -= InvokeOnBonusTransitionOutEndEvent;
            CurrentBonus.OnBonusEndedEvent -= EndBonusReturn;
            
            CurrentBonus.OnTransitionOutStartEvent += InvokeOnBonusTransitionOutStartEvent;
            CurrentBonus.OnTransitionOutEndEvent += InvokeOnBonusTransitionOutEndEvent;
            
            InBonusScene = false;
            
            EndBonusSequence(addToWinOutputs);
        }

        public override void OnServerTicketArrival(string rawTicket, int[] balances)
        {
            var grid = GetGrid<CT_Grid>();
            var ticket = rawTicket;
            
            // Stored on the terminal as the ticket in play, as BuildGridData also does for local
            // tickets.
            gameTerminal.currentTicket = ticket;
            
            var gridData = new CT_GridData(ticket, new Vector2Int(1, 1), true, true, true, grid.ExpectationSymbols, grid.RemovedSymbolsForScatterExpectations, ServerData.GetCurrentPaytable());
            
            // Keeps the bonus index between 0 and BonusCount; for example -1 becomes 0.
            gridData.bonusIndex = Mathf.Clamp(gridData.bonusIndex, 0, BonusCount);
            
            // The data is refined before the grid receives it, and the prize index is assigned
            // afterwards from the same object.
            RefineGridData(gridData);
            
            grid.OnTicketArrival(gridData);
            
            AssignPrizeIndex(gridData);

            // The second entry of balances is taken as the player's cash, so the array needs at
            // least two entries.
            CashAmount = balances[1];
            InvokeOnCashChangeEvent(CashAmount);
            // The win display is cleared for the new play before the play-start event fires.
            layout.UpdateWinOutput(0);
            InvokeOnPlayStartEvent();
        }

        /// <summary>
        /// Rates a prize against the current wager in three bands. With a wager of 100, a prize of
        /// 400 or less gives 0, 401 to 900 gives 1, and 901 or more gives 2. With a wager of 0, a
        /// prize of 0 gives 0 and any positive prize gives 2.
        /// </summary>
        public int GetCommemorationLevel(int prize)
        {
            int curBet = CurrentWager;

            if (prize <= curBet * 4)
            {
                return 0;
            }
            else if (prize > curBet * 4 && prize <= curBet * 9)
            {
                return 1;
            }
            else
            {
                return 2;
            }
        }

        public override IEnumerator LoadScreenWait()
        {
            yield return waitUntilGameServer;
        }

        public override void OnHardwareControl(ControlEvent controlEvent)
        {
            switch (controlEvent.type)
            {
                case ControlEventType.StateChanged:
                {
                    // Buttons work only while the game owns the hardware context and the button
                    // bar is not blocked.
                    var isGameContext = gameTerminal.hardwareControl.ContextOwner == ControlContext.Game;
                    var buttonsEnabled = !controlEvent.state.buttonBarBlocked && isGameContext;
                    var canPlay = controlEvent.state.playActive || controlEvent.state.selectActive;

                    // This runs before the context check, so buttons are also disabled when
                    // another context owns the hardware.
                    if (!isGameModeChanging)
                    {
                        buttonBar.SetButtonsEnabled(buttonsEnabled);
                        ButtonBar.ToggleButtons(buttonsEnabled && canPlay);
                    }

                    if (!isGameContext)
                    {
                        return;
                    }

                    // Button-bar autoplay simulates a play click on every state change in game
                    // context, apart from the terminal autoplay checked below.
                    if (MainButtonBar.instance.IsAutoPlayOn)
                    {
                        ButtonBar.ExecutePlaySimulateClick();
                    }

                    // The remaining steps drive the autoplay terminal and need hacks enabled, an
                    // active AutoplayTerminal, an unlocked jackpot and an Autoplay control
                    // context.
                    if (!IsAutoplayRunning())
                    {
                        return;
                    }

                    if (Cabinet.model.jackpotLocked)
                    {
                        return;
                    }

                    if (!gameTerminal.hardwareControl.containsAny(new[] { ControlContext.Autoplay }))
                    {
                        return;
                    }

                    // When the wager exceeds cash, autoplay adds 5000 instead of playing: through
                    // the terminal under cabinet integration, otherwise directly on the player;
                    // while a terminal top-up is pending nothing more is done.
                    if (GetCurrWagerAmount() > CashAmount)
                    {
                        if (GameTerminal.Instance.autoplayCashRequested)
                        {
                            return;
                        }

                        if (GameTerminal.Instance.cabinetIntegration)
                        {
                            GameTerminal.Instance.addAutoplayCash(5000);
                            return;
                        }

                        PulltabsPlayer.Instance.SetCashAmount(5000);
                        return;
                    }

                    // The play click is handed to the autoplay terminal as a callback rather than
                    // run directly.
                    if (Singleton<AutoplayTerminal>.Instance != null && buttonsEnabled && canPlay)
                    {
                        Singleton<AutoplayTerminal>.Instance.ExecuteAutoplayCallback(() =>
                        {
                            logger.PLAYER_DEBUG(GameLogCategory.Autoplay, "Playing local game");
                            ButtonBar.ExecutePlaySimulateClick();
                        });
                    }

                    return;
                }
                case ControlEventType.ButtonDown:
                {
                    if (IsAutoplayRunning())
                    {
                        return;
                    }

                    if (gameTerminal.hardwareControl.ContextOwner != ControlContext.Game)
                    {
                        return;
                    }

                    if (controlEvent.action == ButtonAction.CashOut)
                    {
                        gameTerminal.screenController.cashOutScreen.Activate();
                    }

                    if (controlEvent.action == ButtonAction.Play || controlEvent.action == ButtonAction.Spin)
                    {
                        ButtonBar.ExecutePlaySimulateClick();
                    }

                    return;
                }
                case ControlEventType.ButtonHeld:
                {
                    if (IsAutoplayRunning())
                    {
                        return;
                    }

                    if (gameTerminal.hardwareControl.ContextOwner != ControlContext.Game)
                    {
                        return;
                    }

                    // With hacks enabled the operator menu opens only when the autoplay terminal
                    // exists and is inactive; without hacks, holding the operator button always
                    // opens it.
                    if (controlEvent.action == ButtonAction.Operator)
                    {
                        if (GameTerminal.Instance.isHacksEnabled)
                        {
                            if (Singleton<AutoplayTerminal>.Instance != null && !Singleton<AutoplayTerminal>.Instance.Active)
                            {
                                logger.PLAYER_INFO(GameLogCategory.Operator, "AutoplayTerminal is not active, trigger operator menu");
                                CabinetHelpers.goToOperatorMenu();
                            }
                        }
                        else
                        {
                            CabinetHelpers.goToOperatorMenu();
                        }
                    }

                    return;
                }
                default:
                    return;
            }
        }

        public override void OnServerTicketFailed()
        {
            if (SelectedInputMode == InputMode.SERVER)
            {
                OnServerTicketFail?.Invoke();
            }
        }
        
        public void SetFeatureTotalPlays(int value = 0)
        {
            // A value of 0 resets the total; any other value is added. For example, calls with 5
            // and then 3 give 8, and a later call with 0 gives 0.
            TotalFeaturePlays = value == 0 ?
                0 : 
                TotalFeaturePlays + value;
        }

        public void SetWinlineOnLineInfoText(int lineID, string prize)
        {
            // For a stack win where every winline is stacked, the total prize replaces the
            // per-line text, so lineID and prize are not shown.
            if (baseGrid.IsStackWin && baseGrid.AreAllWinlinesStacked)
            {
                var formattedTotalPrize = PulltabsUtility.FormatCash(currentData.totalPrize);
                
                lineInfoText.text = TOTAL_WIN + formattedTotalPrize;
                
                return;
            }
           
            lineInfoText.text = LINE + lineID + WIN + prize;
        }

        public void SetPrizeWinOnLineInfoText(string prize)
        {
            lineInfoText.text = WIN + prize;
        }

        public void SetDefaultTextOnLineInfoText()
        {
            lineInfoText.text = GOOD_LUCK;
        }
        
        public void SetLineInfoEmpty()
        {
            lineInfoText.text = string.Empty;
        }
        
        public void SetTopMessage(TopMessageType type)
        {
            if (currentMessageType == type)
            {
                return;
            }

            currentMessageType = type;
            
            var messageToSet = GetTopMessageType(currentMessageType);
            
            topMessageText.text = messageToSet;
        }

        protected override BonusBase GetBonus(int index)
        {
            return bonuses[index];
        }

        /// <summary>
        /// Picks the ticket source: in LOCAL mode, the next ticket from a LocalTicketController on
        /// this object; if there is none, a random sample in LOCAL mode or the dummy ticket
        /// otherwise. The chosen ticket is stored on the terminal before it is parsed.
        /// </summary>
        protected override GRIDDATA BuildGridData<GRIDDATA>()
        {
            var ticket = (string)null;
            LocalTicketController localTicketController;

            if (inputMode == InputMode.LOCAL && TryGetComponent(out localTicketController))
            {
                ticket = localTicketController.GetNextTicket();
                
                GameTerminal.Instance.currentTicket = ticket;
            }

            if (ticket == null)
            {
                TextAsset ticketText;

                if (inputMode == InputMode.LOCAL)
                {
                    Debug.Log("Returned no ticket string, using fallback: [Random Ticket]");
                    // The integer Random.Range excludes its upper bound, so the index stays inside
                    // ticketSamples.
                    ticketText = ticketSamples[UnityEngine.Random.Range(0, ticketSamples.Length)];
                }
                else
                {
                    ticketText = ticketDummy;
                }
                
                ticket = ticketText.text;
                
                GameTerminal.Instance.currentTicket = ticket;
            }

            var curGridData = new CT_GridData(ticket, new Vector2Int(1, 1), true, true, true, grid.ExpectationSymbols, grid.RemovedSymbolsForScatterExpectations, ServerData.GetCurrentPaytable());

            curGridData.bonusIndex = Mathf.Clamp(curGridData.bonusIndex, 0, BonusCount);
            
            // The as-cast returns null if GRIDDATA is not CT_GridData or one of its bases.
            return curGridData as GRIDDATA;
        }

        /// <summary>
        /// Unlike the other builders, this uses the TopSymbolsExpectation and UseScatterExpectation
        /// settings, passes null for symbols removed from scatter expectations, and does not hand
        /// the data to the grid.
        /// </summary>
        protected override void GenerateGridData(string ticket)
        {
            Debug.LogError(ticket);

            var curGridData =
                new CT_GridData(ticket, new Vector2Int(1, 1), 
                TopSymbolsExpectation, UseScatterExpectation, 
                true, grid.ExpectationSymbols, null, ServerData.GetCurrentPaytable());

            curGridData.bonusIndex = Mathf.Clamp(curGridData.bonusIndex, 0, BonusCount);
            
            RefineGridData(curGridData);
            
            AssignPrizeIndex(curGridData);
        }

        /// <summary>
        /// True only when hacks are enabled and the AutoplayTerminal singleton exists and is
        /// active.
        /// </summary>
        private bool IsAutoplayRunning()
        {
            return GameTerminal.Instance.isHacksEnabled &&
                   Singleton<AutoplayTerminal>.Instance != null &&
                   Singleton<AutoplayTerminal>.Instance.Active;
        }

        private void ResetWager()
        {
            ChangeWager(0);

            SceneLoader.OnLoadScreenFadeStartEvent -= ResetWager;

            SetDefaultTextOnLineInfoText();
        }

        private void OnBonusTransitionInPointReachEvent(CT_BonusBase bonus)
        {
            SetMainGameRendering(false);
        }
        
        private void OnBonusTransitionOutPointReachEvent(CT_BonusBase bonus)
        {
            SetMainGameRendering(true);
        }

        /// <summary>
        /// Every main-game camera, the UI canvas and the canvas's world camera change together; the
        /// canvas needs a world camera assigned.
        /// </summary>
        private void SetMainGameRendering(bool enable)
        {
            foreach (var camera in mainGameCameras)
            {
                camera.enabled = enable;
            }

            mainGameUICanvas.enabled = enable;
            mainGameUICanvas.worldCamera.enabled = enable;
        }

        private IEnumerator BaseGrid_AfterRevealInEnded()
        {
            yield break;
        }

        private void BasegameGrid_OnRevealSymbolsOutStartedEvent()
        {
            // Winlines still showing end as soon as the next spin's symbols start hiding.
            winlineController.EndWinlines(false);
        }

        private void OnWagerChanged(int obj)
        {
            SetDefaultTextOnLineInfoText();
            
            winlineController.EndWinlines(false);
            
            OnWagerChange?.Invoke();
        }

        /// <summary>
        /// Chooses one of three endings for a revealed play. With a prize on a bonus ticket, and
        /// bypassBonus off, it shows winlines, waits, clears them and the line text, and starts the
        /// bonus. With a prize otherwise, it shows winlines, displays the total, adds the prize
        /// and, for collectables, pauses and resumes the winlines. Without a prize, it hands off to
        /// the base and restores the default text.
        /// </summary>
        private IEnumerator RevealInEndedRoutine()
        {
            winlineControllerData.lineMatchPattern = CurrentPaytable.MainLogic.lineMatchPatterns;
            winlineControllerData.bonusTriggering = currentData.IsBonus;

            // A bonus ticket with a zero total prize takes the last branch, so StartBonus is not
            // called from here.
            if (currentData.totalPrize > 0)
            {
                if (!bypassBonus && currentData.IsBonus)
                {
                    if (currentData.winlinesData != null &&
                        currentData.winlinesData.Length > 0)
                    {
                        OnWin?.Invoke();
                        
                        yield return winlineController.ShowWinlines(basegameGrid.slotsList, currentData.winlinesData, winlineControllerData);
                    }

                    yield return WaitForSecondsCustom.Get(winlineWait, true);

                    winlineController.EndWinlines(false);

                    lineInfoText.text = string.Empty;

                    StartBonus();
                }
                else
                {
                    if (currentData.winlinesData != null &&
                        currentData.winlinesData.Length > 0)
                    {
                        OnWin?.Invoke();
                        
                        if (!baseGrid.IsStackWin)
                        {
                            // Stack wins skip the character's normal-win animation.
                            CT_CharacterAnimationManager.Instance.SetWinAnimationOnNormalWin();   
                        }
                        
                        yield return winlineController.ShowWinlines(basegameGrid.slotsList, currentData.winlinesData, winlineControllerData);
                        
                        var formattedTotalPrize = PulltabsUtility.FormatCash(currentData.totalPrize);
                        lineInfoText.text = TOTAL_WIN + formattedTotalPrize;

                        // One frame passes after the total text is set before the prize is added
                        // to the win outputs.
                        yield return new WaitForEndOfFrame();
                    }


                    AddToWinOutputs(currentData.totalPrize, true, comingFrom: 1);

                    if (currentData.hasCollectable)
                    {
                        yield return WaitForSecondsCustom.Get(winlineWait, true);

                        winlineController.PauseWinlines();
                        winlineController.ResumeWinlines();
                    }
                }
            }
            else
            {
                // The base RevealInEnded is called only on this zero-prize path.
                base.RevealInEnded();

                SetDefaultTextOnLineInfoText();
            }
        }

        /// <summary>
        /// Subscribed to OnBonusTransitionOutEnd in Start; shows the current total prize once the
        /// transition out finishes.
        /// </summary>
        private void InvokeOnBonusTransitionInEndEvent(BonusBase bonusBase)
        {
            var formattedTotalPrize = PulltabsUtility.FormatCash(currentData.totalPrize);
            lineInfoText.text = TOTAL_WIN + formattedTotalPrize;
        }
        
        /// <summary>
        /// Any type other than the four listed falls back to the free-spin message.
        /// </summary>
        private string GetTopMessageType(TopMessageType type)
        {
            switch (type)
            {
                case TopMessageType.FREE:
                    return FREE_SPIN_MESSAGE;
                case TopMessageType.WHEEL:
                    return WHEEL_SPIN_MESSAGE;
                case TopMessageType.SPECIAL:
                    return SPECIAL_SYMBOL_MESSAGE;
                case TopMessageType.EXTRA:
                    return EXTRA_SPIN_MESSAGE;
                default:
                    return FREE_SPIN_MESSAGE;
            }
        }
    }
}
