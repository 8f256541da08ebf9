/*
 * Runs the base game of a grid game. Tickets come from a local source or from the server and
 * become grid data, which is handed to the grid; the controller then reacts to the grid's reveal
 * events. When a reveal ends, one of three things happens: win lines are shown and a bonus starts,
 * win lines are shown and the prize is added, or the base class takes over when nothing is won.
 * Bonus transitions switch the main-game cameras and UI canvas off and back on. Cabinet control
 * events enable the button bar, start plays, open cash-out or the operator menu, and feed
 * autoplay. Loading waits until the first active game data arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Core._Scripts.Utility;
using Spine.Unity;
using UnityEngine;

namespace XR
{
    public class XRGameController : AbstractGameController
    {
        /// <summary>
        /// When set, a winning ticket that flags a bonus takes the ordinary win path in
        /// RevealInEndedRoutine, so no bonus is started from there.
        /// </summary>
        [SerializeField] private bool bypassBonus;
        [SerializeField] private float idlebreakerInterval = 4f;
        [SerializeField] private XR_CollectablesManager collectableManager;
        [SerializeField] private XR_SubstituitionManager substituitionManager;
        /// <summary>
        /// Looked up by index through GetBonus. Start subscribes to every element's transition
        /// events, so each entry must hold a bonus before Start runs or the subscription throws.
        /// </summary>
        public XR_BonusBase[] bonuses = new XR_BonusBase[3];
        
        [field: SerializeField]
        public XRWinlineController WinlineController { get; private set; }
        /// <summary>
        /// Refilled at each reveal end with the paytable's line patterns and the ticket's bonus
        /// flag, then handed to ShowWinlines.
        /// </summary>
        private XR_WinlineControllerData winlineControllerData;
        
        /// <summary>
        /// Typed views of inherited fields made with "as", so each yields null when the field holds
        /// some other type.
        /// </summary>
        private XR_ButtonBar CTButtonBar => buttonBar as XR_ButtonBar;
        private XR_GameLayout XRLayout => layout as XR_GameLayout;
        private XR_Grid CTGrid => grid as XR_Grid;
        private XR_Grid basegameGrid;
        
        [Header("Camera/Canvas")] 
        [SerializeField] private List<Camera> mainGameCameras;
        [SerializeField] private Canvas mainGameUICanvas;
        
        private Coroutine idleBreakerRoutine;
        /// <summary>
        /// Set by the first OnActiveGameDataUpdated and never cleared here. waitUntilGameServer
        /// polls it, so LoadScreenWait holds until then.
        /// </summary>
        private bool gameServerInitialized;
        private WaitUntil waitUntilGameServer;
        /// <summary>
        /// While true, STATE_CHANGED events leave the button bar's enabled state alone.
        /// </summary>
        private bool isGameModeChanging;
        public SkeletonAnimation ReelsBG;
        public AnimationReferenceAsset BaseReelsBGAnimation;

        /// <summary>
        /// Static, so listeners are shared by every instance; raised by OnServerTicketFailed only
        /// in remote input mode.
        /// </summary>
        public static Action OnServerTicketFail;
        public bool IsGoldMode { get; private set; }
        /// <summary>
        /// Also the upper bound used when clamping a ticket's bonusIndex.
        /// </summary>
        public override int BonusCount => 3;

        public event Action OnWin;
        /// <summary>
        /// Line text area: it shows good luck at start, on each play and on each wager change,
        /// shows the way-win amount after a win or a bonus return, and is cleared before a bonus
        /// starts.
        /// </summary>
        public XR_LineInfo lineInfo;
        public Transform BaseGameGridMask;
        /// <summary>
        /// Two placements for the base grid mask: the spin-time pair is applied when a play starts
        /// or a server ticket arrives, and the reveal-time pair when the reveal ends.
        /// </summary>
        public Vector3 BaseGameSpinTimeMaskPos;
        public Vector3 BaseGameSpinTimeMaskScale;
        public Vector3 BaseGameRevealTimeMaskPos;
        public Vector3 BaseGameRevealTimeMaskScale;

        /// <summary>
        /// The wait object is created before base.Awake runs, and the main game starts with its
        /// cameras and canvas on.
        /// </summary>
        protected override void Awake()
        {
            waitUntilGameServer = new WaitUntil(() => gameServerInitialized);
            base.Awake();
            this.SetMainGameRendering(true);
        }
        
        protected override void Start()
        {
            base.Start();
            // The base-game grid is fetched after base.Start and kept; its reveal events and
            // before/after reveal routines are then hooked here.
            basegameGrid = GetGrid<XR_Grid>();
            
            basegameGrid.OnRevealSymbolsInStartedEvent += RevealInStarted;
            basegameGrid.OnRevealFinishedEvent += RevealInEnded;
            basegameGrid.OnRevealSymbolsOutStartedEvent += BasegameGrid_OnRevealSymbolsOutStartedEvent;

            basegameGrid.BeforeRevealInRoutine = this.BaseGrid_BeforeRevealInStarted;
            basegameGrid.AfterRevealInRoutine = this.BaseGrid_AfterRevealInEnded;

            this.OnWagerChangeEvent += OnWagerChanged;
            // ResetWager detaches itself, so only the first load-screen fade resets the wager to
            // zero.
            SceneLoader.OnLoadScreenFadeStartEvent += this.ResetWager;
            
            this.lineInfo.ShowGoodLuck();

            this.OnBonusTransitionOutEnd += this.InvokeOnBonusTransitionInEndEvent;

            // Each bonus turns main-game rendering off at its transition-in point and back on at
            // its transition-out point.
            for(int i=0; i<this.bonuses.Length; i++) {
                this.bonuses[i].OnBonusTransitionInPointReachEvent+=this.OnBonusTransitionInPointReachEvent;
                this.bonuses[i].OnBonusTransitionOutPointReachEvent += this.OnBonusTransitionOutPointReachEvent;
            }
        }

        private void Update()
        {
        }
        
        private void ResetWager()
        {
            this.ChangeWager(0);
            SceneLoader.OnLoadScreenFadeStartEvent -= this.ResetWager;
        }

        public override void OnActiveGameDataUpdated(Guid guid)
        {
            // Only the first update flips the flag, which releases LoadScreenWait; every call
            // still goes on to the base.
            if (!gameServerInitialized)
            {
                gameServerInitialized = true;
            }

            base.OnActiveGameDataUpdated(guid);
        }
        
        private void OnBonusTransitionInPointReachEvent(XR_BonusBase bonus)
        {
            this.SetMainGameRendering(false);
        }

        private void OnBonusTransitionOutPointReachEvent(XR_BonusBase bonus)
        {
            this.SetMainGameRendering(true);
        }

        /// <summary>
        /// Switches every main-game camera, the UI canvas and the canvas's world camera together,
        /// so the base game stops drawing while a bonus is on screen.
        /// </summary>
        private void SetMainGameRendering(bool enable)
        {
            
            foreach (Camera camera in this.mainGameCameras)
            {
                camera.enabled = enable;
            }

            this.mainGameUICanvas.enabled = enable;
            this.mainGameUICanvas.worldCamera.enabled = enable;
        }
        
        /// <summary>
        /// Runs as the grid's before-reveal routine and ends without yielding any wait.
        /// </summary>
        private IEnumerator BaseGrid_BeforeRevealInStarted()
        {
            if (this.currentData != null && (this.currentData as XR_GridData).hasCollectable)
            {
                basegameGrid.slotsList.Where(slot =>
                        this.currentData.collectablesData.coordsList.Any(coord => coord == slot.GetCoords()) &&
                        slot.Symbol != SymbolType.Scatter).ToList();
            }

            yield break;
        }

        /// <summary>
        /// Puts the grid mask into its spin-time placement and turns on each slot symbol's sprite
        /// mask before the base play starts.
        /// </summary>
        public override void PlayLocalGame(int? ticketId = null)
        {
            BaseGameGridMask.localPosition = BaseGameSpinTimeMaskPos;
            BaseGameGridMask.localScale = BaseGameSpinTimeMaskScale;
            foreach (XR_GridSlotBase slot in basegameGrid.slotsList)
            {
               slot.GetSlotSymbol<XR_GridSlotSymbol>().SetSpriteMask(true);
            }
            
            if (this.SelectedInputMode == InputMode.Remote ) {
                basegameGrid.RevealRoutine();
            }
            this.lineInfo.ShowGoodLuck();
            base.PlayLocalGame(ticketId);
        }
        
        private IEnumerator BaseGrid_AfterRevealInEnded()
        {
            yield break;
        }
        
        /// <summary>
        /// Win lines from the last result end as soon as symbols start revealing out.
        /// </summary>
        private void BasegameGrid_OnRevealSymbolsOutStartedEvent()
        {
            this.WinlineController.EndWinlines();
        }

        /// <summary>
        /// A wager change ends any shown win lines and resets the line text to good luck.
        /// </summary>
        private void OnWagerChanged(int obj)
        {
            this.WinlineController.EndWinlines();
            this.lineInfo.ShowGoodLuck();
        }

        /// <summary>
        /// The work happens in RevealInEndedRoutine; the base reveal-end runs from there only when
        /// there is no prize.
        /// </summary>
        public override void RevealInEnded()
        {
            this.StartCoroutine(RevealInEndedRoutine());
        }

        public override void RevealInStarted()
        {
            (grid as XR_Grid).SetFocusedReset();
            base.RevealInStarted();
        }

        /// <summary>
        /// Sets up the winline data and moves the mask to its reveal-time placement. It then picks
        /// a path: a prize with a bonus flag (and bypassBonus off) shows lines, plays the bonus
        /// symbols and starts the bonus; any other prize shows lines with the way-win text and adds
        /// the prize; no prize hands over to the base RevealInEnded.
        /// </summary>
        private IEnumerator RevealInEndedRoutine()
        {
            winlineControllerData.lineMatchPattern = CurrentPaytable.MainLogic.lineMatchPatterns;
            winlineControllerData.bonusTriggering = currentData.IsBonus;
            BaseGameGridMask.localPosition = BaseGameRevealTimeMaskPos;
            BaseGameGridMask.localScale = BaseGameRevealTimeMaskScale;
            if (currentData.totalPrize > 0)
            {
                if (!bypassBonus && currentData.IsBonus)
                {
                    if (currentData.winlinesData != null && currentData.winlinesData.Length > 0)
                    {
                        OnWin?.Invoke();
                        // OnWin fires just before the lines are shown, and only when there are
                        // winline entries.
                        yield return WinlineController.ShowWinlines(basegameGrid.slotsList, currentData.winlinesData, winlineControllerData);
                    }
                    // After a 0.25 s pause the lines end, so the bonus symbol animations play on
                    // their own.
                    yield return WaitForSecondsCustom.Get(.25f);
                    this.WinlineController.EndWinlines();
                    // CraftingMaterial marks that no bonus symbol was found. Every bonus symbol on
                    // the grid animates, but the last one in slot order picks the sound: with
                    // GoodLuck in slot 2 and Capture in slot 7, the Capture sound plays.
                    SymbolType symbolToPlay = SymbolType.CraftingMaterial;
                    for (int i = 0; i < (grid as XR_Grid).slotsList.Count; i++)
                    {
                        XR_GridSlotBase slot = (grid as XR_Grid).slotsList[i];
                        if (bonusTypes.Contains(slot.Symbol))
                        {
                            slot.TriggerAnimation();
                            symbolToPlay = slot.Symbol;
                        }
                    }

                    if (symbolToPlay != SymbolType.CraftingMaterial)
                    {
                        XRLayout.PlaySymbolWinSfx(symbolToPlay);
                    }
                    // A 1 s hold lets the bonus symbol animations show before the line text clears
                    // and the bonus starts.
                    yield return WaitForSecondsCustom.Get(1f);
                    this.lineInfo.ClearLineText();
                    StartBonus();
                    
                }
                else
                {
                    if (currentData.winlinesData != null && currentData.winlinesData.Length > 0)
                    {
                        this.lineInfo.ShowWayWin(currentData.totalPrize);
                        OnWin?.Invoke();
                        yield return WinlineController.ShowWinlines(basegameGrid.slotsList, currentData.winlinesData, winlineControllerData);
                    }
                    // The prize is added even when there are no winline entries; when there are,
                    // it is added after the lines finish.
                    AddToWinOutputs(currentData.totalPrize, true);

                    // With a collectable on the ticket, the win lines are paused and resumed after
                    // a 0.25 s wait.
                    if (currentData.hasCollectable)
                    {
                        yield return WaitForSecondsCustom.Get(.25f);
                        WinlineController.PauseWinlines();
                        WinlineController.ResumeWinlines();
                    }
                }
            }
            else
            {
                base.RevealInEnded();
            }
        }
        /// <summary>
        /// Raises the prize event and pushes the amount to the layout's win output. CashAmount
        /// grows locally only when there is no cabinet integration or input is local; otherwise the
        /// balance is taken from the server ticket.
        /// </summary>
        public override void AddToWinOutputs(int amount, bool isAdditive, int comingFrom = 1, bool skipBigwin = false)
        {
            InvokeOnPrizeWinEvent();
            layout.UpdateWinOutput(amount,isAdditive,true,comingFrom, skipBigwin);
            
            if (!gameTerminal.cabinetIntegration || inputMode == InputMode.Local)
            {      
                CashAmount += amount;
            } 
        }

        public override void EndBonusReturn(bool addToWinOutputs=true)
        {
            // Removing and then re-adding the two transition-out handlers keeps them attached
            // without stacking a second copy when one was already there. The bonus-ended handler
            // is only removed.
            CurrentBonus.OnTransitionOutStartEvent -= InvokeOnBonusTransitionOutStartEvent;
            CurrentBonus.OnTransitionOutEndEvent -= InvokeOnBonusTransitionOutEndEvent;
            CurrentBonus.OnBonusEndedEvent -= EndBonusReturn;
            CurrentBonus.OnTransitionOutStartEvent += InvokeOnBonusTransitionOutStartEvent;
            CurrentBonus.OnTransitionOutEndEvent += InvokeOnBonusTransitionOutEndEvent;
            
            InBonusScene = false;
            // The buttons the bonus held since its transition in come back to the game.
            gameTerminal.hardwareControl.contextExit(com.telbeno.cabinet.context.ControlContext.BonusGame);
            // After leaving the bonus scene, EndBonusSequence finishes the return and is passed
            // addToWinOutputs.
            EndBonusSequence(addToWinOutputs);
        }
        /// <summary>
        /// Handles a server ticket. The raw text becomes the terminal's current ticket and then
        /// grid data, which is clamped, substituted, refined, played on the grid and given a prize
        /// index. Cash is then taken from the second entry of balances, so the array needs at least
        /// two entries.
        /// </summary>
        public override void OnServerTicketArrival(string rawTicket, int[] balances) {
            string myString = rawTicket;
            XR_Grid gridRef = GetGrid<XR_Grid>();
            
            gameTerminal.currentTicket = myString;
            XR_GridData gridData = new XR_GridData(myString, new Vector2Int(1, 1), true, true, true, gridRef.ExpectationSymbols, gridRef.RemovedSymbolsForScatterExpectations, ServerData.GetCurrentPaytable());
            // Clamping keeps bonusIndex within 0 to BonusCount; for example 7 becomes 3 and -1
            // becomes 0.
            gridData.bonusIndex = Mathf.Clamp(gridData.bonusIndex, 0, BonusCount);
            gridData = substituitionManager.ModifyGridData(gridData,gridData.IsBonus);
            RefineGridData(gridData); 
            gridRef.PlayWithData(gridData);
            // Sprite masks and the spin-time mask placement are set here after PlayWithData, the
            // same state PlayLocalGame sets before its play.
            foreach (var slot in basegameGrid.slotsList)
            {
                slot.GetSlotSymbol<XR_GridSlotSymbol>().SetSpriteMask(true);
            }
            BaseGameGridMask.localPosition = BaseGameSpinTimeMaskPos;
            BaseGameGridMask.localScale = BaseGameSpinTimeMaskScale;
            gridRef.OnTicketArrival(gridData);
            AssignPrizeIndex(gridData);

            CashAmount = balances[1];
            
            InvokeOnCashChangeEvent(CashAmount); //Temp overrides balance when received via server.
            // The win output resets to zero and the play start event is raised last, once grid and
            // balance are set.
            layout.UpdateWinOutput(0);
            InvokeOnPlayStartEvent();
        }

        protected override BonusBase GetBonus(int index) => bonuses[index];
        /// <summary>
        /// Chooses the ticket text in order: in local mode, the next ticket of a
        /// LocalTicketController on this object; if that gives nothing, a random sample in local
        /// mode or the dummy ticket otherwise. The text becomes the terminal's current ticket and
        /// then clamped, substituted grid data. The final "as" cast gives null when GRIDDATA is not
        /// a type the data converts to.
        /// </summary>
        protected override GRIDDATA BuildGridData<GRIDDATA>()
        {
            string myString = null;
            if (inputMode == InputMode.Local && TryGetComponent(out LocalTicketController localTicketController))
            {
                myString = localTicketController.GetNextTicket();
                GameTerminal.Instance.currentTicket = myString;
            }

            if (myString == null)
            {
                TextAsset obj;
                if (inputMode == InputMode.Local)
                {
                    Debug.Log("Returned no ticket string, using fallback: [Random Ticket]");
                    // Random.Range with int arguments excludes its upper bound, so the index runs
                    // from 0 to Length - 1.
                    obj = ticketSamples[UnityEngine.Random.Range(0, ticketSamples.Length)];
                }
                else
                {
                    obj = ticketDummy;
                }
                myString = obj.text;
                GameTerminal.Instance.currentTicket = myString;
            }

            XR_GridData gridData = new XR_GridData(myString, new Vector2Int(1, 1), true, true, true,
                grid.ExpectationSymbols, grid.RemovedSymbolsForScatterExpectations, ServerData.GetCurrentPaytable());
            gridData.bonusIndex = Mathf.Clamp(gridData.bonusIndex, 0, BonusCount);
            gridData = substituitionManager.ModifyGridData(gridData,gridData.IsBonus);
            return gridData as GRIDDATA;
        }
        /// <summary>
        /// Builds grid data from the given ticket and plays it at once. Unlike the server and build
        /// paths, it uses the TopSymbolsExpectation and UseScatterExpectation settings and passes
        /// no removed-symbols list.
        /// </summary>
        protected override void GenerateGridData(string ticket)
        {
            Debug.LogError(ticket);
            XR_GridData gridData = new XR_GridData(ticket, new Vector2Int(1, 1), TopSymbolsExpectation, UseScatterExpectation, true, grid.ExpectationSymbols, null, ServerData.GetCurrentPaytable());
            gridData.bonusIndex = Mathf.Clamp(gridData.bonusIndex, 0, BonusCount);
            gridData = substituitionManager.ModifyGridData(gridData,gridData.IsBonus);
            RefineGridData(gridData); 
            grid.PlayWithData(gridData);
            AssignPrizeIndex(gridData);
        }

        /// <summary>
        /// Grades a prize against the current wager. With a wager of 10, a prize up to 40 gives 0,
        /// 41 to 90 gives 1, and anything above 90 gives 2.
        /// </summary>
        public int GetCommemorationLevel(int prize)
        {
            int currWager = CurrentWager;
            if(prize <= currWager*4){
                return 0;
            } else if(prize > currWager*4 && prize <= currWager*9){
                return 1;
            }
            return 2;
        }
        
        public override IEnumerator LoadScreenWait()
        {
            yield return waitUntilGameServer;
        }

        /// <summary>
        /// Symbols that play their trigger animation on a bonus-triggering grid before the bonus
        /// starts.
        /// </summary>
        private readonly HashSet<SymbolType> bonusTypes = new()
        {
            SymbolType.MakeIt,
            SymbolType.GoodLuck,
            SymbolType.Capture,
        };
        /// <summary>
        /// State changes update the button bar and drive autoplay, clicks start plays or open
        /// cash-out, and releases open the operator menu.
        /// </summary>
        public override void OnHardwareControl(com.telbeno.cabinet.context.ControlEvent controlEvent)
        {
            switch (controlEvent.type)
            {
                case com.telbeno.cabinet.context.ControlEventType.STATE_CHANGED:
                    bool gameHasFocus = gameTerminal.hardwareControl.ContextOwner == com.telbeno.cabinet.context.ControlContext.game;
                    // Buttons are enabled only when the bar is not blocked and the game owns the
                    // control context; the play buttons also need play or select to be active.
                    bool enabled = !controlEvent.state.buttonBarBlocked && gameHasFocus;
                    var menusClosedOrTransition = controlEvent.state.playActive || controlEvent.state.selectActive;
                    if (!isGameModeChanging)
                    {
                        buttonBar.SetButtonsEnabled(enabled);
                        ButtonBar.ToggleButtons(enabled && menusClosedOrTransition);   
                    }

                    // Without focus, only the button state is updated and no automatic play
                    // starts.
                    if (!gameHasFocus)
                    {
                        break;
                    }

                    // With autoplay on in the main button bar, each focused state change simulates
                    // another play click.
                    if (MainButtonBar.instance.IsAutoPlayOn)
                    {
                        ButtonBar.ExecutePlaySimulateClick();
                    }
                    if (GameTerminal.Instance.isHacksEnabled && 
                        Singleton<AutoplayTerminal>.Instance != null && 
                        Singleton<AutoplayTerminal>.Instance.Active)
                    {
                        // Autoplay stops here when the jackpot is locked or the select context is
                        // absent from hardware control.
                        if (com.telbeno.cabinet.Cabinet.model.jackpotLocked) { break; }
                        if (!gameTerminal.hardwareControl.containsAny(com.telbeno.cabinet.context.ControlContext.select)) { break; }

                        // When the wager exceeds cash, cash is requested once, through the
                        // terminal with cabinet integration or set on the player otherwise, and no
                        // play starts on this event.
                        if (GetCurrWagerAmount() > CashAmount)
                        {
                            if (GameTerminal.Instance.autoplayCashRequested) { break; }
                            
                            if (GameTerminal.Instance.cabinetIntegration) //Relevant for internal transfer from HW
                            {
                                GameTerminal.Instance.addAutoplayCash(5000);
                            }
                            else
                            {
                                PulltabsPlayer.Instance.SetCashAmount(5000);
                            }
                            break;
                        }
                        
                        // A play is queued only when the buttons are enabled and play or select is
                        // active.
                        if (Singleton<AutoplayTerminal>.Instance != null && enabled && menusClosedOrTransition)
                        {
                            Singleton<AutoplayTerminal>.Instance.ExecuteAutoplayCallback(() =>
                            {
                                logger.PLAYER_DEBUG(GameLogCategory.Logic, "Playing local game");
                                ButtonBar.ExecutePlaySimulateClick();
                            });
                        }
                    }
                    break;
                case com.telbeno.cabinet.context.ControlEventType.BUTTON_CLICK:
                    // Hardware clicks are ignored while the autoplay terminal runs, and also when
                    // the game does not own the control context.
                    if (GameTerminal.Instance.isHacksEnabled && 
                        Singleton<AutoplayTerminal>.Instance != null && 
                        Singleton<AutoplayTerminal>.Instance.Active)
                    {
                        break;
                    }

                    if (gameTerminal.hardwareControl.ContextOwner != com.telbeno.cabinet.context.ControlContext.game) { break; }
                    if (controlEvent.action == com.telbeno.common.model.ButtonAction.TAKE_PRIZE) 
                        gameTerminal.screenController.cashOutScreen.Activate();
                    
                    // Both PLAY and AUTOPLAY start a single play through a simulated click.
                    if (controlEvent.action == com.telbeno.common.model.ButtonAction.PLAY ||
                        controlEvent.action == com.telbeno.common.model.ButtonAction.AUTOPLAY)
                    {
                        ButtonBar.ExecutePlaySimulateClick();
                    }
                    
                    break;
                case com.telbeno.cabinet.context.ControlEventType.BUTTON_RELEASE:
                    if (GameTerminal.Instance.isHacksEnabled && 
                        Singleton<AutoplayTerminal>.Instance != null && 
                        Singleton<AutoplayTerminal>.Instance.Active)
                    {
                        break;
                    }
                    if (gameTerminal.hardwareControl.ContextOwner != com.telbeno.cabinet.context.ControlContext.game) { break; }
                    // Without isHacksEnabled the operator menu always opens on release; with it,
                    // the menu opens only when the autoplay terminal exists and is not active.
                    if (controlEvent.action == com.telbeno.common.model.ButtonAction.OPERATOR_MENU)
                    {
                        if (GameTerminal.Instance.isHacksEnabled)
                        {
                            // case where we use operator menu to trigger orange menu
                            if (Singleton<AutoplayTerminal>.Instance != null &&
                                !Singleton<AutoplayTerminal>.Instance.Active)
                            {
                                logger.PLAYER_INFO(GameLogCategory.Flow, "AutoplayTerminal is not active, trigger operator menu");
                                com.telbeno.cabinet.CabinetHelpers.goToOperatorMenu();
                            }
                        }
                        else // Regular machine
                        {
                            com.telbeno.cabinet.CabinetHelpers.goToOperatorMenu();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Wired to the bonus transition-out end in Start; shows the base ticket's total prize as a
        /// way win.
        /// </summary>
        private void InvokeOnBonusTransitionInEndEvent(BonusBase @base)
        {
            this.lineInfo.ShowWayWin(currentData.totalPrize);
        }
     
        /// <summary>
        /// Ticket failures outside remote mode raise nothing.
        /// </summary>
        public override void OnServerTicketFailed()
        {
            if (SelectedInputMode == InputMode.Remote) OnServerTicketFail?.Invoke();
        }
    }
}
