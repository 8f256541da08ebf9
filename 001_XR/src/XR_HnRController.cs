/*
 * Runs a bonus round on a grid in which prize symbols stick in place while later plays reveal more
 * of them, and then pays out the total. Setup calls ManipulateFreeplays. It uses ProcessBonusData
 * to turn the server's raw play records into shuffled prizes, generated reels, a Bonus/Normal spin
 * order, a map from each bonus cell to its prize, and the chosen Special cells. It then rebuilds
 * the freeplays and the final board from that. MainRoutine runs StartSpins, BangupRoutine and
 * EndRoutine in that order. StartSpins reads the shared maps, such as bonusSymbolToBonusDataMap,
 * specialSymbolRows and specialRowPhase, to decide what each sticky symbol shows and when a
 * Special boosts its row. Skip stops the main routine and jumps to EndRoutine with the saved final
 * board.
 */
using _Core._Scripts.Utility;
using DG.Tweening;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;

namespace XR
{
    /// <summary>
    /// Builds on XR_BonusBase and uses its m_GridData, m_SkipButton, m_EndPopup, isSkipped, prize
    /// and transition members. ManipulateFreeplays must run, through Setup, before MainRoutine,
    /// because nearly every lookup in StartSpins depends on maps that ManipulateFreeplays fills.
    /// </summary>
    public class XR_HnRController : XR_BonusBase
    {
        /// <summary>
        /// Supplies the grid size, stage configs, paylines, symbol set, bonus symbol and spin
        /// counts that ProcessBonusData hands to FakeReelDataGenerator. Columns and Rows fall back
        /// to 5 and 3 only when this is null.
        /// </summary>
        [Header("Configuration")]
        public ReelConfigData config;
        /// <summary>
        /// Replaced by generated data on each ProcessBonusData call. Its Spins are split into
        /// bonusSpinsList and normalSpinsList.
        /// </summary>
        [SerializeField] private ReelData reelData;
        /// <summary>
        /// Ordered Bonus/Normal types for the plays. StartSpins and GetCurrentBonusSpinIndex read
        /// sequence[i] with the same index i as freeplaysData.plays[i].
        /// </summary>
        [SerializeField] private List<SpinType> sequence;

        /// <summary>
        /// Final state of the 15-cell board, with one symbol and one value per cell.
        /// ManipulateFreeplays builds it, ShowJackpotPrizeAfterAnimation overwrites jackpot values
        /// in it, BangupRoutine sums it, and Skip and EndRoutine restore the grid from it.
        /// </summary>
        private AbstractGridData m_LastFreeplaysData;
        [SerializeField] private XR_InfoPanel infoPanel;

        [SerializeField] private XR_HnRGrid m_Grid;
        private bool isSpinFinished = false;
        [SerializeField] private SpinData currentSpin;
        private Coroutine spinCoroutine;

        /// <summary>
        /// Adds, for each bonus spin taken in ManipulateFreeplays, the number of bonus cells in
        /// that spin minus one. Setup does not reset it.
        /// </summary>
        int BonusPlaysUsed = 0;

        /// <summary>
        /// Slots that have stuck during the current run, in the order they landed.
        /// HandleSpecialSymbolTransition removes a Special's slot from this list once the Special
        /// fires.
        /// </summary>
        [SerializeField] private List<XR_GridSlot> stickyCoins;
        [SerializeField] private Sprite coinSprite;
        [SerializeField] private Sprite minSprite;
        [SerializeField] private Sprite minorSprite;
        [SerializeField] private Sprite majorSprite;

        int currentBonusIndex = 0;
        /// <summary>
        /// Play counter shown on the info panel. StartSpins adds one per play after the first, sets
        /// it back to 0 whenever a new sticky symbol lands, and stops once it would exceed 3.
        /// </summary>
        int currentPlays = 0;

        /// <summary>
        /// Video frame numbers. The transition routines poll the video player and swap between base
        /// game and bonus only once the playing frame passes these values.
        /// </summary>
        private const int TRANSITION_IN_FEATURE_SCREEN_FRAME_NUMBER = 46;
        private const int TRANSITION_OUT_FEATURE_SCREEN_FRAME_NUMBER = 60;

        /// <summary>
        /// bangUpTextOffset, moveTextDuration and bangUpText drive the bangup: the text starts at a
        /// slot's prize position plus this offset and moves to WinTextAnchor over moveTextDuration
        /// seconds.
        /// </summary>
        [SerializeField] private Vector3 bangUpTextOffset;
        [SerializeField] private float moveTextDuration;
        [SerializeField] private TextMeshProUGUI bangUpText;

        [SerializeField]
        Transform WinTextAnchor;
        public List<XR_GridSlot> StickyCoins => stickyCoins;
        /// <summary>
        /// Sorting order given to a slot once it sticks, so it draws above the rest. A firing
        /// Special gets FRONT_LAYER_ORDER + 5 so it sits above the stuck coins.
        /// </summary>
        private const int FRONT_LAYER_ORDER = 50;

        private const int DEFAULT_LAYER_ORDER = 10;

        /// <summary>
        /// Pause after a play in which something stuck, and also the first wait inside
        /// HandleSpecialSymbolTransition. Plays with nothing new wait only 0.2 seconds.
        /// </summary>
        [SerializeField] float TriggerAnimationWait = 1.5f;

        [SerializeField] float TrainAnimationWait = 0.75f;

        private int specialSymbolreelIndex = -1;
        private int stopReelForSpecialSymbol = -1;

        /// <summary>
        /// One entry per prize, in shuffled order. Values in bonusSymbolToBonusDataMap index into
        /// this list. ProcessBonusData clears and refills it after choosing Specials and
        /// redistributing coin amounts.
        /// </summary>
        public List<BonusData> bonusDatas = new List<BonusData>();
        SpecialSymbolRule specialSymbolRule;

        /// <summary>
        /// SymbolsToStick decides which revealed symbols lock onto the board. JackpotSymbols splits
        /// those into the second bangup pass, while the rest are paid in the first pass.
        /// </summary>
        public List<SymbolType> SymbolsToStick = new List<SymbolType>();
        public List<SymbolType> JackpotSymbols = new List<SymbolType>();

        /// <summary>
        /// Generated spins split by type. bonusSpinsList order defines the bonus-spin ordinal used
        /// as the first key of bonusSymbolToBonusDataMap.
        /// </summary>
        List<SpinData> bonusSpinsList;
        List<SpinData> normalSpinsList;

        public List<SpecialSpinData> specialSpinDatas = new List<SpecialSpinData>();

        private int Columns => config != null ? config.cols : 5;
        private int Rows => config != null ? config.rows : 3;

        public bool SpecialsShareRow => specialsShareRow;

        /// <summary>
        /// One entry per Special cell found in the bonus spins, built by BuildSpecialSymbolRowInfo.
        /// GetPreBoostType and the single-Special branch of StartSpins read it by row, and
        /// FindSpecialSymbolInSpin reads it by spin.
        /// </summary>
        List<SpecialSymbolRowInfo> specialSymbolRows = new List<SpecialSymbolRowInfo>();
        /// <summary>
        /// Key is (bonus-spin ordinal, grid cell) and value is an index into bonusDatas. The spin
        /// part counts only bonus spins, so the third bonus spin is 2 no matter how many normal
        /// spins come between. Cells beyond the number of prizes get no entry.
        /// </summary>
        Dictionary<(int spinIdx, int gridIdx), int> bonusSymbolToBonusDataMap = new Dictionary<(int spinIdx, int gridIdx), int>();
        /// <summary>
        /// Describes one Special: its row, which bonus spin and cell it landed in, and every bonus
        /// cell in the same row from earlier bonus spins with its prize index. StartSpins boosts
        /// exactly those earlier cells when this Special fires.
        /// </summary>
        private class SpecialSymbolRowInfo
        {
            public int row;
            public int specialSymbolSpinIndex;
            public int specialSymbolGridIndex;
            public List<(int spinIdx, int gridIdx, int bonusDataIdx)> bonusesBeforeSpecial = new List<(int, int, int)>();
        }

        [SerializeField] GameObject MultiplierZap;
        [SerializeField] CustomAudioClip multiplierZapSfx;
        [SerializeField]
        CustomAudioClip multiplierSymbolWin;

        [SerializeField]
        SkeletonAnimation specialTrainAnimation3;
        [SerializeField]
        SkeletonAnimation specialTrainAnimation7;
        [SerializeField]
        SkeletonAnimation specialTrainAnimation13;

        [SerializeField]
        CustomAudioClip multiplierTrainMoving;

        [SerializeField]
        CustomAudioClip winCollectionSfx;

        /// <summary>
        /// Maps a row that holds two Specials to its phase, 1 to 3. StartSpins sets such rows to 1
        /// and raises the phase when each Special fires. Example: a coin worth 400 in that row
        /// shows 100 in phase 1, 200 in phase 2 and 400 in phase 3.
        /// </summary>
        public Dictionary<int, int> specialRowPhase = new Dictionary<int, int>();

        /// <summary>
        /// Set by ProcessBonusData when Condition 2 places two Specials in one row. It switches
        /// StartSpins, GetPreBoostedSymbolInfo and GetCurrentVisualValue from the single-Special
        /// halving rules to the phase rules.
        /// </summary>
        bool specialsShareRow = false;

        /// <summary>
        /// What a bonus cell should show before any Special raises it: a symbol type, which stays
        /// Show_Jackpot for coins, and an amount.
        /// </summary>
        public struct PreBoostedSymbolInfo
        {
            public SymbolType symbolType;
            public int value;
        }

        /// <summary>
        /// Index of the play StartSpins is currently showing. GetCurrentBonusSpinIndex turns it
        /// into a bonus-spin ordinal.
        /// </summary>
        private int currentPlayIndex;

        /// <summary>
        /// Lower tier a bonus cell shows when it landed in a row before that row's Special. Coin
        /// means half value, and Mini or Minor mean one jackpot tier below the cell's real type.
        /// </summary>
        private enum PreBoostType { None, Coin, Mini, Minor }
        private enum SpecialSymbolRule { OnePerRow, TwoPerRow }
        /// <summary>
        /// Amounts for Mini, Minor and Major, read from the current paytable in ProcessBonusData.
        /// The dictionary indexer throws when an entry is missing, so jackpot lookups need
        /// ProcessBonusData to have run first.
        /// </summary>
        Dictionary<BonusType, int> jackpotValues = new Dictionary<BonusType, int>();
        /// <summary>
        /// Besides the base setup, hooks the transition events and makes each slot symbol play its
        /// idle breaker every time its trigger animation ends. The handlers are added once per
        /// component.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();


            OnBonusTransitionInPointReachEvent += OnBonusTransitionInPointReach;
            OnBonusTransitionOutPointReachEvent += OnBonusTransitionOutPointReach;

            for (int i = 0; i < m_Grid.slotsList.Count; i++)
            {
                var _slot = m_Grid.slotsList[i] as XR_GridSlot;

                var slotSymbol = _slot.GetSlotSymbol<XR_GridSlotSymbol>();
                slotSymbol.OnTriggerEndEvent += () =>
                {
                    slotSymbol.PlayIdleBreaker();
                };
            }
        }

        /// <summary>
        /// Resets per-run state before the bonus: all slots focused, sticky list and jackpot
        /// amounts cleared, info panel zeroed with a play limit of 3. It then rebuilds the
        /// freeplays through ManipulateFreeplays and hides the multiplier zap.
        /// </summary>
        public override void Setup()
        {
            m_Grid.slotsList.ForEach(slot => (slot as XR_GridSlot).SetFocused(true, true));
            base.Setup();
            stickyCoins.Clear();
            jackpotValues.Clear();
            currentBonusIndex = 0;
            infoPanel.gameObject.SetActive(true);
            infoPanel.SetTotalWin(0);
            infoPanel.SetCash(0);
            // The limit of 3 matches StartSpins, which stops once the counter would go past 3.
            infoPanel.SetTotalPlays(3);
            currentPlays = 0;
            infoPanel.SetPlay(currentPlays);

            ManipulateFreeplays();
            MultiplierZap.SetActive(false);

        }

        /// <summary>
        /// Rebuilds m_GridData.freeplaysData.plays from generated spins. It first counts prize
        /// records to choose a stage, then calls ProcessBonusData, which fills the spin lists,
        /// sequence, bonusDatas and the cell-to-prize map. Next it builds one grid per sequence
        /// entry, then the final board, then the Special row info.
        /// </summary>
        private void ManipulateFreeplays()
        {

            // Counts only records whose raw "bonus" field is exactly Coin, Mini, Minor or Major.
            // Other records, such as the multiplier record, do not count toward the stage.
            int totalBonusCount = m_GridData.freeplaysData.plays.Count(play =>
            {
                string bonusType = play.gameplayRawData["bonus"].ToString();
                return bonusType == "Coin" || bonusType == "Mini" || bonusType == "Minor" || bonusType == "Major";
            });

            // 2. Find the matching stage config for totalBonusCount
            var stageConfig = config.stageConfigs.FirstOrDefault(s =>
                totalBonusCount >= s.minTotalBonus && totalBonusCount <= s.maxTotalBonus);

            // A count outside every stage's min/max range still gets a stage: the last one in the
            // list.
            if (stageConfig == null)
            {
                Debug.LogWarning("Total bonus count doesn't fit any stage — using last stage as fallback.");
                stageConfig = config.stageConfigs.Last();
            }

            // The stage's maxSpinsWithBonus becomes ProcessBonusData's minGap, the spin distance
            // two single-row Specials must exceed. With 4, Specials in bonus spins 2 and 6 are
            // rejected, while spins 2 and 7 are allowed.
            int maxWithBonus = stageConfig.maxSpinsWithBonus;
            ProcessBonusData(maxWithBonus);

            // Must come after ProcessBonusData, which reads every raw play record for prizes and
            // the multiplier. Truncating first would lose them.
            KeepOnlyFirstFreeplay();

            List<AbstractGridData> plays = new List<AbstractGridData>();

            // Counts bonus spins as they are consumed, in the same order ProcessBonusData walked
            // bonusSpinsList. This keeps it equal to the spin part of the map keys.
            int bonusIdx = 0;
            int bonusSpinIdxInList = 0; // for bonusSpinsList
            int normalSpinIdx = 0;       // for normalSpinsList
            int totalNormalSinceLastBonus = 0; // track any normal spin since last bonus

            // An entry whose list has run out yields no play, so plays can end up shorter than
            // sequence.
            for (int i = 0; i < sequence.Count; i++)
            {
                SpinData currentSpin = null;

                if (sequence[i] == SpinType.Bonus && bonusSpinIdxInList < bonusSpinsList.Count)
                {
                    currentSpin = bonusSpinsList[bonusSpinIdxInList++];
                    BonusPlaysUsed += currentSpin.BonusIndices.Count - 1;
                    totalNormalSinceLastBonus = 0; // reset on bonus
                }
                else if (sequence[i] == SpinType.Normal && normalSpinIdx < normalSpinsList.Count)
                {
                    currentSpin = normalSpinsList[normalSpinIdx++];
                    totalNormalSinceLastBonus++;
                }

                if (currentSpin != null)
                {
                    // Gives each play its own symbol array and a zeroed value array. Later writes
                    // to grid values do not land in the SpinData.
                    var grid = new AbstractGridData
                    {
                        symbols = (SymbolType[])currentSpin.Symbols.Clone(),
                        symbolValues = new int[currentSpin.Symbols.Length]
                    };

                    // Only bonus spins carry prize values. Cells in normal spins keep 0.
                    if (sequence[i] == SpinType.Bonus)
                    {
                        for (int j = 0; j < currentSpin.BonusIndices.Count; j++)
                        {
                            var gridIndex = currentSpin.BonusIndices[j];
                            // A cell gets a value only when it is listed in BonusIndices, lies
                            // inside the grid, and its symbol (already swapped by
                            // ReplaceBonusWithJPs) is one that sticks.
                            if (gridIndex >= 0 && gridIndex < grid.symbols.Length && SymbolsToStick.Contains(grid.symbols[gridIndex]))
                            {
                                if (bonusSymbolToBonusDataMap.TryGetValue((bonusIdx, gridIndex), out var bonusDataIdx) && bonusDataIdx >= 0 && bonusDataIdx < bonusDatas.Count)
                                {
                                    var bonusData = bonusDatas[bonusDataIdx];
                                    // Jackpot cells store 0 here because their amount is written
                                    // later from jackpotValues by ShowJackpotPrizeAfterAnimation.
                                    // Coins and Specials store their prize, which for a Special is
                                    // 0 after redistribution. Example: a Coin prize of 150 stores
                                    // 150, and a Major stores 0.
                                    if (bonusData.Type == BonusType.Mini || bonusData.Type == BonusType.Minor || bonusData.Type == BonusType.Major)
                                        grid.symbolValues[gridIndex] = 0;
                                    else
                                        grid.symbolValues[gridIndex] = bonusData.Value;
                                }
                                else
                                {
                                    Debug.LogWarning($"No BonusData mapping for spin {bonusIdx}, grid {gridIndex}");
                                }
                            }
                        }
                        // Advances only after a bonus spin, matching the bonus-spin ordinal used
                        // when the map was built.
                        bonusIdx++;
                    }

                    plays.Add(grid);
                }
            }

            // Final assignment
            m_GridData.freeplaysData.plays = plays.ToArray();
            // Sized for a 15-cell board, that is 5 columns by 3 rows.
            m_LastFreeplaysData = new AbstractGridData();
            m_LastFreeplaysData.symbols = new SymbolType[15];
            m_LastFreeplaysData.symbolValues = new int[15];
            // Overlays plays in order. A cell that already holds a sticky symbol is never
            // overwritten, so each cell keeps the first sticky symbol it received, while
            // non-sticky cells show the last play. Example: a coin landing in cell 7 in play 2
            // stays there through plays 3 to 5.
            for (int i = 0; i < plays.Count; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    if (!SymbolsToStick.Contains(m_LastFreeplaysData.symbols[j]))
                    {
                        m_LastFreeplaysData.symbols[j] = plays[i].symbols[j];
                        m_LastFreeplaysData.symbolValues[j] = plays[i].symbolValues[j];
                    }
                }
            }
            // Runs after ProcessBonusData, because ReplaceBonusWithJPs has by then turned chosen
            // cells into SymbolType.Special. Those Special cells are what this scan finds.
            BuildSpecialSymbolRowInfo(bonusSpinsList);
        }

        /// <summary>
        /// Scans every bonus spin for Special cells. For each one, it collects the bonus cells in
        /// the same row from all earlier bonus spins, with their prize indices. Cells with no prize
        /// mapping are left out.
        /// </summary>
        private void BuildSpecialSymbolRowInfo(List<SpinData> bonusSpins)
        {
            specialSymbolRows.Clear();
            int columns = Columns;
            for (int spinIndex = 0; spinIndex < bonusSpins.Count; spinIndex++)
            {
                var spin = bonusSpins[spinIndex];
                for (int gridIdx = 0; gridIdx < spin.Symbols.Length; gridIdx++)
                {
                    if (spin.Symbols[gridIdx] == SymbolType.Special)
                    {
                        // Row is the cell index divided by the column count. With 5 columns, cell
                        // 7 is row 1 and cell 12 is row 2.
                        int row = gridIdx / columns;
                        var info = new SpecialSymbolRowInfo
                        {
                            row = row,
                            specialSymbolSpinIndex = spinIndex,
                            specialSymbolGridIndex = gridIdx
                        };

                        // Find all bonuses before this special in this row
                        for (int prevSpinIdx = 0; prevSpinIdx < spinIndex; prevSpinIdx++)
                        {
                            foreach (var prevGridIdx in bonusSpins[prevSpinIdx].BonusIndices)
                            {
                                int prevRow = prevGridIdx / columns;
                                if (prevRow == row)
                                {
                                    if (bonusSymbolToBonusDataMap.TryGetValue((prevSpinIdx, prevGridIdx), out int prevBonusDataIdx))
                                    {
                                        info.bonusesBeforeSpecial.Add((prevSpinIdx, prevGridIdx, prevBonusDataIdx));
                                    }
                                }
                            }
                        }
                        specialSymbolRows.Add(info);
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a bonus cell shows a lower tier before its row's Special fires. That
        /// holds only if the row has a Special entry, this cell's bonus spin is earlier than that
        /// Special's spin, and the cell is listed among that Special's earlier bonuses. Only the
        /// first Special entry for the row is checked, and the row is taken with a width of 5.
        /// </summary>
        private PreBoostType GetPreBoostType(int spinIndex, int gridIndex, int bonusDataIdx)
        {
            int row = gridIndex / 5;

            var special = specialSymbolRows.FirstOrDefault(r => r.row == row);
            if (special != null && spinIndex < special.specialSymbolSpinIndex)
            {
                if (special.bonusesBeforeSpecial.Any(b => b.spinIdx == spinIndex && b.gridIdx == gridIndex))
                {
                    var bonusData = bonusDatas[bonusDataIdx];
                    Debug.Log($"[PreBoost] spin={spinIndex}, grid={gridIndex}, type={bonusData.Type}");

                    // Each case returns one step below the prize's real tier: a Coin maps to Coin
                    // (half value), a Minor to Mini and a Major to Minor. Mini and Special prizes
                    // fall through to None.
                    switch (bonusData.Type)
                    {
                        case BonusType.Coin:
                            return PreBoostType.Coin;
                        case BonusType.Minor:
                            return PreBoostType.Mini;
                        case BonusType.Major:
                            return PreBoostType.Minor;
                    }
                }
            }
            return PreBoostType.None;
        }

        // This returns what the symbol will transform into BEFORE special
        public PreBoostedSymbolInfo GetPreBoostedSymbolInfo(int gridIndex)
        {
            // Spin ordinal comes from currentPlayIndex, so the answer depends on which play
            // StartSpins is on.
            int spinIndex = GetCurrentBonusSpinIndex();
            int row = gridIndex / Columns;

            PreBoostedSymbolInfo result = new PreBoostedSymbolInfo
            {
                symbolType = SymbolType.Show_Jackpot,
                value = 0
            };

            // Try to find which bonus data this symbol corresponds to
            if (!bonusSymbolToBonusDataMap.TryGetValue((spinIndex, gridIndex), out int bonusDataIdx))
            {
                return result;
            }

            if (bonusDataIdx < 0 || bonusDataIdx >= bonusDatas.Count)
            {
                return result;
            }

            BonusData originalBonusData = bonusDatas[bonusDataIdx];

            // In a row with two Specials the phase decides the result, and the pre-boost rules are
            // not used.
            if (specialsShareRow && specialRowPhase.ContainsKey(row))
            {
                int phase = specialRowPhase[row];
                return GetPhaseBasedSymbolInfo(originalBonusData, phase);
            }

            PreBoostType preBoostType = GetPreBoostType(spinIndex, gridIndex, bonusDataIdx);

            switch (preBoostType)
            {
                case PreBoostType.Coin:
                    // A coin landing before its row's Special shows half its prize, for example
                    // 300 as 150. ProcessBonusData's even-value check keeps this division exact.
                    result.value = originalBonusData.Value / 2;
                    break;
                case PreBoostType.Mini:
                    result.symbolType = SymbolType.Mini;
                    result.value = 0;
                    break;
                case PreBoostType.Minor:
                    result.symbolType = SymbolType.Minor;
                    result.value = 0;
                    break;

                case PreBoostType.None:
                default:
                    // With no pre-boost, a coin shows half its prize when a Special lands in this
                    // same row in this same bonus spin. Otherwise it shows its full prize.
                    int specialRow = FindSpecialSymbolInSpin(spinIndex);
                    if (specialRow != -1 && row == specialRow)
                    {
                        result.value = originalBonusData.Value / 2;
                    }
                    else
                    {
                        result.value = originalBonusData.Value;
                    }

                    break;
            }
            return result;
        }

        /// <summary>
        /// Phase rules for rows with two Specials. Coins show a quarter, a half, then all of their
        /// prize: 400 shows 100, 200, then 400. Jackpots climb one tier per phase: a Major shows
        /// Mini, then Minor, then Major. A Mini sits at Mini in phase 1 and a Minor stays Minor
        /// until phase 3. The amounts are integer divisions, which is why Condition 2 requires coin
        /// values divisible by 4.
        /// </summary>
        private PreBoostedSymbolInfo GetPhaseBasedSymbolInfo(BonusData bonusData, int phase)
        {
            var result = new PreBoostedSymbolInfo
            {
                symbolType = SymbolType.Show_Jackpot,
                value = 0
            };

            switch (bonusData.Type)
            {
                case BonusType.Coin:
                    // Phase 1: 1/4, Phase 2: 1/2, Phase 3: Full value
                    if (phase == 1)
                        result.value = bonusData.Value / 4;
                    else if (phase == 2)
                        result.value = bonusData.Value / 2;
                    else
                        result.value = bonusData.Value;
                    break;

                case BonusType.Major:
                    // Phase 1: Mini, Phase 2: Minor, Phase 3: Major
                    if (phase == 1)
                        result.symbolType = SymbolType.Mini;
                    else if (phase == 2)
                        result.symbolType = SymbolType.Minor;
                    else
                        result.symbolType = SymbolType.Major;
                    break;

                case BonusType.Mini:
                    // Phase 2: Minor, Phase 3: Major
                    if (phase == 2)
                        result.symbolType = SymbolType.Minor;
                    else if (phase == 3)
                        result.symbolType = SymbolType.Major;
                    else
                        result.symbolType = SymbolType.Mini;
                    break;

                case BonusType.Minor:
                    // Phase 3: Major
                    if (phase == 3)
                        result.symbolType = SymbolType.Major;
                    else
                        result.symbolType = SymbolType.Minor;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Plays the bonus after the transition: hardware context exit, short pause, skip enabled,
        /// all spins, then bangup and end. The field is cleared only when this runs to the end;
        /// Skip stops it before that.
        /// </summary>
        protected override IEnumerator MainRoutine()
        {
            // Counterpart of the contextEnter call made at the end of TransitionInRoutineInternal.
            GameTerminal.Instance.hardwareControl.contextExit(com.telbeno.cabinet.context.ControlContext.HNR);
            yield return YieldInstructionUtility.RequestWaitForSeconds(0.25f, true, false);
            // Skip is allowed only during the spins. BangupRoutine disables it again.
            m_SkipButton.Disabled = false;

            yield return StartSpins();

            yield return new WaitForSeconds(0.25f);

            yield return BangupRoutine();
            yield return EndRoutine();
            bonusMainCoroutine = null;
        }
        /// <summary>
        /// Plays each freeplay on the grid, then walks the revealed cells in index order. A Special
        /// fires its transition and boosts coins in its row. Any other new sticky symbol is locked
        /// and drawn with its pre-boost or phase value. The play counter resets on each new sticky
        /// symbol, and the routine ends early once three plays in a row add nothing.
        /// </summary>
        private IEnumerator StartSpins()
        {
            bool spinning = false;
            // Track coins to stick (slot only, for movement tracking)
            stickyCoins.Clear();
            // The grid's reveal-ended event clears spinning, and WaitUntil further down polls that
            // flag to know when a play has finished revealing.
            m_Grid.OnRevealSymbolsInEndedEvent -= () => spinning = false;
            m_Grid.OnRevealSymbolsInEndedEvent += () => spinning = false;

            spinning = true;

            int columns = Columns;
            int bonusSpinIndex = 0;
            specialRowPhase.Clear();
            // Every row with exactly two Special entries starts at phase 1 before any play.
            if (specialsShareRow)
            {
                foreach (var info in specialSymbolRows.GroupBy(r => r.row).Where(g => g.Count() == 2).Select(g => g.Key))
                {
                    specialRowPhase[info] = 1;
                }
            }

            for (int i = 0; i < m_GridData.freeplaysData.PlaysCount; i++)
            {
                currentPlayIndex = i;
                // The first play does not count. Each later play adds one, and a counter past 3
                // ends the spins. Example: plays with nothing new take the counter 1, 2, 3, and
                // the next play stops the routine before it is shown.
                if (i > 0)
                {
                    currentPlays += 1;
                    if (currentPlays > 3)
                        yield break;
                    infoPanel.SetPlay(currentPlays);
                }
                // Starts the play, then waits until the reveal-ended handler sets spinning back to
                // false.
                m_Grid.PlayWithData(m_GridData.freeplaysData.plays[i]);
                spinning = true;
                yield return new WaitUntil(() => !spinning);

                // Takes a game recall snapshot after each reveal, tagged with the current play
                // counter.
                Singleton<AbstractGameController>.Instance.TakeGameRecall($"Reveal Ended{currentPlays}", 0f);

                bool hasTriggered = false;
                var triggeredCoinsThisPlay = new List<(XR_GridSlot slot, int bonusDataIdx)>();
                int specialSymbolRow = -1;
                int specialSymbolGridIdx = -1;

                // Finds the first Special on the revealed board, scanning by index. Its row later
                // decides which coins in this play show half value.
                for (int gridIdx = 0; gridIdx < m_Grid.slotsList.Count; gridIdx++)
                {
                    if ((m_Grid.slotsList[gridIdx] as XR_GridSlot).Symbol == SymbolType.Special)
                    {
                        specialSymbolRow = gridIdx / columns;
                        specialSymbolGridIdx = gridIdx;
                        break;
                    }
                }

                // Second pass over the board in index order. A Special is handled when reached, so
                // coins at lower indices in the same play are processed before it and coins at
                // higher indices after it.
                for (int gridIdx = 0; gridIdx < m_Grid.slotsList.Count; gridIdx++)
                {
                    var slot = m_Grid.slotsList[gridIdx] as XR_GridSlot;
                    int row = gridIdx / columns;

                    // A Special never joins stickyCoins here. It plays its transition and boosts
                    // its row, and the continue skips the sticky branch below.
                    if (slot.Symbol == SymbolType.Special)
                    {
                        // Passes the index of the first Special found on this board. That index
                        // picks the row animation in PlaySpecialTrainAnimation.
                        yield return HandleSpecialSymbolTransition(slot, specialSymbolGridIdx);

                        // Rows with two specials: advance the row phase and upgrade every sticky coin in it
                        if (specialsShareRow && specialRowPhase.ContainsKey(row))
                        {
                            // Phase goes up one per Special fired in the row and is capped at 3.
                            specialRowPhase[row] = Math.Min(3, specialRowPhase[row] + 1);
                            int phase = specialRowPhase[row];

                            for (int coinIdx = 0; coinIdx < stickyCoins.Count; coinIdx++)
                            {
                                var coinSlot = stickyCoins[coinIdx];
                                // Only sticky symbols in the Special's row are upgraded.
                                if (m_Grid.slotsList.IndexOf(coinSlot) / columns != row)
                                    continue;

                                int coinGridIdx = m_Grid.slotsList.IndexOf(coinSlot);
                                bool foundBonusData = false;
                                // Looks back through bonus spins 0 to the current one for the spin
                                // in which this cell got its prize. A cell sticks only once, so
                                // the first mapping found is its prize.
                                for (int spinIdx = 0; spinIdx <= bonusSpinIndex; spinIdx++)
                                {
                                    if (!bonusSymbolToBonusDataMap.TryGetValue((spinIdx, coinGridIdx), out int coinBonusDataIdx))
                                        continue;

                                    var coinBonusData = bonusDatas[coinBonusDataIdx];
                                    MultiplierZap.SetActive(true);
                                    multiplierZapSfx.Play();
                                    MultiplierZap.transform.position = slot.transform.position;
                                    yield return MultiplierZap.transform.DOMove(coinSlot.transform.position, 0.5f).WaitForCompletion();
                                    MultiplierZap.SetActive(false);

                                    // Coin-faced cells replay their trigger animation and then
                                    // show the phase fraction of their prize. Jackpot cells switch
                                    // tier through SetSlotVisualForCondition2 and then show their
                                    // jackpot amount.
                                    if (coinSlot.Symbol == SymbolType.Show_Jackpot)
                                    {
                                        coinSlot.TriggerAnimation();
                                        yield return YieldInstructionUtility.RequestWaitForSeconds(1.2f, true, false);
                                        // Example: a coin prize of 400 shows 100 in phase 1, 200
                                        // in phase 2 and 400 in phase 3.
                                        if (phase == 1)
                                            coinSlot.ShowPrize(coinBonusData.Value / 4, false);
                                        else if (phase == 2)
                                            coinSlot.ShowPrize(coinBonusData.Value / 2, false);
                                        else
                                            coinSlot.ShowPrize(coinBonusData.Value, false);
                                    }
                                    else
                                    {
                                        SetSlotVisualForCondition2(coinSlot, coinBonusData, phase);
                                        yield return YieldInstructionUtility.RequestWaitForSeconds(0.8f, true, false);
                                        ShowJackpotPrizeAfterAnimation(coinSlot, coinBonusData);
                                    }

                                    foundBonusData = true;
                                    break;
                                }

                                if (!foundBonusData)
                                {
                                    Debug.LogWarning($"[PhaseUpdate] Could not find BonusData for sticky slot at grid {coinGridIdx} in any spin up to {bonusSpinIndex}");
                                }
                            }
                        }

                        // Single special per row: boost the coins collected before it in its row
                        if (!specialsShareRow)
                        {
                            // Row info for the first Special in this play's row. Its earlier
                            // bonuses are the cells that were shown at a lower tier and are now
                            // raised to their real prize.
                            var specialInfo = specialSymbolRows.FirstOrDefault(r => r.row == specialSymbolRow);
                            if (specialInfo != null)
                            {
                                foreach (var boosted in specialInfo.bonusesBeforeSpecial)
                                {
                                    // Finds the sticky slot at that cell. An earlier bonus with no
                                    // slot in stickyCoins is skipped.
                                    var coinSlot = stickyCoins.FirstOrDefault(s => m_Grid.slotsList.IndexOf(s) == boosted.gridIdx);
                                    if (coinSlot == null)
                                        continue;

                                    var coinBonusData = bonusDatas[boosted.bonusDataIdx];
                                    if (!coinSlot.GetSpriteRenderer())
                                    {
                                        Debug.LogError("SpriteRenderer is null on slot!");
                                        continue;
                                    }

                                    MultiplierZap.SetActive(true);
                                    MultiplierZap.transform.position = slot.transform.position;
                                    multiplierZapSfx.Play();
                                    yield return MultiplierZap.transform.DOMove(coinSlot.transform.position, 0.5f).WaitForCompletion();
                                    MultiplierZap.SetActive(false);

                                    // A coin-faced cell goes back to its full prize, for example
                                    // from 150 to 300. A jackpot cell gets its real type and,
                                    // after the animation, its real jackpot amount.
                                    if (coinSlot.Symbol == SymbolType.Show_Jackpot)
                                    {
                                        coinSlot.TriggerAnimation();
                                        yield return YieldInstructionUtility.RequestWaitForSeconds(1.2f, true, false);
                                        SetSlotVisual(coinSlot, BonusType.Coin, coinBonusData.Value);
                                    }
                                    else
                                    {
                                        SetSlotVisual(coinSlot, coinBonusData.Type, coinBonusData.Value);
                                        coinSlot.SlotSymbol.TriggerAnimation();
                                        yield return YieldInstructionUtility.RequestWaitForSeconds(0.8f, true, false);
                                        ShowJackpotPrizeAfterAnimation(coinSlot, coinBonusData);
                                    }
                                }
                            }
                        }
                        // Keeps a Special from being treated as a newly stuck symbol.
                        continue;
                    }
                    else if (SymbolsToStick.Contains(slot.Symbol) && !stickyCoins.Contains(slot))
                    {
                        stickyCoins.Add(slot);
                        // Snapshot tagged with the running count of stuck symbols.
                        Singleton<AbstractGameController>.Instance.TakeGameRecall($"Coin Collected {stickyCoins.Count}", 0f);

                        slot.SetSortingOrder(FRONT_LAYER_ORDER);

                        if (slot.Symbol == SymbolType.Special)
                        {
                            slot.SlotSymbol.SetSortingOrder(FRONT_LAYER_ORDER + 5);
                        }

                        // Stuck slots are drawn at full colour and in front, apart from the rest
                        // of the board.
                        slot.SetSlotColor(Color.white);

                        // Any new sticky symbol resets the counter, which gives the player fresh
                        // plays.
                        currentPlays = 0;
                        infoPanel.SetPlay(currentPlays);

                        hasTriggered = true;

                        // bonusSpinIndex equals the number of bonus spins already shown, which is
                        // the same ordinal used as the map key. A sticky symbol without a mapping
                        // keeps whatever the grid set and gets no prize display.
                        if (bonusSymbolToBonusDataMap.TryGetValue((bonusSpinIndex, gridIdx), out int bonusDataIdx))
                        {
                            BonusData bonusData = bonusDatas[bonusDataIdx];
                            PreBoostType preBoostType = GetPreBoostType(bonusSpinIndex, gridIdx, bonusDataIdx);

                            // A slot without a sprite renderer skips the rest of this branch,
                            // including its trigger animation.
                            if (!slot.GetSpriteRenderer())
                            {
                                Debug.LogError("SpriteRenderer is null on slot!");
                                continue;
                            }

                            // --- Handle rows where specialsShareRow == true ---
                            if (specialsShareRow && specialRowPhase.ContainsKey(row))
                            {
                                // All symbols in this row follow the global phase, ignore pre-boost.
                                int phase = specialRowPhase[row];
                                // Example: in phase 2 a coin of 400 shows 200 and a Major shows as
                                // Minor.
                                SetSlotVisualForCondition2(slot, bonusData, phase);
                            }
                            else if (specialSymbolRow != -1 && (gridIdx / columns == specialSymbolRow))
                            {
                                // Existing logic for single special per row (specialsShareRow == false)
                                SetSlotVisual(slot, BonusType.Coin, bonusData.Value / 2);
                                // In the row of this play's Special, any prize type is drawn as a
                                // coin at half its prize, for example 300 as 150.
                                triggeredCoinsThisPlay.Add((slot, bonusDataIdx));
                            }
                            else
                            {
                                // Outside a Special row the pre-boost decides: a coin at half
                                // value, a Major as Minor, a Minor as Mini, and anything else as
                                // its real type and value.
                                switch (preBoostType)
                                {
                                    case PreBoostType.Coin:
                                        SetSlotVisual(slot, BonusType.Coin, bonusData.Value / 2);
                                        break;
                                    case PreBoostType.Mini:
                                        SetSlotVisual(slot, BonusType.Mini, 0);
                                        break;
                                    case PreBoostType.Minor:
                                        SetSlotVisual(slot, BonusType.Minor, 0);
                                        break;
                                    default:
                                        SetSlotVisual(slot, bonusData.Type, bonusData.Value);
                                        break;
                                }
                            }
                        }

                        // After the trigger animation and a 0.8 second wait, jackpot cells show
                        // their amount. ShowJackpotPrizeAfterAnimation leaves coins untouched.
                        slot.TriggerAnimation();
                        if (bonusSymbolToBonusDataMap.TryGetValue((bonusSpinIndex, gridIdx), out int bonusDataIdxx))
                        {
                            var bonusDataa = bonusDatas[bonusDataIdxx];
                            yield return YieldInstructionUtility.RequestWaitForSeconds(0.8f, true, false);
                            ShowJackpotPrizeAfterAnimation(slot, bonusDataa);
                        }
                    }
                }

                // Advances after the whole board is handled, so every lookup during this play used
                // this play's bonus-spin ordinal.
                if (sequence[i] == SpinType.Bonus)
                {
                    bonusSpinIndex++;
                }

                // A longer pause when something stuck lets the trigger animations finish.
                if (hasTriggered)
                {
                    yield return YieldInstructionUtility.RequestWaitForSeconds(TriggerAnimationWait, true, false);
                }
                else
                {
                    yield return YieldInstructionUtility.RequestWaitForSeconds(0.2f, true, false);
                }
            }
        }

        /// <summary>
        /// Draws a cell in a two-Special row for the given phase. Coins show a quarter, a half or
        /// the whole prize. Jackpots change symbol per GetPhaseBasedSymbolInfo's tiers and call
        /// ShowPrize with 0 and true. Every case then plays the symbol's trigger animation.
        /// </summary>
        private void SetSlotVisualForCondition2(XR_GridSlot slot, BonusData bonusData, int phase)
        {
            switch (bonusData.Type)
            {
                case BonusType.Coin:
                    // Phase 1: 1/4, phase 2: 1/2, phase 3: full
                    if (phase == 1)
                        slot.ShowPrize(bonusData.Value / 4, false);
                    else if (phase == 2)
                        slot.ShowPrize(bonusData.Value / 2, false);
                    else
                        slot.ShowPrize(bonusData.Value, false);
                    break;
                case BonusType.Major:
                    if (phase == 1)
                        slot.SetSymbol(SymbolType.Mini);
                    else if (phase == 2)
                        slot.SetSymbol(SymbolType.Minor);
                    else
                        slot.SetSymbol(SymbolType.Major);
                    // Don't show prize until after animation
                    slot.ShowPrize(0, true);
                    break;
                case BonusType.Mini:
                    if (phase == 2)
                        slot.SetSymbol(SymbolType.Minor);
                    else if (phase == 3)
                        slot.SetSymbol(SymbolType.Major);
                    else
                        slot.SetSymbol(SymbolType.Mini);
                    slot.ShowPrize(0, true);
                    break;
                case BonusType.Minor:
                    if (phase == 3)
                        slot.SetSymbol(SymbolType.Major);
                    else
                        slot.SetSymbol(SymbolType.Minor);
                    slot.ShowPrize(0, true);
                    break;
                default:
                    slot.ShowPrize(0, true);
                    break;
            }
            // Play spawn/transform animation as well
            slot.SlotSymbol.TriggerAnimation();
        }

        /// <summary>
        /// Plays the row's train animation named after the column. Cell 7 is column 2, so it plays
        /// "win3" on the second row's animation. Indices outside 0 to 14, or a missing animation
        /// object, play nothing and return at once.
        /// </summary>
        private IEnumerator PlaySpecialTrainAnimation(int slotIndex)
        {
            // Train animation per column (slotIndex column)
            string animationName = "win" + ((slotIndex % 5) + 1).ToString(); // "win1", "win2", ..., "win5"

            // Determine which train animation object to use
            if (slotIndex >= 0 && slotIndex < 5 && specialTrainAnimation3 != null)
            {
                yield return PlayAndResetSpineAnimation(specialTrainAnimation3, animationName);
            }
            else if (slotIndex >= 5 && slotIndex < 10 && specialTrainAnimation7 != null)
            {
                yield return PlayAndResetSpineAnimation(specialTrainAnimation7, animationName);
            }
            else if (slotIndex >= 10 && slotIndex < 15 && specialTrainAnimation13 != null)
            {
                yield return PlayAndResetSpineAnimation(specialTrainAnimation13, animationName);
            }
        }

        /// <summary>
        /// Resets the Spine state, shows the object, plays the named animation once, waits its
        /// length, then empties the track and hides the object. When the skeleton has no animation
        /// by that name, it waits 1 second instead. A null component or skeleton returns
        /// immediately.
        /// </summary>
        private IEnumerator PlayAndResetSpineAnimation(SkeletonAnimation anim, string animationName)
        {
            if (anim == null || anim.Skeleton == null)
                yield break;

            anim.ClearState();
            // The track is emptied both before and after activation so nothing from a previous
            // play shows when the object appears.
            anim.AnimationState.SetEmptyAnimation(0, 0f);
            anim.gameObject.SetActive(true);
            anim.AnimationState.SetEmptyAnimation(0, 0f);

            anim.AnimationState.SetAnimation(0, animationName, false);

            var track = anim.Skeleton.Data.FindAnimation(animationName);
            if (track != null)
            {
                yield return new WaitForSeconds(track.Duration);
            }
            else
            {
                yield return new WaitForSeconds(1f);
            }
            anim.AnimationState.SetEmptyAnimation(0, 0f);
            anim.gameObject.SetActive(false);

        }


        /// <summary>
        /// Draws a cell as a given prize type. Coins call ShowPrize with the given value and false.
        /// Mini, Minor and Major set their jackpot symbol and call ShowPrize with 0 and true. Any
        /// other type only calls ShowPrize with 0 and true.
        /// </summary>
        private void SetSlotVisual(XR_GridSlot slot, BonusType type, int value)
        {
            switch (type)
            {
                case BonusType.Coin:
                    slot.ShowPrize(value, false);
                    break;
                case BonusType.Mini:
                    slot.SetSymbol(SymbolType.Mini);
                    slot.ShowPrize(0, true);
                    break;
                case BonusType.Minor:
                    slot.SetSymbol(SymbolType.Minor);
                    slot.ShowPrize(0, true);
                    break;
                case BonusType.Major:
                    slot.SetSymbol(SymbolType.Major);
                    slot.ShowPrize(0, true);
                    break;
                default:
                    slot.ShowPrize(0, true);
                    break;
            }
        }
        /// <summary>
        /// Builds the prize list and the spin layout for the round. It reads prizes and an optional
        /// multiplier from the raw plays, shuffles them, generates reels and a Bonus/Normal
        /// sequence, and maps each bonus cell to a prize. It then picks up to two Special cells,
        /// either two in one row (Condition 2) or one per row (Condition 1). Finally it spreads
        /// coin totals so every boosted row divides evenly, and swaps symbols for jackpots and
        /// Specials. minGap is the spin distance Condition 1 Specials must exceed.
        /// </summary>
        public void ProcessBonusData(int minGap)
        {
            bonusDatas.Clear();

            int multiplier = 1;
            // The first record whose bonus reads "Multipler", compared case-insensitively, sets
            // the multiplier from its prize. Without such a record the multiplier stays 1.
            // int.Parse throws if the prize text is not an integer.
            foreach (var row in m_GridData.freeplaysData.plays)
            {
                if (row.gameplayRawData["bonus"].ToString().Equals("Multipler", StringComparison.OrdinalIgnoreCase))
                {
                    multiplier = int.Parse(row.gameplayRawData["prize"].ToString());
                    break;
                }
            }

            // --- 1. Pull Bonus Data from m_GridData ---
            List<BonusData> loadedBonusDatas = new List<BonusData>();
            // Only the four prize kinds, matched case-sensitively, add an entry. Only coins are
            // multiplied: a coin of 50 with multiplier 3 becomes 150, while jackpot prizes keep
            // their raw value.
            foreach (var row in m_GridData.freeplaysData.plays)
            {
                string bonus = row.gameplayRawData["bonus"].ToString();
                int prize = int.Parse(row.gameplayRawData["prize"].ToString());

                switch (bonus)
                {
                    case "Coin":
                        prize = prize * multiplier;
                        loadedBonusDatas.Add(new BonusData(BonusType.Coin, prize));
                        break;
                    case "Mini":
                        loadedBonusDatas.Add(new BonusData(BonusType.Mini, prize));
                        break;
                    case "Minor":
                        loadedBonusDatas.Add(new BonusData(BonusType.Minor, prize));
                        break;
                    case "Major":
                        loadedBonusDatas.Add(new BonusData(BonusType.Major, prize));
                        break;
                }
            }

            SymbolType[] winSymbols = new SymbolType[]
                    {
                        SymbolType.Jackpot_Mini,
                        SymbolType.Jackpot_Minor,
                        SymbolType.Jackpot_Major,
                        SymbolType.Jackpot_Special,
                    };

            // Jackpot amounts come from the current paytable entries for the three jackpot win
            // symbols with a count of 3.
            var paytableData = Singleton<AbstractGameController>.Instance.ServerData.GetCurrentPaytable();

            jackpotValues.Clear();
            jackpotValues[BonusType.Mini] = paytableData.GetPaytableElement(winSymbols[0], true, 3).prize;
            jackpotValues[BonusType.Minor] = paytableData.GetPaytableElement(winSymbols[1], true, 3).prize;
            jackpotValues[BonusType.Major] = paytableData.GetPaytableElement(winSymbols[2], true, 3).prize;
            Debug.Log($"[JackpotValues] Mini={jackpotValues[BonusType.Mini]}, Minor={jackpotValues[BonusType.Minor]}, Major={jackpotValues[BonusType.Major]}");

            // Random keys give each round a new prize order, so which cell receives which prize
            // differs from run to run.
            System.Random rng = new System.Random();
            loadedBonusDatas = loadedBonusDatas.OrderBy(x => rng.Next()).ToList();

            // Only those four types are ever added, so this equals the number of prizes.
            int totalBonusCount = loadedBonusDatas.Count(bd => bd.Type == BonusType.Coin || bd.Type == BonusType.Mini || bd.Type == BonusType.Minor || bd.Type == BonusType.Major);

            // 2. Find the matching stage config for totalBonusCount
            var stageConfig = config.stageConfigs.FirstOrDefault(s =>
                totalBonusCount >= s.minTotalBonus && totalBonusCount <= s.maxTotalBonus);

            if (stageConfig == null)
            {
                stageConfig = config.stageConfigs.Last();
            }

            List<List<Position>> domainPaylines = config.paylines
                .Select(pl => pl.Select(v => new Position(v.x, v.y)).ToList())
                .ToList();

            // Random.Range with integers excludes the upper bound, so the +1 lets the stage
            // maximum be chosen. For a stage of 3 to 5, the result is 3, 4 or 5.
            int maxWithBonus = UnityEngine.Random.Range(stageConfig.minSpinsWithBonus, stageConfig.maxSpinsWithBonus + 1);

            reelData = FakeReelDataGenerator.GenerateReelData(
                spinCount: config.totalSpins,
                rows: config.rows,
                cols: config.cols,
                symbols: config.symbols,
                paylines: domainPaylines,
                spinWithBonusCount: maxWithBonus,
                bonusCount: totalBonusCount,
                bonusSymbol: config.bonusSymbol
            );

            // When generation yields nothing, the shuffled prizes are stored as they are, and the
            // spin lists, sequence and cell map are left unchanged.
            if (reelData == null || reelData.Spins.Count == 0)
            {
                Debug.LogError("Reel data generation failed!");
                bonusDatas.AddRange(loadedBonusDatas);
                return;
            }

            int bonusSpinCount = reelData.Spins.Count(s => s.SpinType == SpinType.Bonus);
            int normalSpinCount = reelData.Spins.Count(s => s.SpinType == SpinType.Normal);

            // The sequence is generated from the spin counts and then adjusted against the reel
            // data by FakeReelDataGenerator.
            sequence = FakeReelDataGenerator.GenerateSpinSequence(bonusSpinCount, normalSpinCount, config.randomNormalCount);
            sequence = FakeReelDataGenerator.AdjustSequenceBasedOnBonus(reelData, sequence);

            // These same SpinData objects are later changed by ReplaceBonusWithJPs, and
            // ManipulateFreeplays copies their symbols from this list.
            var bonusSpins = reelData.Spins.Where(s => s.SpinType == SpinType.Bonus).ToList();
            bonusSpinsList = bonusSpins;

            normalSpinsList = reelData.Spins.Where(s => s.SpinType == SpinType.Normal).ToList();

            // Gives prize indices in order: bonus spins first to last, cells in BonusIndices
            // order, until prizes run out. Example: spin 0 with cells 3 and 8 and spin 1 with cell
            // 12 map (0,3) to 0, (0,8) to 1 and (1,12) to 2.
            bonusSymbolToBonusDataMap.Clear();
            int bonusIdx = 0;
            int columns = Columns;
            for (int spinIdx = 0; spinIdx < bonusSpins.Count; spinIdx++)
            {
                foreach (int gridIdx in bonusSpins[spinIdx].BonusIndices)
                {
                    if (bonusIdx < loadedBonusDatas.Count)
                    {
                        bonusSymbolToBonusDataMap[(spinIdx, gridIdx)] = bonusIdx;
                        bonusIdx++;
                    }
                }
            }

            // Logs each bonus cell's row and prize type.
            for (int spinIdx = 0; spinIdx < bonusSpins.Count; spinIdx++)
            {
                foreach (int gridIdx in bonusSpins[spinIdx].BonusIndices)
                {
                    int row = gridIdx / columns;

                    Debug.Log($"[BonusPlacement] Spin {spinIdx}, Grid {gridIdx}, Row {row}, Type {loadedBonusDatas[bonusSymbolToBonusDataMap[(spinIdx, gridIdx)]].Type}");
                }
            }

            bool[] hasMiniInRow = new bool[Rows];
            bool[] hasBonusInRow = new bool[Rows];
            var selectedSpecials = new List<(int gridIdx, int spin, int row)>();

            // Finds Special candidates. In every bonus spin after the first, a Coin cell qualifies
            // when an earlier bonus spin already had a bonus in its row and no Mini prize has
            // appeared in that row up to and including this spin. Each candidate stores the cell's
            // prize index in its gridIdx field, together with the spin and row.
            for (int spinIdx = 0; spinIdx < bonusSpins.Count; spinIdx++)
            {
                var spin = bonusSpins[spinIdx];
                if (spinIdx == 0)
                {
                    foreach (int gridIdx in spin.BonusIndices)
                    {
                        int row = gridIdx / columns;
                        hasBonusInRow[row] = true;
                        if (bonusSymbolToBonusDataMap.TryGetValue((spinIdx, gridIdx), out int bonusDataIdx) && loadedBonusDatas[bonusDataIdx].Type == BonusType.Mini)
                            hasMiniInRow[row] = true;
                    }
                }
                else
                {
                    foreach (int gridIdx in spin.BonusIndices)
                    {
                        int row = gridIdx / columns;
                        if (bonusSymbolToBonusDataMap.TryGetValue((spinIdx, gridIdx), out int bonusDataIdx) && loadedBonusDatas[bonusDataIdx].Type == BonusType.Coin)
                        {
                            bool foundCoinInRow = false;
                            for (int prevSpin = 0; prevSpin < spinIdx; prevSpin++)
                            {
                                foreach (int prevGridIdx in bonusSpins[prevSpin].BonusIndices)
                                {
                                    if (prevGridIdx / columns == row)
                                    {
                                        foundCoinInRow = true;
                                        break;
                                    }
                                }
                                if (foundCoinInRow) break;
                            }

                            if (foundCoinInRow)
                            {
                                bool foundMiniInRow = false;
                                for (int afterSpin = 0; afterSpin <= spinIdx; afterSpin++)
                                {
                                    foreach (int afterGridIdx in bonusSpins[afterSpin].BonusIndices)
                                    {
                                        if (afterGridIdx / columns == row &&
                                            bonusSymbolToBonusDataMap.TryGetValue((afterSpin, afterGridIdx), out int afterDataIdx) &&
                                            loadedBonusDatas[afterDataIdx].Type == BonusType.Mini)
                                        {
                                            foundMiniInRow = true;
                                            break;
                                        }
                                    }
                                    if (foundMiniInRow) break;
                                }

                                if (!foundMiniInRow)
                                    selectedSpecials.Add((bonusDataIdx, spinIdx, row));
                            }
                        }
                    }

                    foreach (int gridIdx in spin.BonusIndices)
                    {
                        int row = gridIdx / columns;
                        hasBonusInRow[row] = true;
                        if (bonusSymbolToBonusDataMap.TryGetValue((spinIdx, gridIdx), out int bonusDataIdx) && loadedBonusDatas[bonusDataIdx].Type == BonusType.Mini)
                            hasMiniInRow[row] = true;
                    }
                }
            }

            // Only keep candidates that are the single bonus of their row in their spin
            var coinSpecialCandidates = selectedSpecials
                .Where(candidate => bonusSpins[candidate.spin].BonusIndices.Count(idx => idx / columns == candidate.row) == 1)
                .ToList();

            // Condition 1 keeps only Specials whose spins differ by more than this.
            int minGapToUse = minGap;

            // Starts as false so a rebuild never keeps the previous round's choice.
            specialsShareRow = false;
            var specialsToUse = new List<(int gridIdx, int spin, int row)>();
            // ---- CONDITION 2: Try to select two per row for coins if possible ----
            if (loadedBonusDatas.Count >= 12)
            {
                // Group by row
                var rowGroups = coinSpecialCandidates.GroupBy(x => x.row);

                // Condition 2, tried only with at least 12 prizes, looks row by row at the
                // candidates. It scans every prize mapped to the row across all spins. A Major
                // sets foundMini, a Mini or Minor sets foundJP, any non-coin clears allCoins, and
                // any coin not divisible by 4 clears allCoinsDivisibleBy4.
                foreach (var group in rowGroups)
                {
                    var sortedRow = group.OrderBy(x => x.spin).ToList();
                    bool foundMini = false;
                    bool foundJP = false;
                    bool allCoins = true;
                    bool allCoinsDivisibleBy4 = true;

                    // Check bonus types and coin values in this row
                    for (int i = 0; i < loadedBonusDatas.Count; i++)
                    {
                        foreach (var kvp in bonusSymbolToBonusDataMap.Where(pair => pair.Value == i))
                        {
                            int spinIdx = kvp.Key.spinIdx;
                            int gridIdx = kvp.Key.gridIdx;
                            if (gridIdx / columns == group.Key)
                            {
                                if (loadedBonusDatas[i].Type == BonusType.Major)
                                    foundMini = true;
                                if (loadedBonusDatas[i].Type == BonusType.Mini || loadedBonusDatas[i].Type == BonusType.Minor)
                                    foundJP = true;
                                if (loadedBonusDatas[i].Type != BonusType.Coin)
                                    allCoins = false;
                                if (loadedBonusDatas[i].Type == BonusType.Coin && (loadedBonusDatas[i].Value % 4 != 0))
                                {
                                    allCoinsDivisibleBy4 = false;
                                    Debug.Log($"[SpecialAssign] Row {group.Key}: Coin at bonusDataIdx {i} has value {loadedBonusDatas[i].Value} which is NOT divisible by 4. Cannot use Condition 2.");
                                }
                            }
                        }
                    }

                    // A row qualifies when it has no Mini or Minor prize, has either a Major or
                    // only coins, and every coin there divides by 4 so the quarter and half phases
                    // come out exact.
                    if (!foundJP && (foundMini || allCoins))
                    {
                        if (!allCoinsDivisibleBy4)
                        {
                            Debug.Log($"[SpecialAssign] Row {group.Key}: Skipping Condition 2 because coin values are not all divisible by 4.");
                        }
                        else
                        {
                            // Select two specials in this row at least 3 spins apart
                            for (int i = 0; i < sortedRow.Count; i++)
                            {
                                // Takes the first pair in spin order that is at least 3 bonus
                                // spins apart. Once found, it breaks out of every loop, so the
                                // first qualifying row wins.
                                for (int j = i + 1; j < sortedRow.Count; j++)
                                {
                                    if (sortedRow[i].spin != sortedRow[j].spin &&
                                        Math.Abs(sortedRow[i].spin - sortedRow[j].spin) >= 3)
                                    {
                                        specialsToUse.Clear();
                                        specialsToUse.Add(sortedRow[i]);
                                        specialsToUse.Add(sortedRow[j]);
                                        specialsShareRow = true;
                                        Debug.Log($"[SpecialAssign] Using Condition 2 (specialsShareRow=true) on Row {group.Key}: Two specials, minGap=3, all coins divisible by 4.");
                                        break;
                                    }
                                }
                                if (specialsShareRow) break;
                            }
                            if (specialsShareRow) break;
                        }
                    }
                }
            }

            // ---- CONDITION 1: Fallback if Condition 2 not used ----
            if (!specialsShareRow)
            {
                // Condition 1 tries candidates in random order and takes at most two. A candidate
                // is rejected if it shares a row or a spin with one already taken, if it is within
                // minGap spins of one, or if any coin in its row is odd, since odd coins cannot be
                // halved exactly.
                Debug.Log("[SpecialAssign] Using Condition 1 (specialsShareRow=false): Fallback, up to 2 specials, different rows, minGap as passed.");
                minGapToUse = minGap;
                specialsToUse.Clear();
                foreach (var candidate in coinSpecialCandidates.OrderBy(x => UnityEngine.Random.value))
                {
                    if (specialsToUse.Any(sel => sel.row == candidate.row))
                        continue;
                    if (specialsToUse.Any(sel => sel.spin == candidate.spin))
                        continue;
                    if (!specialsToUse.All(sel => Math.Abs(sel.spin - candidate.spin) > minGapToUse))
                        continue;

                    bool rowCoinsDivisibleBy2 = true;
                    for (int i = 0; i < loadedBonusDatas.Count; i++)
                    {
                        foreach (var kvp in bonusSymbolToBonusDataMap.Where(pair => pair.Value == i))
                        {
                            int spinIdx = kvp.Key.spinIdx;
                            int gridIdx = kvp.Key.gridIdx;
                            if (gridIdx / columns == candidate.row && loadedBonusDatas[i].Type == BonusType.Coin && loadedBonusDatas[i].Value % 2 != 0)
                            {
                                rowCoinsDivisibleBy2 = false;
                                Debug.Log($"[SpecialAssign] Row {candidate.row}: Coin at bonusDataIdx {i} has value {loadedBonusDatas[i].Value} which is NOT divisible by 2. Cannot place special here.");
                                break;
                            }
                        }
                        if (!rowCoinsDivisibleBy2) break;
                    }
                    if (!rowCoinsDivisibleBy2)
                        continue;

                    specialsToUse.Add(candidate);
                    Debug.Log($"[SpecialAssign] Condition 1: Added special to Row {candidate.row} - all coins divisible by 2.");
                    if (specialsToUse.Count >= 2) break;
                }
            }

            // ---- 4. Validation and divisibility logic ----
            var originalBonusDatas = loadedBonusDatas.Select(b => new BonusData(b.Type, b.Value)).ToList();
            // Holds prize indices, because the tuple's gridIdx field carries the prize index set
            // in the candidate scan.
            var selectedSpecialIndices = new HashSet<int>(specialsToUse.Select(s => s.gridIdx));

            bool needRedistribute;
            List<BonusData> finalWorking = null;

            // --- DISTRIBUTE FIRST (amongst coins only), then VALIDATE ---
            do
            {
                needRedistribute = false;

                // Work on a copy for this pass
                var working = originalBonusDatas.Select(b => new BonusData(b.Type, b.Value)).ToList();

                // Step 1: Mark selected specials as Special
                for (int idx = 0; idx < working.Count; idx++)
                {
                    if (selectedSpecialIndices.Contains(idx))
                        working[idx].Type = BonusType.Special;
                    else
                        working[idx].Type = originalBonusDatas[idx].Type; // restore in case previously changed
                }

                // Step 1.5: Distribute amongst only coins
                var coinIdxList = working
                    .Select((bd, idx) => new { bd, idx })
                    .Where(x => x.bd.Type == BonusType.Coin)
                    .Select(x => x.idx)
                    .ToList();

                var specialIdxList = working
                    .Select((bd, idx) => new { bd, idx })
                    .Where(x => x.bd.Type == BonusType.Special)
                    .Select(x => x.idx)
                    .ToList();

                // The coins' total plus the Specials' values is spread evenly over the remaining
                // coins in multiples of 10, and the Specials are set to 0. Jackpot prizes are left
                // out. Example: coins 100, 200 and 300 plus a Special of 150 give 750, so each
                // coin becomes 250. A total of 755 gives 250 each with 5 added to the first coin.
                int sumCoins = coinIdxList.Sum(idx => working[idx].Value);
                int sumSpecials = specialIdxList.Sum(idx => working[idx].Value);
                int total = sumCoins + sumSpecials;
                int originalTotal = total;

                // Clear all specials to 0 before distributing among coins
                foreach (var idx in specialIdxList)
                {
                    working[idx].Value = 0;
                }

                int count = coinIdxList.Count;
                if (count > 0)
                {
                    int baseValue = (total / count / 10) * 10;
                    // The floor of 10 can hand out more than the total. With a total of 20 over 3
                    // coins, 30 goes out and the leftover is negative and not added. The
                    // correction below then takes 10 from the first coin, leaving 0, 10 and 10.
                    if (baseValue < 10) baseValue = 10;
                    for (int idx = 0; idx < count; idx++)
                    {
                        working[coinIdxList[idx]].Value = baseValue;
                    }
                    int distributed = baseValue * count;
                    int leftover = total - distributed;
                    if (leftover > 0)
                    {
                        working[coinIdxList[0]].Value += leftover;
                        distributed += leftover;
                        Debug.Log($"[ProcessBonusData] Added {leftover} cents leftover to coin at index {coinIdxList[0]} (working distribution)");
                    }
                    int finalSum = coinIdxList.Sum(idx => working[idx].Value);
                    if (finalSum != originalTotal)
                    {
                        Debug.LogError($"[ProcessBonusData] Distribution error! Expected {originalTotal}, got {finalSum}. Adjusting...");
                        int adjust = originalTotal - finalSum;
                        working[coinIdxList[0]].Value += adjust;
                        Debug.LogWarning($"[ProcessBonusData] Applied emergency correction of {adjust} cents to coin at index {coinIdxList[0]} (working distribution)");
                    }
                }

                // Step 2: Check every coin is divisible by correct number based on condition
                var toToggleOff = new List<int>();
                // Rechecks each chosen Special's row after redistribution. Every coin mapped to
                // that row must divide by 4 in the two-per-row case or by 2 otherwise. A failing
                // Special is removed.
                foreach (int selIdx in selectedSpecialIndices)
                {
                    var sel = specialsToUse.FirstOrDefault(s => s.gridIdx == selIdx);
                    // Skips an index with no matching tuple left in specialsToUse.
                    if (sel == default) continue;
                    int selectedRow = sel.row;
                    int requiredDivisor = specialsShareRow ? 4 : 2;
                    bool valid = true;
                    for (int gridIdx = 0; gridIdx < working.Count; gridIdx++)
                    {
                        if (working[gridIdx].Type == BonusType.Coin)
                        {
                            foreach (var kvp in bonusSymbolToBonusDataMap.Where(pair => pair.Value == gridIdx))
                            {
                                int spinIdx = kvp.Key.spinIdx;
                                int gridIdx2 = kvp.Key.gridIdx;
                                int coinRow = gridIdx2 / columns;
                                if (coinRow == selectedRow)
                                {
                                    if (working[gridIdx].Value % requiredDivisor != 0)
                                    {
                                        valid = false;
                                        Debug.Log($"[ProcessBonusData] Validation failed: BonusDataIdx {gridIdx} in Row {coinRow} has value {working[gridIdx].Value} not divisible by {requiredDivisor}. Removing special at bonusDataIdx {selIdx}.");
                                        break;
                                    }
                                }
                            }
                            if (!valid) break;
                        }
                    }
                    if (!valid)
                    {
                        toToggleOff.Add(selIdx);
                    }
                }

                if (toToggleOff.Count > 0)
                {
                    foreach (var r in toToggleOff)
                    {
                        selectedSpecialIndices.Remove(r);
                        specialsToUse.RemoveAll(s => s.gridIdx == r);
                    }
                    needRedistribute = true;
                    Debug.Log($"[ProcessBonusData] Removed {toToggleOff.Count} selected special(s) due to parity validation. Recomputing distribution.");
                    continue;
                }
                else
                {
                    finalWorking = working;
                    needRedistribute = false;
                }

            } while (needRedistribute);

            // After loop, finalWorking contains correct specials/coins!
            loadedBonusDatas = finalWorking;
            // Logs which prize indices ended up as Specials.
            for (int i = 0; i < loadedBonusDatas.Count; i++)
            {
                if (loadedBonusDatas[i].Type == BonusType.Special)
                {
                    Debug.Log($"[SpecialAssigned] BonusDataIdx {i} marked as Special");
                }
            }

            // bonusDatas now holds the final types and values, and the existing cell map indexes
            // into it.
            bonusDatas.AddRange(loadedBonusDatas);

            // Chooses a rule at random each round and stores it in specialSymbolRule.
            specialSymbolRule = UnityEngine.Random.value < 0.5f ? SpecialSymbolRule.OnePerRow : SpecialSymbolRule.TwoPerRow;
            // Must come after bonusDatas is filled, because it reads each cell's final prize type.
            ReplaceBonusWithJPs(ref bonusSpins);
        }

        /// <summary>
        /// Replaces every bonus symbol in the bonus spins with the symbol for its prize: Mini,
        /// Minor, Major or Special. Coin cells keep the bonus symbol. Changes are made on the
        /// shared SpinData objects, so bonusSpinsList sees them.
        /// </summary>
        private void ReplaceBonusWithJPs(ref System.Collections.Generic.List<SpinData> spins)
        {
            for (int spinIdx = 0; spinIdx < spins.Count; spinIdx++)
            {
                for (int gridIdx = 0; gridIdx < spins[spinIdx].Symbols.Length; gridIdx++)
                {
                    if (spins[spinIdx].Symbols[gridIdx] == config.bonusSymbol)
                    {
                        if (bonusSymbolToBonusDataMap.TryGetValue((spinIdx, gridIdx), out int bonusDataIdx) && bonusDataIdx < bonusDatas.Count)
                        {
                            BonusType type = bonusDatas[bonusDataIdx].Type;
                            Debug.Log($"ReplaceBonusWithJPs: Spin {spinIdx}, Grid {gridIdx}, BonusDataIdx {bonusDataIdx}, Type {type}");
                            switch (type)
                            {
                                case BonusType.Coin:
                                    break;
                                case BonusType.Mini:
                                    spins[spinIdx].Symbols[gridIdx] = SymbolType.Mini;
                                    break;
                                case BonusType.Minor:
                                    spins[spinIdx].Symbols[gridIdx] = SymbolType.Minor;
                                    break;
                                case BonusType.Major:
                                    spins[spinIdx].Symbols[gridIdx] = SymbolType.Major;
                                    break;
                                case BonusType.Special:
                                    spins[spinIdx].Symbols[gridIdx] = SymbolType.Special;
                                    break;
                            }
                        }
                        else
                        {
                            Debug.LogWarning($"ReplaceBonusWithJPs: No BonusData mapping for spin {spinIdx}, grid {gridIdx}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the end popup with the prize, raises the bonus-ended event, waits 5 seconds, plays
        /// the out transition and returns to the base game. When skipped, the grid is reset to the
        /// saved final board before the popup, after the bonus-ended event and again after the
        /// wait, so anything changed in between is overwritten.
        /// </summary>
        protected override IEnumerator EndRoutine()
        {
            if (isSkipped)
            {
                m_Grid.SetHnRToLastPlay(m_LastFreeplaysData.symbols, m_LastFreeplaysData.symbolValues, null);
            }

            InvokeOnTransitionOutStartEvent();

            // The base class's prize, formatted without a space, is the amount shown in the popup.
            yield return m_EndPopup.ShowEndPopup(MoneyFormatter.formatWithoutSpace(prize));

            InvokeOnBonusEndedEvent();
            if (isSkipped)
            {
                m_Grid.SetHnRToLastPlay(m_LastFreeplaysData.symbols, m_LastFreeplaysData.symbolValues, null);
            }

            yield return new WaitForSeconds(5f);
            if (isSkipped)
            {
                m_Grid.SetHnRToLastPlay(m_LastFreeplaysData.symbols, m_LastFreeplaysData.symbolValues, null);
            }

            logger.PLAYER_DEBUG(GameLogCategory.BONUS_LAYOUT, "Start OUT Transition");
            yield return TransitionOutRoutineInternal();

            // bangUpText is hidden again here because a skip can end BangupRoutine before it hides
            // the text itself.
            bangUpText.gameObject.SetActive(false);

            InvokeOnTransitionOutEndEvent();

            // Base game comes back and the bonus scene is hidden before the popup closes.
            // isPlaying is set to false only at the very end.
            SetBaseGameActiveState(true);

            bonusParentScene.SetActive(false);
            yield return m_EndPopup.HidePopup();
            isPlaying = false;
        }

        /// <summary>
        /// Pays out in two passes over the board. The first pass takes non-jackpot sticky cells
        /// (coins and any other sticky symbol not in JackpotSymbols), the second takes jackpot
        /// cells. Each cell's amount moves as text to WinTextAnchor and is added to the total.
        /// Example: coins of 100 and 250 and then a Mini of 500 give a running total of 100, 350
        /// and 850.
        /// </summary>
        private IEnumerator BangupRoutine()
        {
            int winPrize = 0;
            m_SkipButton.Disabled = true;
            bangUpText.gameObject.SetActive(true);

            for (int i = 0; i < m_Grid.slotsList.Count; i++)
            {
                XR_GridSlot gridSlot = m_Grid.slotsList[i] as XR_GridSlot;
                int slotPrize = gridSlot.SlotPrize;
                if (SymbolsToStick.Contains(gridSlot.Symbol) && !JackpotSymbols.Contains(gridSlot.Symbol))
                {
                    bangUpText.text = PulltabsUtility.FormatCash(m_LastFreeplaysData.symbolValues[i]);
                    // The amount comes from the saved final board, not from the slot's SlotPrize,
                    // so jackpot values written by ShowJackpotPrizeAfterAnimation are what get
                    // paid.
                    slotPrize = m_LastFreeplaysData.symbolValues[i];
                    bangUpText.transform.position = gridSlot.PrizeTextPosition + bangUpTextOffset;
                    // StopIdleBreaker and SetFocused(false) are applied to the slot as its amount
                    // is collected, so already counted cells look different from those still
                    // waiting.
                    gridSlot.StopIdleBreaker();
                    gridSlot.SetFocused(false);
                    winCollectionSfx.Play();
                    yield return bangUpText.transform.DOMove(WinTextAnchor.position, moveTextDuration).WaitForCompletion();
                    bangUpText.text = string.Empty;
                    winPrize += slotPrize;
                    infoPanel.SetTotalWin(winPrize);
                    yield return YieldInstructionUtility.RequestWaitForSeconds(0.25f, true, false);
                }
            }

            for (int i = 0; i < m_Grid.slotsList.Count; i++)
            {
                XR_GridSlot gridSlot = m_Grid.slotsList[i] as XR_GridSlot;
                int slotPrize = gridSlot.SlotPrize;
                if (SymbolsToStick.Contains(gridSlot.Symbol) && JackpotSymbols.Contains(gridSlot.Symbol))
                {
                    bangUpText.text = PulltabsUtility.FormatCash(m_LastFreeplaysData.symbolValues[i]);
                    slotPrize = m_LastFreeplaysData.symbolValues[i];
                    bangUpText.transform.position = gridSlot.PrizeTextPosition + bangUpTextOffset;
                    // Jackpot symbols switch to their static animation before their amount is
                    // collected.
                    gridSlot.GetSlotSymbol<XR_GridSlotSymbol>().PlayStaticAnim();
                    gridSlot.SetFocused(false);
                    winCollectionSfx.Play();
                    yield return bangUpText.transform.DOMove(WinTextAnchor.position, moveTextDuration).WaitForCompletion();
                    bangUpText.text = string.Empty;
                    winPrize += slotPrize;
                    infoPanel.SetTotalWin(winPrize);
                    yield return YieldInstructionUtility.RequestWaitForSeconds(0.25f, true, false);
                }
            }
            // After a one-second hold, the total is written once more in case no cells were
            // collected and the loops never set it.
            bangUpText.gameObject.SetActive(false);
            yield return WaitForSecondsCustom.Get(1f);
            infoPanel.SetTotalWin(winPrize);
        }

        /// <summary>
        /// Plays the transition-in sound and video. Once the video passes
        /// TRANSITION_IN_FEATURE_SCREEN_FRAME_NUMBER, it swaps the base game out and resets every
        /// slot to its starting symbol, darkened and with no prize. It then shows the grid, raises
        /// the transition-in point event, waits for the video to finish, and enters the HNR control
        /// context.
        /// </summary>
        protected override IEnumerator TransitionInRoutineInternal()
        {
            m_TransitionInSfx.Play();

            transitionVideoPlayer.Play(transitionInClip);

            while (transitionVideoPlayer.VideoPlayer.frame <= TRANSITION_IN_FEATURE_SCREEN_FRAME_NUMBER)
            {
                yield return null;
            }

            SetBaseGameActiveState(false);

            for (int i = 0; i < m_Grid.slotsList.Count; i++)
            {
                XR_GridSlot gridSlot = m_Grid.slotsList[i] as XR_GridSlot;
                gridSlot.Darken(true, false);
                gridSlot.SetSymbol(m_Grid.startingSymbols[i]);
                gridSlot.ShowPrize(0, false);
            }

            SetBonusRendering(true);

            m_Grid.gameObject.SetActive(true);

            InvokeOnBonusTransitionInPointReach();
            yield return transitionVideoPlayer.waitWhilePlaying;

            GameTerminal.Instance.hardwareControl.contextEnter(com.telbeno.cabinet.context.ControlContext.HNR, OnHardwareControlEvent);

        }
        /// <summary>
        /// Plays the transition-out video and sound. Once the video passes
        /// TRANSITION_OUT_FEATURE_SCREEN_FRAME_NUMBER, it restores the base game, its soundtrack
        /// and normal rendering, raises the transition-out point event, and waits for the video to
        /// end.
        /// </summary>
        protected override IEnumerator TransitionOutRoutineInternal()
        {
            transitionVideoPlayer.Play(transitionOutClip, onFinished: null);

            m_TransitionOutSfx.Play();

            while (transitionVideoPlayer.VideoPlayer.frame <= TRANSITION_OUT_FEATURE_SCREEN_FRAME_NUMBER)
            {
                yield return null;
            }

            SetBaseGameActiveState(true);

            gameController.Layout.PlayDefaultSoundtrack();

            SetBonusRendering(false);

            InvokeOnBonusTransitionOutPointReach();
            yield return transitionVideoPlayer.waitWhilePlaying;
        }

        /// <summary>Keeps only the first freeplay.</summary>
        private void KeepOnlyFirstFreeplay()
        {
            // Does nothing when the data is missing or holds at most one play.
            if (m_GridData == null || m_GridData.freeplaysData == null) return;
            var plays = m_GridData.freeplaysData.plays;
            if (plays == null || plays.Length <= 1) return;

            // Take only the first play
            var first = plays[0];

            // Overwrite the array with just the first play
            m_GridData.freeplaysData.plays = new AbstractGridData[] { first };
        }

        /// <summary>
        /// Ends the spins at once. It stops the main routine and the reels, hides the zap, shows
        /// the saved final board, sets the counter to 3 and the total win to m_GridData.totalPrize,
        /// then starts EndRoutine directly. BangupRoutine is not run on this path, and isSkipped
        /// makes EndRoutine restore the final board again.
        /// </summary>
        protected override void Skip()
        {
            m_SkipButton.Disabled = true;
            isSkipped = true;

            // Stop coroutines and grid animation if any
            if (bonusMainCoroutine != null)
                StopCoroutine(bonusMainCoroutine);
            StopCoroutine(StartSpins());
            m_Grid.StopReel();

            MultiplierZap.SetActive(false);

            // Show final visual state
            m_Grid.SetHnRToLastPlay(m_LastFreeplaysData.symbols, m_LastFreeplaysData.symbolValues, null);

            currentPlays = 3;
            infoPanel.SetPlay(currentPlays);
            infoPanel.SetTotalWin(m_GridData.totalPrize);

            Singleton<AbstractGameController>.Instance.TakeGameRecall("Skip");

            // Call EndRoutine to finish everything
            StartCoroutine(EndRoutine());
        }

        public bool IsSkippedFeature()
        {
            return isSkipped;
        }
        /// <summary>
        /// Counts Bonus entries in sequence before currentPlayIndex. With a sequence of Bonus,
        /// Normal, Bonus, Bonus and currentPlayIndex 3, the result is 2. During a play this equals
        /// StartSpins' bonusSpinIndex.
        /// </summary>
        public int GetCurrentBonusSpinIndex()
        {
            int bonusSpinCount = 0;
            for (int i = 0; i < currentPlayIndex; i++)
            {
                if (sequence[i] == SpinType.Bonus)
                    bonusSpinCount++;
            }
            return bonusSpinCount;
        }

        /// <summary>
        /// Row of the first Special recorded for the given bonus spin, or -1 when that spin has
        /// none.
        /// </summary>
        private int FindSpecialSymbolInSpin(int bonusSpinIdx)
        {
            foreach (var info in specialSymbolRows)
            {
                if (info.specialSymbolSpinIndex == bonusSpinIdx)
                    return info.row;
            }
            return -1;
        }

        /// <summary>
        /// Only Mini, Minor and Major prizes are handled, so coins are ignored. It shows the amount
        /// GetCurrentVisualValue picks for the cell's current look and writes the same amount into
        /// the final board that BangupRoutine pays from.
        /// </summary>
        private void ShowJackpotPrizeAfterAnimation(XR_GridSlot slot, BonusData bonusData)
        {
            if ((bonusData.Type == BonusType.Mini || bonusData.Type == BonusType.Minor || bonusData.Type == BonusType.Major))
            {
                var gridIndex = m_Grid.slotsList.IndexOf(slot);
                var row = gridIndex / Columns;
                int displayedValue = GetCurrentVisualValue(gridIndex, bonusData, row);

                slot.ShowPrize(displayedValue, false);
                UpdateLastFreeplaysDataValue(gridIndex, displayedValue);
                Debug.Log($"[ShowJackpot] Grid {gridIndex}, BonusType {bonusData.Type}, DisplayValue {displayedValue}");
            }
        }

        /// <summary>
        /// Indices outside the 15 saved cells, or a missing saved board, are ignored.
        /// </summary>
        private void UpdateLastFreeplaysDataValue(int gridIndex, int value)
        {
            if (m_LastFreeplaysData != null && gridIndex >= 0 && gridIndex < m_LastFreeplaysData.symbolValues.Length)
            {
                m_LastFreeplaysData.symbolValues[gridIndex] = value;
            }
        }

        /// <summary>
        /// Chooses the amount that matches how the cell looks right now. Two-Special rows use the
        /// phase. A coin in the same row as this spin's Special gets half its prize. A pre-boosted
        /// Major or Minor gets the lower tier's jackpot amount. Anything else gets its own jackpot
        /// amount, or its prize when it is not a jackpot.
        /// </summary>
        private int GetCurrentVisualValue(int gridIndex, BonusData bonusData, int row)
        {
            int spinIdx = GetCurrentBonusSpinIndex();

            if (specialsShareRow && specialRowPhase.ContainsKey(row))
            {
                int phase = specialRowPhase[row];
                return GetPhaseAppropriateValue(bonusData, phase);
            }

            // The lookup uses the current bonus spin. When a Special upgrades a cell stuck in an
            // earlier spin, this finds no mapping, so the cell falls through to its real jackpot
            // amount.
            if (bonusSymbolToBonusDataMap.TryGetValue((spinIdx, gridIndex), out int bonusDataIdx))
            {
                var preBoostType = GetPreBoostType(spinIdx, gridIndex, bonusDataIdx);

				int specialRow = FindSpecialSymbolInSpin(spinIdx);
				if (specialRow != -1 && row == specialRow)
				{
					if (bonusData.Type == BonusType.Coin)
						return bonusData.Value / 2;
				}

                // Example: a Major stuck before its row's Special is drawn as Minor and paid
                // Minor's amount until the Special upgrades it.
                if (preBoostType == PreBoostType.Mini)
                    return jackpotValues[BonusType.Mini];
                else if (preBoostType == PreBoostType.Minor)
                    return jackpotValues[BonusType.Minor];
                else if (preBoostType == PreBoostType.Coin)
                    return bonusData.Value / 2;
            }
            if (jackpotValues.TryGetValue(bonusData.Type, out int jackpotValue))
                return jackpotValue;
            return bonusData.Value;
        }

        /// <summary>
        /// Money counterpart of GetPhaseBasedSymbolInfo. Coins give a quarter, a half or all of
        /// their prize. Jackpots give the amount of the tier they show in that phase. Non-jackpot,
        /// non-coin types return their prize.
        /// </summary>
        private int GetPhaseAppropriateValue(BonusData bonusData, int phase)
        {
            switch (bonusData.Type)
            {
                case BonusType.Coin:
                    if (phase == 1) return bonusData.Value / 4;
                    if (phase == 2) return bonusData.Value / 2;
                    return bonusData.Value;
                case BonusType.Major:
                    if (phase == 1) return jackpotValues[BonusType.Mini];
                    if (phase == 2) return jackpotValues[BonusType.Minor];
                    return jackpotValues[BonusType.Major];
                case BonusType.Mini:
                    if (phase == 1) return jackpotValues[BonusType.Mini];
                    if (phase == 2) return jackpotValues[BonusType.Minor];
                    if (phase == 3) return jackpotValues[BonusType.Major];
                    return jackpotValues[BonusType.Mini];
                case BonusType.Minor:
                    if (phase == 1 || phase == 2) return jackpotValues[BonusType.Minor];
                    if (phase == 3) return jackpotValues[BonusType.Major];
                    return jackpotValues[BonusType.Minor];
                default:
                    return bonusData.Value;
            }
        }

        /// <summary>
        /// Maps a jackpot symbol to its amount, and any other symbol to 0. It needs jackpotValues
        /// filled by ProcessBonusData first.
        /// </summary>
        private int GetJackpotValueForSymbol(SymbolType symbolType)
        {
            switch (symbolType)
            {
                case SymbolType.Mini: return jackpotValues[BonusType.Mini];
                case SymbolType.Minor: return jackpotValues[BonusType.Minor];
                case SymbolType.Major: return jackpotValues[BonusType.Major];
                default: return 0;
            }
        }

        #region handle special symbol

        /// <summary>
        /// Fires a Special. After TriggerAnimationWait it brings the slot forward, plays its
        /// trigger animation and sound, and drops it from stickyCoins so the row upgrade loops do
        /// not treat it as a coin. It then plays the train for idx's row and the upgrade animation,
        /// and pauses one second.
        /// </summary>
        private IEnumerator HandleSpecialSymbolTransition(XR_GridSlot slot, int idx)
        {
            yield return new WaitForSeconds(TriggerAnimationWait);
            slot.SetSortingOrder(FRONT_LAYER_ORDER + 5);
            slot.TriggerAnimation();
            multiplierSymbolWin.Play();
            stickyCoins.Remove(slot);

            yield return YieldInstructionUtility.RequestWaitForSeconds(1.5f, true, false);
            multiplierTrainMoving.Play();
            yield return PlaySpecialTrainAnimation(idx);
            (slot.SlotSymbol as XR_GridSlotSymbol).PlayUpgradeAnimation();

            yield return YieldInstructionUtility.RequestWaitForSeconds(1f, true, false);
        }
        #endregion

    }
}
