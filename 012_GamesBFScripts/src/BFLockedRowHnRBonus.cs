/*
 * Runs a hold-and-respin bonus on a grid whose bottom row spins as a separate horizontal reel:
 * locked coin symbols stick to their cells, and an unlock symbol landing in the bottom row opens
 * that column and its collector. Setup resets per-round state, strips SUNJACKPOT symbols and
 * rewrites the server's free plays through ManipulateFreeplays, which merges repeated coin values
 * into an earlier play, drops some plays and records the final board in skippedPlay. The
 * transition-in coroutine starts MainRoutine, which replays each play and feeds new coin prizes
 * into per-column collectors. BangUpRoutine then moves the unlocked columns' collections into the
 * total win, and EndRoutine transitions out. Skip instead jumps to the end state built from
 * skippedPlay and GetFinalValues, so it relies on Setup having run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ScriptsSharedByGames.Utils;
using TMPro;
using _Core._Scripts.Utility;
using Infrastructure;
using System.Linq;
using com.telbeno.cabinet.audio;
using com.telbeno.cabinet.context;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Video;
using Object = UnityEngine.Object;

namespace Games.BF._Scripts
{
    /// <summary>
    /// Collector animators, texts, bang-up start positions, streak renderers and m_GridSlotsByCols
    /// are all indexed by the same column number, so each serialized array must be ordered by
    /// column; collectionTillNow and GetFinalValues are sized for five columns.
    /// </summary>
    public class BFLockedRowHnRBonus : BFBonusBase
    {
        #region  Inspector Variables
        [Header("UI")]
        [SerializeField] private BFInfoPanel infoPanel;
        [SerializeField] private BFPopupValueEagleFishing valuePopup;
        /// <summary>
        /// Paired by index with jackpotTexts; Setup reads jackpotSymbols[i] for every text, so this
        /// list needs at least as many entries as jackpotTexts.
        /// </summary>
        [SerializeField] private List<SymbolType> jackpotSymbols;
        [SerializeField] private List<TextMeshPro> jackpotTexts;
        
        [Header("Transition")]
        [SerializeField] private UIRawImageVideoPlayer transitionVideoPlayer;
        [SerializeField] private VideoClip transtionInClip;
        [SerializeField] private VideoClip transtionOutClip;
        
        [Header("Video Deck Controller")]
        [SerializeField] private BFEagleFishingVideoDeckWindow videoDeckController;
        
        [SerializeField] private CustomAudioClip popupIntroSfx;
        [SerializeField] private CustomAudioClip popupOutroSfx;
        
        [SerializeField] private BFLockedHnRGrid m_Grid;
        /// <summary>
        /// Indexed as [column].Items[row]; MainRoutine uses it to pick the zap animation for a
        /// newly landed coin and to find every slot to unlock when a column opens.
        /// </summary>
        [SerializeField] private List<GridSlotWithZapCol> m_GridSlotsByCols;
        [SerializeField] private Spine.Unity.SkeletonAnimation m_ZapSkeletonAnimation;
        
        /// <summary>
        /// Its paytable prize, looked up in ManipulateFreeplays, is the bonus total that marks a
        /// grand win.
        /// </summary>
        [SerializeField] private SymbolType grandSymbol;
        
        [SerializeField] private GameObject welcomePopupRoot;

        [Header("Others")]
        [SerializeField] private BFSlotsHorizontalSpin m_BFSlotsHorizontalSpin;
        /// <summary>
        /// One renderer per column, lit for columns that open during a play and all at once on a
        /// grand; MainRoutine and EndRoutine switch them off again.
        /// </summary>
        [SerializeField] private SpriteRenderer[] m_StreakSpriteRenderers;
        [SerializeField] private Animator[] m_ColumnCollectorAnimators;
        /// <summary>
        /// Per-column positions where the moving bang-up text starts before it travels to
        /// m_WinTextAnchor.
        /// </summary>
        [SerializeField] private Transform[] m_ColumnCollectorBangupStartPos;
        /// <summary>
        /// Each text shows its column's collectionTillNow total and is blanked once BangUpRoutine
        /// moves that amount away.
        /// </summary>
        [SerializeField] private TextMeshPro[] m_ColumnCollectorTexts;
        [SerializeField] private CustomAudioClip m_BuffaloSymbolWinSfx;
        [SerializeField] private CustomAudioClip m_CollectorIdleSfx;
        [SerializeField] private CustomAudioClip m_CollectorUnlockSfx;
        [SerializeField] private CustomAudioClip m_ReelUnlockSfx;
        [SerializeField] private CustomAudioClip m_CoinToCollectorZapSfx;
        [SerializeField] private CustomAudioClip m_WinCollection;
        [SerializeField] private CustomAudioClip m_LockedCoinLandSfx;
        [SerializeField] private TextMeshProUGUI m_BangUpText;
        [SerializeField] private Transform m_WinTextAnchor;
        [SerializeField] private float m_MoveTextDuration;
        
        /// <summary>
        /// Trigger hashes computed once: Unlock plays on a live unlock, Unlocked is set for open
        /// columns on Skip, and Idle is used in Setup and for locked columns on Skip.
        /// </summary>
        private readonly int m_CollectorUnlockAnimHash = Animator.StringToHash("Unlock");
        private readonly int m_CollectorUnlockedAnimHash = Animator.StringToHash("Unlocked");
        private readonly int m_CollectorIdleAnimHash = Animator.StringToHash("Idle");

        private int m_CurrentWinCash;
        #endregion

        #region Events

        public event Action OnSkipEvent;

        #endregion

        #region Private Fields

        /// <summary>
        /// Running coin prize total per column collector, reset to zeros in Setup; only the entries
        /// of unlocked columns reach the total win in BangUpRoutine.
        /// </summary>
        private int[] collectionTillNow = new int[5];
        private RoutineCancelToken valuePopupDisplayRoutine;
		/// <summary>
		/// These WaitForSeconds instances are created once and reused for every yield instead of
		/// being allocated per wait.
		/// </summary>
		private readonly WaitForSeconds m_WatiForEnoughTimeAfterBangup = new(1f);
        private readonly WaitForSeconds m_WaitLongEnoughToRespin = new(0.25f);
        private readonly WaitForSeconds m_WaitLongEnoughToRegisterCoinLand = new(0.25f);
        private readonly WaitForSeconds m_WaitLongEnoughToPlayStreak = new(0.25f);
        private readonly WaitForSeconds m_WaitLongEnoughToPlayUnlockCollector = new(0.5f);
        private readonly WaitForSeconds m_WaitForOneCoinUnlock = new(0.25f);
        /// <summary>
        /// Column indices in the order they unlocked; MainRoutine diffs it before and after each
        /// play to find new unlocks, and BangUpRoutine pays columns in this order.
        /// </summary>
        private readonly List<int> m_UnlockedCols = new(5);
        private Vector3 m_PunchScaleForCollectorTexts = new(1.1f, 1.1f, 1f);
        /// <summary>
        /// Grid slots that have held a locked coin; CheckGrand treats the grid as full when every
        /// slot is listed here.
        /// </summary>
        private readonly List<BFGridSlot> m_StickiedSymbols = new(15);
        /// <summary>
        /// One flag per collector text, rebuilt in Setup and set in MainRoutine as columns open;
        /// read by IsColumnUnlocked.
        /// </summary>
        private List<bool> UnlockedColumns = new List<bool>();
        #endregion

        #region Properties

        public ReadOnlyCollection<SymbolType> JackpotSymbols => jackpotSymbols.AsReadOnly();
        public List<BFGridSlot> StickiedSymbols => m_StickiedSymbols;
        [SerializeField] private ImageButton m_VideoDeckSkipButton;
        [SerializeField] private List<GameObject> m_VideoDeckObjectsToDisable;
        /// <summary>
        /// Size of the play counter shown by SetPlays; ManipulateFreeplays never drops the last
        /// three plays.
        /// </summary>
        private const int c_TOTALPLAYSCOUNT = 3;
        private int m_CurrentPlayCount;

        #endregion
        
        #region Unity Methods
        
        protected override void Awake()
        {
            base.Awake();
            // The bang-up text stays hidden until BangUpRoutine shows it.
            m_BangUpText.gameObject.SetActive(false);
        }
        
        protected override void Start()
        {
            base.Start();
            // Each handler toggles bonus rendering when the transition video reaches its switch
            // frame; OnDisable removes these same subscriptions.
            OnBonusTransitionInPointReachEvent +=  OnBonusTransitionInPointReach;
            OnBonusTransitionOutPointReachEvent += OnBonusTransitionOutPointReach;
        }

        void OnDisable()
        {
            OnBonusTransitionInPointReachEvent -=  OnBonusTransitionInPointReach;
            OnBonusTransitionOutPointReachEvent -= OnBonusTransitionOutPointReach;
        }

        /// <summary>
        /// Final board used by Skip: the last play's symbols and values with later coin values
        /// folded in, built by ManipulateFreeplays during Setup.
        /// </summary>
        private AbstractGridData skippedPlay;
        
        /// <summary>
        /// Rewrites gridData.freeplaysData in place before playback and builds skippedPlay. For
        /// each locked coin cell, every later play with a positive value on that cell has the value
        /// moved into the coin's own play and is cleared to UNKNOWN with value zero. If
        /// gridData.totalPrize equals the grand prize, later values are instead placed as SPAN_6 in
        /// free cells while any remain. Plays from index 1 up to the fourth-last that neither land
        /// a coin nor newly unlock a column are then removed.
        /// </summary>
        private void ManipulateFreeplays() // We edit paylines 3 symbol limit.
        {

            // A missing paytable element leaves the limit at zero, so a bonus whose total prize is
            // zero then counts as grand.
            var paytable = Singleton<AbstractGameController>.Instance.ServerData.GetCurrentPaytable()
                .GetPaytableElement(grandSymbol, true, 3);
            int paylinesLimit = 0;
            if (paytable != null)
            {
                paylinesLimit = paytable.prize;
            }

            var isGrandTriggered = gridData.totalPrize == paylinesLimit;

            var freePlays = gridData.freeplaysData as BFFreeplaysData;
            // Candidate cells for relocated SPAN_6 values, consumed from the front; on a grand,
            // every cell that holds a locked coin in any play is removed first, so relocated
            // values only go to cells no coin ever uses.
            List<int> remainingSymbolIndices = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14 };
            if (isGrandTriggered)
            {
                // Step 1: Identify rows that cannot have spanning symbols due to existing symbols at those positions
                foreach (var play in freePlays.plays)
                {
                    for (int symbolCounter = 0; symbolCounter < play.symbols.Length; symbolCounter++)
                    {
                        if (remainingSymbolIndices.In(symbolCounter) && 
                            play.symbols[symbolCounter].In(gameController.LockedCoinSymbols))
                        {
                            remainingSymbolIndices.Remove(symbolCounter);
                        }
                    }
                }
            }
            skippedPlay = new AbstractGridData();
            // ToList copies the last play's arrays here, before the merge loop edits the plays, so
            // skippedPlay starts from the unmodified final board.
            var symbols = freePlays.plays.Last().symbols.ToList();
            var symbolValues = freePlays.plays.Last().symbolValues.ToList();
            var emptyPlayIndices = new List<int>();

            // Adds playIdx to emptyPlayIndices unless the play holds a locked coin or has an
            // unlock symbol in a bottom-row cell where the previous play had none. For play 1,
            // prevIdx is 0, so the unlock check is skipped and play 1 is kept only when it holds a
            // coin.
            void CheckZapColumn(AbstractGridData[] playsData, int playIdx)
            {
                foreach (var symbol in playsData[playIdx].symbols)
                {
                    if (symbol.In(gameController.LockedCoinSymbols))
                    {
                        return;
                    }
                }
                var prevIdx = playIdx - 1;
                if (prevIdx > 0)
                {
                    for (int symbolCounter = 0; symbolCounter < m_Grid.Bounds.x; symbolCounter++)
                    {
                        // Index of column symbolCounter in the bottom row; with Bounds of (5, 3),
                        // column 2 maps to 2 + 5 * 2 = 12.
                        var bestPositionSymbolIndex = symbolCounter + m_Grid.Bounds.x * (m_Grid.Bounds.y - 1);
                        if (playsData[prevIdx].symbols[bestPositionSymbolIndex] != gameController.BuffaloUnlockColumnSymbol
                            && playsData[playIdx].symbols[bestPositionSymbolIndex] ==
                            gameController.BuffaloUnlockColumnSymbol)
                        {
                            // Skippin delete previous zapps
                            return;
                        }
                    }
                }
                
                emptyPlayIndices.Add(playIdx);
            }
            
            for (int playCounter = 0; playCounter < freePlays.PlaysCount; playCounter++)
            {
                for (int symbolCounter = 0; symbolCounter < freePlays.plays[playCounter].symbols.Length; symbolCounter++)
                {
                    int slotValue = freePlays.plays[playCounter].symbolValues[symbolCounter];

                    // Only coin cells start a merge; the inner loop then scans every later play at
                    // the same cell.
                    if (freePlays.plays[playCounter].symbols[symbolCounter].In(gameController.LockedCoinSymbols))
                    {
                        // Check each subsequent play to find coins in series
                        for (int i = playCounter + 1; i < freePlays.PlaysCount; i++)
                        {
                            // The test is on the value rather than the symbol, so any later
                            // positive value on this cell is absorbed.
                            if (freePlays.plays[i].symbolValues[symbolCounter] > 0)
                            {
                                // skippedPlay keeps the latest symbol seen on this cell and adds
                                // each later value onto its copied total.
                                symbols[symbolCounter] = freePlays.plays[i].symbols[symbolCounter];
                                symbolValues[symbolCounter] += freePlays.plays[i].symbolValues[symbolCounter];
                                // Aggregate coin values if the same coin type appears in the next play
                                
                                if (isGrandTriggered && remainingSymbolIndices.Count > 0)
                                {
                                    freePlays.plays[playCounter].symbols[remainingSymbolIndices[0]] = SymbolType.SPAN_6;
                                    freePlays.plays[playCounter].symbolValues[remainingSymbolIndices[0]] = freePlays.plays[i].symbolValues[symbolCounter];
                                    freePlays.plays[i].symbolValues[symbolCounter] = 0;
                                    freePlays.plays[i].symbols[symbolCounter] = SymbolType.UNKNOWN;
                                    remainingSymbolIndices.RemoveAt(0);
                                }
                                else
                                {
                                    // Otherwise values accumulate into the coin's own cell: a coin
                                    // of 50 followed by later values 30 and 20 on that cell
                                    // becomes 80, then 100, and both later cells become UNKNOWN
                                    // with zero.
                                    slotValue += freePlays.plays[i].symbolValues[symbolCounter];
                                    freePlays.plays[i].symbolValues[symbolCounter] = 0;
                                    freePlays.plays[i].symbols[symbolCounter] = SymbolType.UNKNOWN;
                                    freePlays.plays[playCounter].symbolValues[symbolCounter] = slotValue;
                                }
                            }
                        }
                    }
                    
                }
            }

            // Play 0 and the last three plays are never checked, so they are always kept.
            for (int playCounter = 1; playCounter < freePlays.PlaysCount - 3; playCounter++)
            {
                CheckZapColumn(freePlays.plays, playCounter);
            }

            // Indices are collected first and removed in one pass, so every CheckZapColumn call
            // compared against the unfiltered neighbouring play; Where keeps the remaining plays
            // in order.
            gridData.freeplaysData.plays = freePlays.plays.Where((value, index) => !emptyPlayIndices.Contains(index)).ToArray();
            skippedPlay.symbolValues = symbolValues.ToArray();
            skippedPlay.symbols = symbols.ToArray();
        }

        /// <summary>
        /// Resets per-round state, then prepares the play data: SUNJACKPOT cells in every play
        /// become UNKNOWN before ManipulateFreeplays runs, and the reels and jackpot texts are set
        /// up from the result.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            m_BangUpText.gameObject.SetActive(false);
            m_UnlockedCols.Clear();
            StickiedSymbols.Clear();
            // playIdx is the field MainRoutine loops on, so it is rewound here for the next round.
            playIdx = 0;

            collectionTillNow  = new int[5];

            // Every collector returns to Idle, and the idle sound plays once per collector.
            foreach (var zapHolder in m_ColumnCollectorAnimators)
            {
                m_CollectorIdleSfx.Play();
                zapHolder.SetTrigger(m_CollectorIdleAnimHash);
            }
            
            UnlockedColumns.Clear();
            // UnlockedColumns gets one false entry per collector text, which sets the valid range
            // for IsColumnUnlocked.
            foreach (var text in m_ColumnCollectorTexts)
            {
                UnlockedColumns.Add(false);
                text.text = PulltabsUtility.FormatCash(0);
                text.transform.localScale = Vector3.one;
            }

            // Remove SUNJACKPOT
            for (var index = 0; index < gridData.freeplaysData.PlaysCount; index++)
            {
                for (int symbolCounter = 0; symbolCounter < gridData.freeplaysData.plays[index].symbols.Length; symbolCounter++)
                {
                    if (gridData.freeplaysData.plays[index].symbols[symbolCounter] == SymbolType.SUNJACKPOT)
                    {
                        gridData.freeplaysData.plays[index].symbols[symbolCounter] = SymbolType.UNKNOWN;
                    }
                }
            }
            
            SkipButton.Disabled = true;
            m_CurrentWinCash = 0;
            m_CurrentPlayCount = 0;
            infoPanel.SkipButton.Disabled = true;
            infoPanel.SetTotalPlays(c_TOTALPLAYSCOUNT);
            SetPlays(m_CurrentPlayCount);
            infoPanel.SetTotalWin(0);
            ManipulateFreeplays();
            
            // The horizontal reel starts from the base grid's bottom row at index x * (y - 1) + i,
            // which is 10 to 14 on a 5 by 3 grid.
            var slotSymbols = new SymbolType[m_Grid.Bounds.x];
            for (int i = 0; i < m_Grid.Bounds.x; i++)
            {
                slotSymbols[i] = gridData.symbols[m_Grid.Bounds.x * (m_Grid.Bounds.y - 1) + i];
            }
            m_BFSlotsHorizontalSpin.Setup(slotSymbols);
            m_Grid.Setup(m_Grid.startingSymbols);

            // Each jackpot text shows its symbol's paytable prize; a missing paytable element
            // leaves that text unchanged.
            for (int counter = 0; counter < jackpotTexts.Count; counter++)
            {
                var paytable = Singleton<AbstractGameController>.Instance.ServerData.GetCurrentPaytable()
                    .GetPaytableElement(jackpotSymbols[counter], true, 3);
                if (paytable != null)
                {
                    jackpotTexts[counter].text = PulltabsUtility.FormatCash(paytable.prize);
                }
            }
        }

        private int playIdx = 0;

        #endregion

        #region Protected Methods

        /// <summary>
        /// Waits until the transition video passes frame 46, the same value as
        /// TRANSITION_IN_FEATURE_SCREEN_FRAME_NUMBER, swaps the base game for the bonus at that
        /// point, and after the clip ends enters the hardware context and starts MainRoutine.
        /// </summary>
        protected override IEnumerator TransitionInRoutineInternal()
        {
            videoDeckController.SetActiveVideoDisplay();
            videoDeckController.SetFreePlays(0, c_TOTALPLAYSCOUNT);
            videoDeckController.SetLevelsBarActive(true);
            m_VideoDeckObjectsToDisable.ForEach(x => x.SetActive(true));
            m_TransitionInSfx.Play();
            transitionVideoPlayer.Play(transtionInClip);
            while (transitionVideoPlayer.VideoPlayer.frame <=  46)
            {
                yield return null;
            }
            //------------ Transition In
            SetBaseGameActiveState(false);
            // OnBonusTransitionInPointReach, subscribed in Start, answers this event by turning
            // bonus rendering on.
            InvokeOnBonusTransitionInPointReach();

            yield return transitionVideoPlayer.waitWhilePlaying;
            GameTerminal.Instance.hardwareControl.contextEnter(ControlContext.SUPERBONE_BONUS, OnHardwareControlEvent);
            StartMainRoutine();
        }
        
        /// <summary>
        /// Mirrors the transition in: past frame 66, the value of
        /// TRANSITION_OUT_FEATURE_SCREEN_FRAME_NUMBER, the base game is shown again and the
        /// out-point event turns bonus rendering off.
        /// </summary>
        protected override IEnumerator TransitionOutRoutineInternal()
        {
            m_TransitionOutSfx.Play();
            transitionVideoPlayer.Play(transtionOutClip);
            while (transitionVideoPlayer.VideoPlayer.frame <=  66)
            {
                yield return null;
            }
            //------------ Transition Out
            SetBaseGameActiveState(true);
            InvokeOnBonusTransitionOutPointReach();

            yield return transitionVideoPlayer.waitWhilePlaying;
        }
        
        private void OnBonusTransitionInPointReach(BFBonusBase bonus)
        {
            SetBonusRendering(true);
        }
        
        private void OnBonusTransitionOutPointReach(BFBonusBase bonus)
        {
            SetBonusRendering(false);
        }


        /// <summary>
        /// Keeps the info panel and the video deck showing the same play count out of
        /// c_TOTALPLAYSCOUNT.
        /// </summary>
        private void SetPlays(int currentPlays)
        {
            infoPanel.SetPlay(currentPlays);
            videoDeckController.SetFreePlays(currentPlays, c_TOTALPLAYSCOUNT);
        }
        
        /// <summary>
        /// Replays plays from index 1, each compared with the play before it. Every iteration spins
        /// the bottom reel, ends early on a full grid, registers coins, pays newly landed coins
        /// into their column collectors, then opens newly unlocked columns.
        /// </summary>
        protected override IEnumerator MainRoutine()
        {
            // Leaves the hardware context that TransitionInRoutineInternal entered.
            GameTerminal.Instance.hardwareControl.contextExit(ControlContext.SUPERBONE_BONUS);
            yield return  YieldInstructionUtility.RequestWaitForSeconds(0.25f);
            welcomePopupRoot.SetActive(false);
            m_ZapSkeletonAnimation.ClearState();
            BFFeederCollector.ResetSunBGVideoLevel();
            // When isSkipped is set during the opening wait, the routine ends here; Skip starts
            // EndRoutine itself.
            if (isSkipped) yield break;
            SkipButton.Disabled = false;

            //All data unlocks handled here.
            var freePlays = gridData.freeplaysData as BFFreeplaysData;
            var plays = freePlays.plays;

            // Local counter shown in the UI: it rises by one each play and drops to zero when a
            // column unlocks or a new coin lands, so three quiet plays in a row show 1, 2, 3.
            var currentPlayCount = 0;
            SetPlays(0);
            var len = m_Grid.Bounds.x * m_Grid.Bounds.y;
            for (  playIdx = 1; playIdx < freePlays.PlaysCount; playIdx++)
            {
                SetPlays(++currentPlayCount);
                var currentPlay = plays[playIdx];
                var prevPlay = plays[playIdx - 1];
                var symbols = currentPlay.symbols;
                // Snapshot taken before this play's unlocks are added, so the diff below holds
                // only columns first unlocked in this play; [1] before and [1, 3] after gives [3].
                var previousUnlocks =  m_UnlockedCols.ToList();
                m_Grid.SetUnlockedRows(m_UnlockedCols);
                var slotSymbols = new SymbolType[m_Grid.Bounds.x];
                int horizCounter = 0;
                // Reads the bottom row, indices len - x to len - 1, as the horizontal reel's stop
                // symbols and records any column whose cell holds the unlock symbol.
                for (var i = len - m_Grid.Bounds.x; i < len; i++)
                {
                    slotSymbols[horizCounter] = currentPlay.symbols[i];
                    if (slotSymbols[horizCounter] == this.gameController.BuffaloUnlockColumnSymbol)
                    {
                        m_UnlockedCols.AddOrUpdate(horizCounter);
                    }
                    horizCounter++;
                }

                var newUnlocks = m_UnlockedCols.ToList();
                newUnlocks.RemoveAll(x => previousUnlocks.Contains(x)); // Find the newly unlocked cols by diff

                m_Grid.PlayWithData(currentPlay);

                // The spin must finish before the grand check and the coin payouts below.
                yield return StartCoroutine(m_BFSlotsHorizontalSpin.StartSpin(slotSymbols));
                m_CurrentPlayCount++;
                yield return m_WaitLongEnoughToRegisterCoinLand;
                // Runs before this play's coins are added to StickiedSymbols, so it reflects slots
                // registered in earlier plays.
                if (CheckGrand())
                {
                    foreach (var sr in m_StreakSpriteRenderers)
                    {
                        sr.enabled = true;
                    }

                    foreach (var c in m_Grid.slotsList)
                    {
                        c.GetSlotSymbol<BFLockedHnRGridSlotSymbol>().TriggerUnlock();
                    }
                    yield return BangUpRoutine();
                    yield return m_WatiForEnoughTimeAfterBangup;
                    // EndRoutine runs as its own coroutine and this one stops, so no further plays
                    // are replayed.
                    StartCoroutine(EndRoutine());
                    yield break;
                }
                
                if (newUnlocks.Count > 0)
                {
                    currentPlayCount = 0;
                    SetPlays(currentPlayCount);
                }

                // Each coin symbol in this play's data plays the landing sound and registers its
                // slot as stuck.
                for (var index = 0; index < symbols.Length; index++)
                {
                    if (symbols[index].In(gameController.LockedCoinSymbols))
                    {
                        m_LockedCoinLandSfx.Play();
                        StickiedSymbols.AddOrUpdate(m_Grid.slotsList[index] as BFGridSlot);
                    }
                }
                
                // A coin counts as newly landed when this cell was not a coin in the previous
                // play; only these pay into a collector, and each one resets the play counter.
                for (int i = 0; i < prevPlay.symbols.Length; i++)
                {
                    if (!prevPlay.symbols[i].In(gameController.LockedCoinSymbols)
                        && symbols[i].In(gameController.LockedCoinSymbols))
                    {
                        currentPlayCount = 0;
                        SetPlays(currentPlayCount);
                        var coords = (m_Grid.slotsList[i] as BFGridSlot)!.GetCoords();
                        var slot =  m_Grid.slotsList[i] as BFGridSlot;
                        // SlotPrize is truncated to an int before it is added to the column total.
                        var prize = (int)slot.SlotPrize;
                        m_CoinToCollectorZapSfx.Play();
                        // Track 0 plays this cell's zap once, then an empty animation is queued to
                        // mix it back out.
                        m_ZapSkeletonAnimation.state.SetAnimation(0, 
                            m_GridSlotsByCols[coords.x].Items[coords.y].ZapAnimation, false);
                        m_ZapSkeletonAnimation.state.AddEmptyAnimation(0, 0f, 0f);
                        yield return m_WaitForOneCoinUnlock;
                        // coords.x is the column: a prize of 40 landing in column 2 after 60 makes
                        // collectionTillNow[2] 100 and punches that collector's text.
                        collectionTillNow[coords.x] += prize;
                        m_ColumnCollectorTexts[coords.x].text = PulltabsUtility.FormatCash(collectionTillNow[coords.x]);
                        m_ColumnCollectorTexts[coords.x].transform.DOPunchScale(m_PunchScaleForCollectorTexts,
                            0.3f);
						m_ZapSkeletonAnimation.ClearState();

                    }
                }


                // Each opened column animates its bottom-reel symbol, lights its streak, sets its
                // UnlockedColumns flag and unlocks every slot listed for it in m_GridSlotsByCols;
                // a skip part-way stops the routine.
                foreach (var newUnlock in newUnlocks)
                {
                    if (isSkipped) yield break;
                    m_BuffaloSymbolWinSfx.Play();
                    m_BFSlotsHorizontalSpin.HorizontalGridSlots[newUnlock].GetSlotSymbol<BFGridSlotSymbol>().TriggerAnimation();
                    m_StreakSpriteRenderers[newUnlock].enabled = true;
                    UnlockedColumns[newUnlock] = true;
                    m_ReelUnlockSfx.Play();
                    foreach (var newUnlockedSlot in m_GridSlotsByCols[newUnlock].Items.Select(x => x.Slot))
                    {
                        newUnlockedSlot.GetSlotSymbol<BFLockedHnRGridSlotSymbol>().TriggerUnlock();
                    }
                }

                if (newUnlocks.Count > 0)
                {
                    // Once any column opens this play, every unlock symbol on the bottom reel
                    // animates again, old ones included.
                    foreach (var slot in m_BFSlotsHorizontalSpin.HorizontalGridSlots)
                    {
                        if (slot.Symbol == this.gameController.BuffaloUnlockColumnSymbol)
                        {
                            slot.GetSlotSymbol<BFGridSlotSymbol>().TriggerAnimation();
                        }
                    }
                }

                if (newUnlocks.Count > 0)
                {
                    yield return m_WaitLongEnoughToPlayStreak;
                }

                // Only collectors of columns that opened this play switch to the Unlock animation.
                newUnlocks.ForEach(x =>
                {
                    m_ColumnCollectorAnimators[x].SetTrigger(m_CollectorUnlockAnimHash);
                });
                if (newUnlocks.Count > 0)
                {
                    m_CollectorUnlockSfx.Play();
                    yield return m_WaitLongEnoughToPlayUnlockCollector;
                    m_CurrentPlayCount = 0;
                }

                // Streaks stay lit only until the end of the play in which they were turned on.
                foreach (var sr in m_StreakSpriteRenderers)
                {
                    sr.enabled = false;
                }
                
                yield return m_WaitLongEnoughToRespin;
                yield return YieldInstructionUtility.RequestWaitForSeconds(0.15f);

                if (currentPlay.totalPrize > 0)
                {
                    m_CurrentWinCash += currentPlay.totalPrize;
                }
            }

            SkipButton.Disabled = true;
            
            yield return BangUpRoutine();

            StartCoroutine(EndRoutine());
        }

        /// <summary>
        /// Pays each unlocked column in unlock order: the column's total moves from its start
        /// position to m_WinTextAnchor, and the total win shows the running sum, so columns 3 then
        /// 0 holding 100 and 40 show 100, then 140. Totals of locked columns are not added here.
        /// </summary>
        protected IEnumerator BangUpRoutine()
        {
            m_BangUpText.gameObject.SetActive(true);
            var collection = 0;
            foreach (var unlock in m_UnlockedCols)
            {
                if (isSkipped) yield break;

                m_BangUpText.text = PulltabsUtility.FormatCash(collectionTillNow[unlock]);
                collection += collectionTillNow[unlock];
                m_BangUpText.transform.position = m_ColumnCollectorBangupStartPos[unlock].transform.position;
                // The collector is blanked once its value starts moving, so the amount appears
                // only on the moving text.
                m_ColumnCollectorTexts[unlock].text = String.Empty;
                yield return m_BangUpText.transform.DOMove(m_WinTextAnchor.position, m_MoveTextDuration).WaitForCompletion();
                m_WinCollection.Play();
                infoPanel.SetTotalWin(collection);
            }
            m_BangUpText.gameObject.SetActive(false);
            yield return m_WatiForEnoughTimeAfterBangup;
        }

        /// <summary>
        /// True only when every grid slot is in StickiedSymbols; an empty slot list also returns
        /// true.
        /// </summary>
        private bool CheckGrand()
        {
            foreach (var slot in m_Grid.slotsList)
            {
                if (!(slot as BFGridSlot).In(StickiedSymbols))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false before any gridData is set; otherwise columnIdx must be within the flags
        /// Setup created, one per collector text.
        /// </summary>
        public bool IsColumnUnlocked(int columnIdx)
        {
            if (gridData == null)
            {
                return false;
            }
            
            return UnlockedColumns[columnIdx];
        }

        /// <summary>
        /// Sums the symbolValues of every play that has them into five column totals by index % 5,
        /// which matches a row-major grid five cells wide; cell 7 adds to column 2.
        /// ManipulateFreeplays moves values rather than duplicating them, so merged values are
        /// counted once.
        /// </summary>
        private int[] GetFinalValues()
        {
            var values = new int[5];
            for (int i = 0; i < gridData.freeplaysData.plays.Length; i++)
            {
                if (gridData.freeplaysData.plays[i].hasSymbolValues)
                {
                    var freeplay = gridData.freeplaysData.plays[i];
                    for (var index = 0; index < freeplay.symbolValues.Length; index++)
                    {
                        values[index % 5] += freeplay.symbolValues[index];
                    }
                }
            }

            return values;
        }
        
        /// <summary>
        /// Shows gridData.totalPrize as the final win whatever the bang-up displayed, then raises
        /// the bonus-ended event, runs the end popup, waits transitionOutDelay and plays the
        /// transition out. Slot prize displays are zeroed only after that transition finishes, and
        /// the bonus scene is deactivated last.
        /// </summary>
        protected override IEnumerator EndRoutine()
        {
            SkipButton.Disabled = true;
            infoPanel.SetTotalWin(gridData.totalPrize);
            
            foreach (var sr in m_StreakSpriteRenderers)
            {
                sr.enabled = false;
            }

            yield return WaitForSecondsCustom.Get(0.5f);
            
            InvokeOnBonusEndedEvent(true);
            
            yield return EndPopupRoutine();
            
            yield return new WaitForSeconds(transitionOutDelay);
            logger.PLAYER_DEBUG(GameLogCategory.BONUS, "Start OUT Transition");
            InvokeOnTransitionOutStartEvent();
            yield return TransitionOutRoutineInternal();
            for (int index = 0; index < m_Grid.slotsList.Count; index++)
            {
                (m_Grid.slotsList[index] as BFGridSlot).ShowPrize(0);
            }
            InvokeOnTransitionOutEndEvent();
            
            bonusParentScene.SetActive(false);
        }
        private const int TRANSITION_IN_FEATURE_SCREEN_FRAME_NUMBER = 46;
        private const int TRANSITION_OUT_FEATURE_SCREEN_FRAME_NUMBER = 66;
        
        /// <summary>
        /// Jumps to the final board: the bottom reel stops on skippedPlay's bottom row, and each
        /// upper cell shows its merged prize. A collector whose column has the unlock symbol in
        /// that row is set to Unlocked with empty text; any other shows Idle with its
        /// GetFinalValues total. EndRoutine then starts.
        /// </summary>
        protected override void Skip()
        {
            m_ZapSkeletonAnimation.ClearState();
            
            SkipButton.Disabled = true;
            base.Skip();
            OnSkipEvent?.Invoke();
            valuePopupDisplayRoutine?.Stop();
            valuePopupDisplayRoutine = null;
            valuePopup.CloseImmediate();
            SetPlays(c_TOTALPLAYSCOUNT);
            var data = skippedPlay;
            var slotSymbols = new SymbolType[m_Grid.Bounds.x];
            {
                int horizCounter = 0;
                for (var i = data.symbols.Length - m_Grid.Bounds.x; i < data.symbols.Length; i++)
                {
                    slotSymbols[horizCounter] = data.symbols[i];
                    horizCounter++;
                } 
            }
            this.m_BFSlotsHorizontalSpin.SkipSpin(slotSymbols);
            // Upper cells only: x * (y - 1) entries, 10 on a 5 by 3 grid, because SkipSpin above
            // already set the bottom row.
            slotSymbols = new SymbolType[m_Grid.Bounds.x * (m_Grid.Bounds.y - 1)];
            for (var i = 0; i < slotSymbols.Length; i++)
            {
                (m_Grid.slotsList[i] as BFGridSlot).ShowPrize(data.symbolValues[i]);
                slotSymbols[i] = data.symbols[i];
            }

            var values = this.GetFinalValues();
            var total = 0;

            for (var i = 0; i < m_ColumnCollectorAnimators.Length; i++)
            {
                // Unlocked state comes from skippedPlay's bottom row, which holds the last play's
                // symbols.
                var unlocked = data.symbols[data.symbols.Length - m_Grid.Bounds.x + i] ==  this.gameController.BuffaloUnlockColumnSymbol;
                m_ColumnCollectorAnimators[i]
                    .SetTrigger(unlocked ? m_CollectorUnlockedAnimHash : m_CollectorIdleAnimHash);
                total += unlocked ? values[i] : 0;
                m_ColumnCollectorTexts[i].text = unlocked ? String.Empty : PulltabsUtility.FormatCash(values[i]);
            }

            m_Grid.SetRevealToEndState(slotSymbols); // If we trigger with this type the animation wont trigger.
            StartCoroutine(EndRoutine());
        }
        
        /// <summary>
        /// Besides the base handling, a PLAY event while an autoplay terminal exists and is active
        /// starts the main routine.
        /// </summary>
        protected override void OnHardwareControlEvent(ControlEvent controlEvent)
        {
            base.OnHardwareControlEvent(controlEvent);
            //if user plays from autoplay terminal
            if (controlEvent.type == ControlEventType.PLAY &&
                AutoplayTerminal.Instance != null && AutoplayTerminal.Instance.Active)
            {
                StartMainRoutine();
            }
        }
        
        #endregion
        
        #region Nested Types

        /// <summary>
        /// One grid cell and the Spine zap animation played when a coin lands in it.
        /// </summary>
        [Serializable]
        protected internal struct GridSlotWithZap
        {
            public BFGridSlot Slot;
            public Spine.Unity.AnimationReferenceAsset  ZapAnimation;
        }
        
        [Serializable]
        protected internal struct GridSlotWithZapCol
        {
            public GridSlotWithZap[] Items;
        }
        #endregion
    }
}
