/*
 * Runs the base game of a reel-style game on a cabinet or in local mode. It turns a ticket string
 * from the server, a local ticket controller or a sample asset into ZRGridData and plays it on the
 * grid. When the reveal ends, it shows way wins and then either adds the prize or hands over to
 * the selected bonus. Start hooks grid reveal events, wager changes and bonus transition points.
 * When a bonus reaches a transition point, it switches the base-game cameras and UI canvas on or
 * off. Hardware control events drive the button bar, autoplay, cash-out and the operator menu, and
 * loading waits until the first game-data update arrives.
 */
using _Core._Scripts;
using _Core._Scripts.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using com.telbeno.cabinet;
using com.telbeno.cabinet.context;
using com.telbeno.common.model;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Random = UnityEngine.Random;

namespace Games.ZR._Scripts
{
    public class ZRGameController : AbstractGameController
    {

        /// <summary>
        /// When set, a winning result that would trigger a bonus is handled in RevealInEndedRoutine
        /// like a plain symbol win, so StartBonus is not reached from there.
        /// </summary>
        [SerializeField] bool bypassBonus;
        [field: SerializeField] public ZRWinlineController WinlineController { get; private set; }
        public ZRLockedRowHnRBonus LockedRowsHnRController;

        /// <summary>
        /// Filled with the paytable's line match patterns and the bonus flag on every
        /// RevealInEndedRoutine run, just before it is passed to ShowWinlines.
        /// </summary>
        private ZRWinlineControllerData winlineControllerData;
        private ZRGrid basegameGrid;
        private RoutineCancelToken collectorCancelToken;

        [Header("Camera/Canvas")]
        [SerializeField] List<Camera> mainGameCameras;
        [SerializeField] Canvas mainGameUICanvas;

        [SerializeField] private float idlebreakerInterval = 4f;

        /// <summary>
        /// Indexed by the grid data's bonusIndex through GetBonus. Its length is also BonusCount,
        /// the inclusive upper bound when bonusIndex is clamped, so bonusIndex can equal the
        /// length.
        /// </summary>
        public ZRBonusBase[] bonuses = new ZRBonusBase[3];

        public SymbolType BuffaloUnlockColumnSymbol = SymbolType.BUF_VIN_RED;
        public SymbolType BuffaloMultiplierHornSymbol = SymbolType.BUF_VIN_ORANGE;
        public SymbolType BuffaloMultiplierBodySymbol = SymbolType.BUF_VIN_YELLOW;
        public SymbolType BuffaloMultiplierFeetSymbol = SymbolType.BUF_VIN_BLUE;
        public SymbolType[] BuffaloSymbols;

        public readonly SymbolType[] BlankCoinSymbol = new[]
        {
            SymbolType.CHR_WHITE
        };

        /// <summary>
        /// Serialized, so an inspector value replaces this default list.
        /// </summary>
        [SerializeField] public SymbolType[] LockedHnRBlankCoinSymbol = new[]
        {
            SymbolType.CHR_WHITE,
            SymbolType.CHR_GREEN,
            SymbolType.CHR_ORANGE,
            SymbolType.CHR_YELLOW,
            SymbolType.BUF_VIN_RED
        };

        public SymbolType[] BonusSymbols;
        public SymbolType[] ZRStickySymbols;
        public SymbolType[] LockedCoinSymbols;
        public SymbolType[] JackpotSymbols;


        /// <summary>
        /// Equals the array length, not the number of assigned elements.
        /// </summary>
        public int TotalBonus => bonuses.Length;

        public override int BonusCount => TotalBonus;

        public event Action OnTicketFailed;
        public event Action OnSymbolWin;
        public event Action OnFeatureWin;

        public Color DarkColour;

        #region Idle Breaker

        private Coroutine idleBreakerRoutine;
        #endregion

        #region Networking
        private bool gameServerInitialized;
        /// <summary>
        /// Created once and reused by every LoadScreenWait call; it completes once
        /// gameServerInitialized turns true.
        /// </summary>
        private WaitUntil waitUntilGameServer;

        #endregion

        protected override void Awake()
        {
            // The lambda reads the field each time it is polled, so a later change to the flag is
            // seen.
            waitUntilGameServer = new WaitUntil(() => gameServerInitialized);
            base.Awake();

            // At this point currentData is normally still null, so the bonusIndex check is skipped
            // and the UI canvas and its camera are enabled along with the cameras.
            SetMainGameRendering(true);
        }

        /// <summary>
        /// Readonly and never assigned, so it stays false and every STATE_UPDATE in
        /// OnHardwareControl updates the button bar.
        /// </summary>
        private readonly bool isGameModeChanging;
        protected override void Start()
        {
            base.Start();
            // Removed again in OnDestroy, since Cabinet outlives this component.
            Cabinet.hardwareControl.OnContextsOrStateChanged += ContextsOrStateChanged;

            basegameGrid = GetGrid<ZRGrid>();

            basegameGrid.OnRevealSymbolsInStartedEvent += RevealInStarted;
            basegameGrid.OnRevealFinishedEvent += RevealInEnded;
            basegameGrid.OnRevealSymbolsOutStartedEvent += BasegameGrid_OnRevealSymbolsOutStartedEvent;


            // These are assignments, not event subscriptions, so they replace any routines the
            // grid held before.
            basegameGrid.BeforeRevealInRoutine = BaseGrid_BeforeRevealInStarted;
            basegameGrid.AfterRevealInRoutine = BaseGrid_AfterRevealInEnded;


            OnWagerChangeEvent += OnWagerChanged;
            // ResetWager removes itself only from the load-screen event, so a fade resets the
            // wager once, while each OnGameReadyEvent keeps resetting it to 0.
            SceneLoader.OnLoadScreenFadeStartEvent += ResetWager;
            OnGameReadyEvent += ResetWager;

            // Start only runs on an enabled behaviour, so enabled is true here and every slot's
            // background mask is switched on.
            SetGridSlotBgEnabled(enabled);

            foreach (var bonus in bonuses)
            {
                bonus.OnBonusTransitionInPointReachEvent += OnBonusTransitionInPointReachEvent;
                bonus.OnBonusTransitionOutPointReachEvent += OnBonusTransitionOutPointReachEvent;
            }
            // Runs when a bonus has finished transitioning out and puts the round's total prize
            // back on the line info.
            OnBonusTransitionOutEnd += InvokeOnBonusTransitionInEndEvent;

            lineInfo.ShowGoodLuck();
        }

        private void InvokeOnBonusTransitionInEndEvent(BonusBase @base)
        {
            lineInfo.ShowWayWin(currentData.totalPrize);
        }

        public void SetGridSlotBgEnabled(bool active)
        {
            // Each slot is cast to ZRGridSlot, so a slot of another type throws
            // InvalidCastException.
            foreach (var slot in grid.Slots)
                ((ZRGridSlot)slot).BGMask.enabled = active;
        }

        private void ResetWager()
        {
            ChangeWager(0);
            SceneLoader.OnLoadScreenFadeStartEvent -= ResetWager;
        }

        /// <summary>
        /// Only the first call changes the flag, which releases LoadScreenWait; later calls go
        /// straight to the base handler.
        /// </summary>
        public override void OnActiveGameDataUpdated(Guid guid)
        {
            if (!gameServerInitialized)
            {
                gameServerInitialized = true;
            }

            base.OnActiveGameDataUpdated(guid);
        }

        private void ContextsOrStateChanged()
        {
            IdleBreakerChecker();
        }

        /// <summary>
        /// Stops a running idle breaker when the context owner leaves PLAY. Otherwise it starts one
        /// if none is running. A routine started outside PLAY idles until PLAY returns, because
        /// each tick checks the owner again.
        /// </summary>
        private void IdleBreakerChecker()
        {
            if (Cabinet.hardwareControl.ContextOwner != ControlContext.PLAY
                && idleBreakerRoutine != null)
            {
                StopCoroutine(idleBreakerRoutine);
                idleBreakerRoutine = null;
                return;
            }

            if (idleBreakerRoutine == null)
                idleBreakerRoutine = StartCoroutine(IdleBreaker());

            IEnumerator IdleBreaker()
            {
                while (true)
                {
                    // With the default interval of 4, an idle breaker can play every 4 seconds,
                    // but only while no winline loop runs and PLAY owns the context.
                    yield return WaitForSecondsCustom.Get(idlebreakerInterval);

                    if (!WinlineController.IsLoopingRunning)
                    {
                        if (Cabinet.hardwareControl.ContextOwner == ControlContext.PLAY)
                            basegameGrid.PlayIdleBreaker();
                    }
                }
            }
        }

        private void OnBonusTransitionInPointReachEvent(ZRBonusBase bonus)
        {
            SetMainGameRendering(false);
        }

        private void OnBonusTransitionOutPointReachEvent(ZRBonusBase bonus)
        {
            SetMainGameRendering(true);
        }

        private void SetMainGameRendering(bool enable)
        {
            foreach (var mainGameCamera in mainGameCameras)
            {
                mainGameCamera.enabled = enable;
            }

            // With three bonuses, a bonusIndex of 3 only switches the cameras; the UI canvas and
            // its world camera keep their state in that case, which the log calls Locked HNR /
            // ThunderStrike.
            if (currentData != null && currentData.bonusIndex == bonuses.Length)
            {
                logger.PLAYER_DEBUG(GameLogCategory.RENDERING, $"Inside Locked HNR / ThunderStrike, Enable: {enable} base game UI Camera [GameController]");
                return;
            }

            logger.PLAYER_DEBUG(GameLogCategory.RENDERING, $"Inside other feature, Enable: {enable} base game UI Camera [GameController]");
            mainGameUICanvas.enabled = enable;
            // worldCamera is dereferenced without a check, so the canvas must have one assigned.
            mainGameUICanvas.worldCamera.enabled = enable;

        }

        /// <summary>
        /// Finishes in the same frame it starts, so it adds no delay before the grid's reveal-in.
        /// It casts currentData to ZRGridData, which must hold for the cast to succeed.
        /// </summary>
        private IEnumerator BaseGrid_BeforeRevealInStarted()
        {
            if (((ZRGridData)currentData).hasCollectable)
            {
                var slotsHasCollectable = basegameGrid.slotsList
                    .Where(slot => currentData.collectablesData.coordsList.Any(coord => coord == slot.GetCoords()) && slot.Symbol != SymbolType.BUF_VIN_ORANGE).ToList();
            }
            yield break;
        }

        private IEnumerator BaseGrid_AfterRevealInEnded()
        {
            yield break;
        }

        private void BasegameGrid_OnRevealSymbolsOutStartedEvent()
        {

            // Stops winlines from the previous result as soon as new symbols begin to leave the
            // grid.
            WinlineController.EndWinlines(false);
        }

        private void OnWagerChanged(int obj)
        {
            // After a wager change, any winline display is cleared and the line text goes back to
            // the good-luck message.
            WinlineController.EndWinlines(false);
            lineInfo.ShowGoodLuck();
        }


        public override void RevealInEnded()
        {
            StartCoroutine(RevealInEndedRoutine());
        }


        private IEnumerator RevealInEndedRoutine()
        {
            winlineControllerData.lineMatchPattern = CurrentPaytable.MainLogic.lineMatchPatterns;
            winlineControllerData.bonusTriggering = currentData.IsBonus;

            // A zero prize skips all win presentation and goes straight to the base reveal-end
            // handling.
            if (currentData.totalPrize > 0)
            {
                // Bonus path: shows any way wins, raises OnFeatureWin, waits 0.25 s, clears lines
                // and text, then starts the bonus. base.RevealInEnded is not called on this path.
                if (!bypassBonus && currentData.IsBonus)
                {
                    // play ways win
                    if (currentData.winlinesData != null && currentData.winlinesData.Length > 0)
                    {
                        yield return WinlineController.ShowWinlines(basegameGrid.slotsList, currentData.winlinesData, winlineControllerData);
                    }
                    OnFeatureWin.Invoke();
                    yield return WaitForSecondsCustom.Get(0.25f);
                    WinlineController.EndWinlines(false);
                    lineInfo.ClearLineText();
                    StartBonus();
                }
                else
                {
                    // Symbol-win path: raises OnSymbolWin, shows the way win amount and lines,
                    // adds the prize to the outputs, then finishes through the base handler.
                    OnSymbolWin.Invoke();

                    if (currentData.winlinesData != null && currentData.winlinesData.Length > 0)
                    {
                        lineInfo.ShowWayWin(currentData.totalPrize);
                        yield return WinlineController.ShowWinlines(basegameGrid.slotsList, currentData.winlinesData, winlineControllerData);
                    }

                    AddToWinOutputs(currentData.totalPrize, true);

                    if (currentData.hasCollectable)
                    {
                        yield return WaitForSecondsCustom.Get(0.25f);
                        // With collectables, the winlines are paused and resumed 0.25 s after they
                        // first start.
                        WinlineController.PauseWinlines(false);
                        WinlineController.ResumeWinlines(false);
                    }

                    base.RevealInEnded();
                }
            }
            else
            {
                base.RevealInEnded();
            }
        }



        /// <summary>
        /// Raises the prize event and updates the win display. CashAmount is only raised here when
        /// there is no cabinet integration or input is LOCAL; otherwise the balance arrives with
        /// the next server ticket.
        /// </summary>
        public override void AddToWinOutputs(int amount, bool isAdditive, int comingFrom = 1, bool skipBigwin = false)
        {
            InvokeOnPrizeWinEvent();
            layout.UpdateWinOutput(amount, isAdditive, true, comingFrom, skipBigwin);

            if (!gameTerminal.cabinetIntegration || inputMode == InputMode.LOCAL)
                CashAmount += amount;
        }

        public override void EndBonusReturn(bool addToWinOutputs = true)
        {
            // Removing before adding leaves exactly one subscription for each transition-out
            // handler, even if one already existed. Removing EndBonusReturn keeps a later bonus
            // end from running it again.
            CurrentBonus.OnTransitionOutStartEvent -= InvokeOnBonusTransitionOutStartEvent;
            CurrentBonus.OnTransitionOutEndEvent -= InvokeOnBonusTransitionOutEndEvent;
            CurrentBonus.OnBonusEndedEvent -= EndBonusReturn;

            CurrentBonus.OnTransitionOutStartEvent += InvokeOnBonusTransitionOutStartEvent;
            CurrentBonus.OnTransitionOutEndEvent += InvokeOnBonusTransitionOutEndEvent;

            // Cleared before EndBonusSequence runs, so that sequence already sees the base scene
            // as active.
            InBonusScene = false;

            EndBonusSequence(addToWinOutputs);
        }




        public ZR_LineInfo lineInfo;



        public override void PlayLocalGame(int? ticketId = null)
        {
            if (SelectedInputMode == InputMode.CABINET)
            {
                // In CABINET mode, the grid reveal starts here, before the base class plays the
                // game.
                basegameGrid.RevealRoutine();
            }
            lineInfo.ShowGoodLuck();
            base.PlayLocalGame(ticketId);
        }



        /// <summary>
        /// Builds grid data with all three flags set, clamps bonusIndex, refines it, plays it and
        /// records the prize index. Only then does it take the cash balance from balances[1], so
        /// balances needs at least two entries.
        /// </summary>
        public override void OnServerTicketArrival(string rawTicket, int[] balances)
        {
            var ticket = rawTicket;
            var grid = GetGrid<ZRGrid>();

            gameTerminal.currentTicket = ticket;

            var gridData = new ZRGridData(
                ticket,
                new Vector2Int(1, 1),
                true, true, true,
                grid.ExpectationSymbols, grid.RemovedSymbolsForScatterExpectations,
                ServerData.GetCurrentPaytable());

            // With 3 bonuses, an index of 5 becomes 3 and -1 becomes 0.
            gridData.bonusIndex = Mathf.Clamp(gridData.bonusIndex, 0, BonusCount);

            RefineGridData(gridData);

            grid.PlayWithData(gridData);
            AssignPrizeIndex(gridData); //Sets Paytable State Information for Bonus Winlines

            CashAmount = balances[1];
            InvokeOnCashChangeEvent(CashAmount);
            // Resets the win output to zero without adding, for the new game.
            layout.UpdateWinOutput(0, false);

            InvokeOnPlayStartEvent();
        }



        public override void OnServerTicketFailed()
        {
            // Only forwarded in CABINET mode; other input modes ignore a failed ticket here.
            if (SelectedInputMode == InputMode.CABINET)
                OnTicketFailed?.Invoke();
        }


        protected override BonusBase GetBonus(int index)
        {
            // A direct array lookup with no range check on index.
            return bonuses[index];
        }


        /// <summary>
        /// Picks the ticket from a LocalTicketController in LOCAL mode. If that gives null or no
        /// controller exists, it uses a random sample in LOCAL mode or ticketDummy otherwise. It
        /// only builds the data; it neither refines nor plays it.
        /// </summary>
        protected override GRIDDATA BuildGridData<GRIDDATA>()
        {
            string ticket = null;
            if (inputMode == InputMode.LOCAL)
            {
                var ticketController = GetComponent<LocalTicketController>();
                if (ticketController != null)
                {
                    ticket = ticketController.GetNextTicket();
                    GameTerminal.Instance.currentTicket = ticket;
                }
            }

            if (ticket == null)
            {
                TextAsset tick;
                if (inputMode == InputMode.LOCAL)
                {
                    Debug.Log("Returned no ticket string, using fallback: [Random Ticket]");
                    // The integer Random.Range excludes its maximum, so any sample from index 0 to
                    // Length-1 can be picked.
                    tick = ticketSamples[Random.Range(0, ticketSamples.Length)];
                }
                else
                {
                    tick = ticketDummy;
                }
                ticket = tick.text;
                GameTerminal.Instance.currentTicket = ticket;
            }

            var gridData = new ZRGridData(
                ticket,
                new Vector2Int(1, 1),
                true, true, true,
                grid.ExpectationSymbols, grid.RemovedSymbolsForScatterExpectations,
                ServerData.GetCurrentPaytable());
            gridData.bonusIndex = Mathf.Clamp(gridData.bonusIndex, 0, BonusCount);

            // The as cast returns null if GRIDDATA is not compatible with ZRGridData.
            return gridData as GRIDDATA;
        }


        protected override void GenerateGridData(string ticket)
        {
            // Unlike the server-ticket path, the expectation flags come from TopSymbolsExpectation
            // and UseScatterExpectation, and no removed-symbols list is passed.
            var gridData = new ZRGridData(
                ticket,
                new Vector2Int(1, 1),
                TopSymbolsExpectation, UseScatterExpectation, true,
                grid.ExpectationSymbols, (List<SymbolType>)null,
                ServerData.GetCurrentPaytable());

            gridData.bonusIndex = Mathf.Clamp(gridData.bonusIndex, 0, BonusCount);


            RefineGridData(gridData);

            grid.PlayWithData(gridData);
            AssignPrizeIndex(gridData); //Sets Paytable State Information for Bonus Winlines
        }

        /// <summary>
        /// Measures the prize against the current wager. With a wager of 10, a prize of 40 gives 0,
        /// 41 to 90 gives 1 and 91 or more gives 2.
        /// </summary>
        public int GetCommemorationLevel(int prize)
        {
            int wager = CurrentWager;
            if (prize <= wager * 4)
            {
                return 0;
            }
            else if (prize > wager * 4 && prize <= wager * 9)
            {
                return 1;
            }
            else
            {
                return 2;
            }
        }


        #region Network Functions

        public override IEnumerator LoadScreenWait()
        {
            // Holds the load screen until the first OnActiveGameDataUpdated call.
            yield return waitUntilGameServer;

        }
        #endregion



        #region Hardware Controls

        public override void OnHardwareControl(ControlEvent controlEvent)
        {
            switch (controlEvent.type)
            {
                case ControlEventType.STATE_UPDATE:

                    bool isPlayContext = gameTerminal.hardwareControl.ContextOwner == ControlContext.PLAY;
                    // The non-short-circuit & gives the same result as && here, since both sides
                    // are plain booleans.
                    bool controlsEnabled = !controlEvent.state.buttonBarBlocked & isPlayContext;

                    var cashUpdateActive = controlEvent.state.playActive || controlEvent.state.selectActive;
                    if (!isGameModeChanging)
                    {
                        ((ButtonBarBase)buttonBar).SetButtonsEnabled(controlsEnabled);
                        // Play buttons are active only when controls are enabled and a play or
                        // select is active in the state.
                        ButtonBar.ToggleButtons(controlsEnabled && cashUpdateActive);
                    }

                    // Autoplay handling below runs only while PLAY owns the context.
                    if (!isPlayContext) return;

                    if (MainButtonBar.instance.IsAutoPlayOn)
                        ButtonBar.ExecutePlaySimulateClick();

                    // In autoplay-terminal mode, the game stops if the jackpot is locked or no
                    // SETUP context is present. If the wager exceeds cash, 5000 is requested once
                    // and this update returns without playing. Otherwise the play click is queued
                    // through the terminal's callback.
                    if (GameTerminal.Instance.isHacksEnabled && Singleton<AutoplayTerminal>.Instance != null && Singleton<AutoplayTerminal>.Instance.Active)
                    {
                        if (Cabinet.model.jackpotLocked)
                            return;


                        if (!base.gameTerminal.hardwareControl.containsAny(ControlContext.SETUP))
                            return;

                        if (GetCurrWagerAmount() > CashAmount)
                        {
                            // This flag blocks repeat requests while a cash top-up is still
                            // pending.
                            if (GameTerminal.Instance.autoplayCashRequested)
                                return;

                            if (GameTerminal.Instance.cabinetIntegration)
                                GameTerminal.Instance.addAutoplayCash(5000);
                            else
                                PulltabsPlayer.Instance.SetCashAmount(5000);

                            return;
                        }

                        if (Singleton<AutoplayTerminal>.Instance != null && controlsEnabled && cashUpdateActive)
                        {
                            Singleton<AutoplayTerminal>.Instance.ExecuteAutoplayCallback(() =>
                            {
                                logger.PLAYER_DEBUG(GameLogCategory.GAME_LOGIC, "Playing local game");
                                ButtonBar.ExecutePlaySimulateClick();
                            });
                        }
                    }

                    break;
                case ControlEventType.CASH_PRIMARY_BUTTON:

                    // Cash buttons are ignored while the autoplay terminal is active and outside
                    // the PLAY context.
                    if (GameTerminal.Instance.isHacksEnabled && Singleton<AutoplayTerminal>.Instance != null && Singleton<AutoplayTerminal>.Instance.Active)
                        return;

                    if (gameTerminal.hardwareControl.ContextOwner != ControlContext.PLAY) return;

                    if (controlEvent.action == ButtonAction.CASH_OUT_SINGLE_PRESS)
                        ((GameTerminalScreen<CashOutScreen>)gameTerminal.screenController.cashOutScreen).Activate();

                    // Inserting cash, between games or to start one, simulates a press of the play
                    // button.
                    if (controlEvent.action is ButtonAction.CASH_INSERT_BETWEEN_GAMES or ButtonAction.CASH_INSERT_START_GAME)
                        ButtonBar.ExecutePlaySimulateClick();

                    break;
                case ControlEventType.LONG_PRESS_EVENT:
                    if (GameTerminal.Instance.isHacksEnabled && Singleton<AutoplayTerminal>.Instance != null && Singleton<AutoplayTerminal>.Instance.Active)
                        return;

                    if (gameTerminal.hardwareControl.ContextOwner != ControlContext.PLAY)
                        return;

                    if (controlEvent.action == ButtonAction.CASH_OUT_LONG_PRESS)
                    {
                        // With hacks enabled, the operator menu opens only when an autoplay
                        // terminal exists and is inactive; if no terminal exists, the long press
                        // does nothing.
                        if (GameTerminal.Instance.isHacksEnabled)
                        {
                            if (Singleton<AutoplayTerminal>.Instance != null && !Singleton<AutoplayTerminal>.Instance.Active)
                            {
                                logger.PLAYER_INFO(GameLogCategory.USER_INPUT, "AutoplayTerminal is not active, trigger operator menu");
                                CabinetHelpers.goToOperatorMenu();
                            }
                        }
                        else
                        {
                            CabinetHelpers.goToOperatorMenu();
                        }
                    }
                    break;
            }
        }
        #endregion

        protected override void OnDestroy()
        {
            // Unsubscribes the hardware-control handler added in Start before the base teardown
            // runs.
            Cabinet.hardwareControl.OnContextsOrStateChanged -= ContextsOrStateChanged;
            base.OnDestroy();
        }
    }
}
