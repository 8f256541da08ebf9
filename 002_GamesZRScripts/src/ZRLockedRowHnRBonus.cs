/*
 * Runs a bonus round whose outcome is already in the grid data, and adjusts how that outcome is
 * shown before revealing it. Setup resets the round's state and assigns the three jackpot symbols
 * to random clouds. ManipulateFreeplays then picks a BoostType and rewrites play 1 so that part of
 * the coin value sits in a multiplier symbol, a cash boost, or both, and gives the real boost
 * amounts and decoy amounts to further clouds. After the transition in, MainRoutine reveals the
 * coins, animates the zaps and clouds that add the withheld value back, reveals jackpots, and
 * BangUpRoutine adds each slot into the win meter before EndRoutine shows the end popup and
 * transitions out. Skip instead writes the final values straight into the last play and the grid.
 * boostResult, CashBoostIndexes, cashboostvalue and usedCloudIndices are written during Setup and
 * read by the later routines, so Setup has to run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Core._Scripts.Utility;
using DG.Tweening;
using Newtonsoft.Json;
using ScriptsSharedByGames.Utils;
using Spine.Unity;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Games.ZR._Scripts
{
    /// <summary>
    /// The boosts ManipulateFreeplays can apply to play 1. By the time MainRoutine reads the value,
    /// it names only a boost that was actually written into the data, because every failed attempt
    /// rewrites the value.
    /// </summary>
    public enum BoostType
    {
        NoBoost,
        Multiplier,
        CashBoost,
        CashAndMultiplier
    }
    
    /// <summary>
    /// Overrides the base bonus's transition, main, end and skip routines. The per-round boost
    /// decision lives in private fields that Setup fills in.
    /// </summary>
    public class ZRLockedRowHnRBonus : ZRBonusBase
    {
        /// <summary>
        /// Inspector pairing of a jackpot symbol type with the sprite that a jackpot dummy cloud
        /// shows while it flies to its slot. GetJackpotSprite searches this list.
        /// </summary>
        [Serializable]
        public class JackpotSprite
        {
            public SymbolType symbolType;
            public Sprite sprite;
        }
        
        /// <summary>
        /// Inspector pairing of a grid slot with a zap animation. m_GridSlotsByCols holds one array
        /// of these per column.
        /// </summary>
        [Serializable]
        protected internal struct GridSlotWithZap
        {
            public ZRGridSlot Slot;
            public AnimationReferenceAsset ZapAnimation;
        }

        [Serializable]
        protected internal struct GridSlotWithZapCol
        {
            public GridSlotWithZap[] Items;
        }

        /// <summary>
        /// RevealJackpotCoins waits half of this before waiting on its cloud tweens, and all of it
        /// after the jackpot slots are revealed.
        /// </summary>
        [Header("Time Configs"), SerializeField]
        private float waitForJackpotToReveal;
        /// <summary>
        /// Time from starting the transition animation to swapping base game and bonus visibility.
        /// It should match the point where the animation fully covers the screen.
        /// </summary>
        [SerializeField] private float waitForTransitionToCoverScreen;
        
        [Header("UI"),SerializeField]
        private ZRButtonBar buttonBar;
        /// <summary>
        /// Skip stops the routine that shows this popup and closes it immediately.
        /// </summary>
        [SerializeField] private ZRPopupValueEagleFishing valuePopup;

        [Header("Video Deck Controller")]
        [SerializeField] private CustomAudioClip m_MultiplierRevealSfx;
        [SerializeField] private CustomAudioClip m_GoldenCoinRevealSfx;
        [SerializeField] private CustomAudioClip m_JackpotRevealSfx;

        [Header("Transition")]
        [SerializeField] private CustomAudioClip m_TransitionSfx;


        [Header("Boost SFX")]
        [SerializeField] private CustomAudioClip m_CashBoostRevealSfx;

        [Header("Zeus")]
        [SerializeField] private CustomAudioClip  m_ZeusZapSfx;
        /// <summary>
        /// Grid whose slotsList is indexed in parallel with each play's symbols and symbolValues
        /// arrays throughout this class.
        /// </summary>
        [SerializeField] private ZRLockedHnRGrid m_Grid;
        [SerializeField]
        private List<GridSlotWithZapCol> m_GridSlotsByCols;
        [SerializeField]
        private SymbolType grandSymbol;
        [SerializeField, Header("Others")]
        private SpriteRenderer[] m_StreakSpriteRenderers;
        [SerializeField]
        private Animator[] m_ColumnCollectorAnimators;
         [SerializeField]
         private Transform[] m_ColumnCollectorBangupStartPos;
          [SerializeField]
          private TextMeshPro[] m_ColumnCollectorTexts;
          [SerializeField]
          private CustomAudioClip m_WinCollection;
          [SerializeField]
          private CustomAudioClip m_LockedCoinLandSfx;
           [SerializeField]
           private TextMeshPro m_BangUpText;
            [SerializeField]
            private Transform m_WinTextAnchor;
            [SerializeField]
            private float m_MoveTextDuration;
        
        /// <summary>
        /// Reset to zero in Setup along with the play counter.
        /// </summary>
        private int m_CurrentWinCash = 0;
        private RoutineCancelToken valuePopupDisplayRoutine;
        [SerializeField]
        private ImageButton m_VideoDeckSkipButton;
        [SerializeField]
        private List<GameObject> m_VideoDeckObjectsToDisable;
        private const int c_TOTALPLAYSCOUNT = 1;
        private int m_CurrentPlayCount = 0;
        private AbstractGridData skippedPlay;
        private const int BONUS_4_SORTING_ORDER = 7;
        private const int DEFAULT_SORTING_ORDER = 5;
        private const int TRANSITION_IN_FEATURE_SCREEN_FRAME_NUMBER = 16;
        private const int TRANSITION_OUT_FEATURE_SCREEN_FRAME_NUMBER = 16;
        private int playIdx;
        [Header("New Addition for Math Manipulation")]
        private BoostType boostResult = BoostType.NoBoost;
        /// <summary>
        /// Shared generator used for boost rolls, cloud shuffles and cash boost sizes. The other
        /// random calls in this class go through UnityEngine.Random.
        /// </summary>
        private static readonly System.Random s_random = new();
        
        
        
        /// <summary>
        /// Animator trigger hashes for the column collectors. They are computed once so that
        /// SetTrigger does not hash strings each call.
        /// </summary>
        readonly int m_CollectorUnlockAnimHash = Animator.StringToHash("Unlock");
        readonly int m_CollectorUnlockedAnimHash= Animator.StringToHash("Unlocked");
        readonly int m_CollectorIdleAnimHash= Animator.StringToHash("Idle");
       
        

        /// <summary>
        /// Cached yield instructions. Unity lets a WaitForSeconds be yielded repeatedly, so these
        /// avoid an allocation per wait.
        /// </summary>
        readonly WaitForSeconds m_WatiForEnoughTimeAfterBangup = new WaitForSeconds(1f);
        readonly WaitForSeconds m_WaitLongEnoughToRespin = new WaitForSeconds(0.25f);
        readonly WaitForSeconds m_WaitLongEnoughToRegisterCoinLand = new WaitForSeconds(0.25f);
        readonly WaitForSeconds m_WaitLongEnoughToPlayStreak = new WaitForSeconds(0.25f);
        readonly WaitForSeconds m_WaitLongEnoughToPlayUnlockCollector = new WaitForSeconds(0.5f);
        readonly WaitForSeconds m_WaitForOneCoinUnlock = new WaitForSeconds(0.25f);
        readonly List<int> m_UnlockedCols = new List<int>(5);
        /// <summary>
        /// Per-column running totals, replaced with five zeros in Setup.
        /// </summary>
        int[] collectionTillNow = new int[5];
        Vector3 m_PunchScaleForCollectorTexts = new Vector3(1.1f, 1.1f, 1f);
        /// <summary>
        /// Slots treated as stuck for the round. Setup clears the list and CheckGrand compares the
        /// grid against it.
        /// </summary>
        readonly List<ZRGridSlot> m_StickiedSymbols = new List<ZRGridSlot>(15);
        public List<ZRGridSlot> StickiedSymbols => m_StickiedSymbols;

        private SymbolType goldCoinSymbol = SymbolType.Gold_Coin;
        
        /// <summary>
        /// One flag per collector text, filled with false in Setup and read by IsColumnUnlocked.
        /// </summary>
        readonly List<bool> UnlockedColumns = new();
            
        
        /// <summary>
        /// Set in MainRoutine to the first Multiplier symbol in play 1, or -1 when there is none.
        /// </summary>
        int multiplierSlotIndex=-1;
        /// <summary>
        /// Raised after the multiplier reveal in RevealSymbolsByType and after all cash boosts in
        /// ApplyCashBoostToIndexes.
        /// </summary>
        public event Action OnZapEnded;

        #region New Additions
        
        

        /// <summary>
        /// The jackpot types SetJackpotClouds places on clouds, one cloud each, in this order.
        /// </summary>
        private readonly SymbolType[] JackpotSymbols = new[]
        {
            SymbolType.Jackpot_Major,
            SymbolType.Jackpot_Mega,
            SymbolType.Jackpot_Minor,
        };
        /// <summary>
        /// Indexes in play 1 whose coin value had cashboostvalue subtracted. MainRoutine,
        /// ApplyCashBoostToIndexes and Skip add it back at these indexes.
        /// </summary>
        private HashSet<int> CashBoostIndexes = new HashSet<int>();
        /// <summary>
        /// Rewrites play 1 so that the prize is split between the coin values and a boost, and
        /// assigns the boost amounts to clouds. A multiplier divides every blank coin by a common
        /// divisor and sits on a zero-value slot. A cash boost subtracts a multiple of the
        /// wager-based threshold from one coin. The displayed values multiply back and add the
        /// boost, which restores each coin's original amount.
        /// </summary>
        private void ManipulateFreeplays()
        {
            int blankCoinCount = gridData.freeplaysData.plays[1].symbols.Count(x => gameController.BlankCoinSymbol.Contains(x));

            // Positions in play 1 whose symbol counts as a blank coin. Only these values are ever
            // divided or reduced.
            List<int> blankCoinIndexes = gridData.freeplaysData.plays[1].symbols
                .Select((sym, idx) => new { sym, idx })
                .Where(x => gameController.BlankCoinSymbol.Contains(x.sym))
                .Select(x => x.idx)
                .ToList();

            // The round's total prize. It only selects the odds band in GetBoostType.
            int currentSum = gridData.totalPrize;
            List<int> coinValues = blankCoinIndexes.Select(i => gridData.freeplaysData.plays[1].symbolValues[i]).ToList();
            int[] divisors = {2, 3, 4, 5, 6, 10};
            // Divisors that divide every blank coin exactly, so the later division loses nothing.
            // Coins 40, 60 and 100 give 2, 4, 5 and 10.
            List<int> validDivisors = divisors.Where(m => coinValues.All(v => v % m == 0)).ToList();
            int newMultiplier = 1;
            // A first guess. The merge below and the failure paths in the switch may replace it.
            boostResult = GetBoostType(currentSum);

            
            // With no zero-value slot there is nowhere to put a multiplier. So the two smallest
            // blank coins are merged, which frees the smaller one's slot, and the round is forced
            // to CashAndMultiplier.
            if (gridData.freeplaysData.plays[1].symbolValues.All(v => v > 0))
            {
                var twoCoinIndices = blankCoinIndexes.Select(i => new {idx = i, value = gridData.freeplaysData.plays[1].symbolValues[i]})
                    .OrderBy(x => x.value)
                    .Take(2)
                    .ToList();
                
                if (twoCoinIndices.Count == 2)
                {
                    // Coins of 20 at index a and 30 at index b become Empty with value 0 at a and
                    // 50 at b. Index a is then the first zero slot that multiplierIndex picks up.
                    int toMultiplier = twoCoinIndices[0].idx;
                    int toRemove = twoCoinIndices[1].idx;
                    int newValue = twoCoinIndices[0].value + twoCoinIndices[1].value;
                    gridData.freeplaysData.plays[1].symbolValues[toMultiplier] = 0;
                    gridData.freeplaysData.plays[1].symbols[toMultiplier] = SymbolType.Empty;
                    gridData.freeplaysData.plays[1].symbolValues[toRemove] = newValue;
                    blankCoinIndexes.Clear();
                    // Rebuilt because the emptied slot no longer holds a blank coin and must not
                    // be divided later.
                    blankCoinIndexes = gridData.freeplaysData.plays[1].symbols
                        .Select((sym, idx) => new { sym, idx })
                        .Where(x => gameController.BlankCoinSymbol.Contains(x.sym))
                        .Select(x => x.idx)
                        .ToList();
                    boostResult = BoostType.CashAndMultiplier;
                }
            }
            // Multiplier option (if valid)
            if (validDivisors.Any())
            {
                newMultiplier = validDivisors[s_random.Next(validDivisors.Count)];
            }
            // The first slot with value 0, where a multiplier symbol can be placed, or -1 when
            // there is none.
            int multiplierIndex = gridData.freeplaysData.plays[1].symbolValues
                .Select((v, i) => new { v, i })
                .Where(x => x.v == 0)
                .Select(x => x.i)
                .DefaultIfEmpty(-1)
                .First();
            // Integer division makes the threshold a whole multiple of 100. A wager of 250 gives 2
            // and a threshold of 200, and any wager under 100 gives 0, which makes every cash
            // boost below bail out.
            int WagerRatio = (gameController.CurrentWager / 100);
            int cashboostthreshold = 100 * WagerRatio;
            switch (boostResult)
            {
                // No boost changes coin values, but two gold-coin clouds still get small prize
                // amounts so the clouds are not empty.
                case BoostType.NoBoost:
                    SetCashBoostRandomPrize();
                    break;
                case BoostType.Multiplier:
                    SetCashBoostRandomPrize();
                    // Falls back to NoBoost when no divisor fits every coin or there is no free
                    // slot. The clouds were already given gold-coin prizes just above.
                    if (newMultiplier == 1 || multiplierIndex == -1)
                    {
                        boostResult = BoostType.NoBoost;
                        break;
                    }
                    gridData.freeplaysData.plays[1].symbols[multiplierIndex] = SymbolType.Multiplier;
                    gridData.freeplaysData.plays[1].symbolValues[multiplierIndex] = newMultiplier;
                    
                    // Exact division, because the divisor divides every coin. With a multiplier of
                    // 10, coins of 40, 60 and 100 become 4, 6 and 10, and ApplyMultiplierToCoins
                    // shows them multiplied back.
                    foreach (int idx in blankCoinIndexes)
                    {
                        gridData.freeplaysData.plays[1].symbolValues[idx] /= newMultiplier;
                    }

                    break;
                case BoostType.CashBoost:
                    // Only coins strictly above the threshold can give up a boost and still keep a
                    // value of at least one threshold.
                    var eligibleCoins = blankCoinIndexes
                        .Select(i => (index: i, value: gridData.freeplaysData.plays[1].symbolValues[i]))
                        .Where(c => c.value > cashboostthreshold)
                        .ToList();
                    if (eligibleCoins.Count == 0)
                    {
                        // Not enough coins to give meaningful boost; cancel cash boost fully
                        Debug.Log("CashBoost skipped: No coins above 100×wager threshold.");
                        boostResult = BoostType.NoBoost;
                        SetCashBoostRandomPrize();
                        break;
                    }
                    // Math.Min(1, count) is 1 for any count of at least 1, so Next(1, 2) always
                    // returns 1 and exactly one coin is chosen.
                    int cashBoostCount = s_random.Next(1, Math.Min(1, eligibleCoins.Count) + 1);
                    var selectedCoins = eligibleCoins.OrderBy(_ => s_random.Next()).Take(cashBoostCount).ToList();
                    var smallestSelectedCoin = selectedCoins.OrderBy(c => c.value).First();
                    // The boost must be at least one threshold and leave the coin with at least
                    // one threshold.
                    int minBoost = cashboostthreshold;                               // must become at least 100×wager
                    int maxBoost = smallestSelectedCoin.value - cashboostthreshold;
                    // A threshold of 0 would make the multiple calculation below divide by zero,
                    // so the boost is dropped here first.
                    if (cashboostthreshold <= 0)
                    {
                        Debug.Log("CashBoost skipped: invalid threshold.");
                        boostResult = BoostType.NoBoost;
                        SetCashBoostRandomPrize();
                        break;
                    }
                
                    // Always 1, because minBoost equals the threshold. Only maxMultiple depends on
                    // the coin.
                    int minMultiple = (int)Math.Ceiling((double)minBoost / cashboostthreshold);
                    int maxMultiple = (int)Math.Floor((double)maxBoost / cashboostthreshold);
                
                    if (maxMultiple < minMultiple)
                    {
                        Debug.Log("CashBoost skipped: insufficient gap for valid boost range.");
                        boostResult = BoostType.NoBoost;
                        SetCashBoostRandomPrize();
                        break;
                    }
                    // Threshold 200 and a coin of 1000 give maxBoost 800, so the multiple is
                    // between 1 and 4. A multiple of 3 subtracts 600 and leaves 400.
                    int chosenMultiple = s_random.Next(minMultiple, maxMultiple + 1);
                    int boost = chosenMultiple * cashboostthreshold;
                    // Kept so that MainRoutine and Skip can add the same amount back to each
                    // boosted coin.
                    cashboostvalue = boost;
                    foreach (var coin in selectedCoins)
                        gridData.freeplaysData.plays[1].symbolValues[coin.index] -= boost;
                    foreach (var coin in selectedCoins)
                        CashBoostIndexes.Add(coin.index);
                    
                    // The first cloud gets exactly cashboostvalue × count, which is what
                    // ApplyCashBoostToIndexes searches for. The second cloud gets double that as a
                    // decoy.
                    SetRemainingClouds(SymbolType.Gold_Coin, cashboostvalue * CashBoostIndexes.Count);
                    break;
                case BoostType.CashAndMultiplier:
                    
                    // Step 1: Cash Boost
                    var eligibleForBoost = blankCoinIndexes
                        .Select(i => (index: i, value: gridData.freeplaysData.plays[1].symbolValues[i]))
                        .Where(c => c.value > cashboostthreshold)
                        .ToList();

                    // The same cash boost sizing as the CashBoost case. Each failure path here
                    // downgrades to Multiplier instead of NoBoost, so step 2 still runs.
                    if (eligibleForBoost.Count != 0)
                    {
                        // Always 1, for the same reason as in the CashBoost case.
                        int count = s_random.Next(1, Math.Min(1, eligibleForBoost.Count) + 1);
                        var chosen = eligibleForBoost.OrderBy(_ => s_random.Next()).Take(count).ToList();
                        var smallest = chosen.OrderBy(c => c.value).First();

                        int minVal = cashboostthreshold;
                        int maxVal = smallest.value - cashboostthreshold;

                        if (cashboostthreshold > 0)
                        {
                            int minMul = (int)Math.Ceiling((double)minVal / cashboostthreshold);
                            int maxMul = (int)Math.Floor((double)maxVal / cashboostthreshold);

                            if (maxMul >= minMul)
                            {
                                int selectedMul = s_random.Next(minMul, maxMul + 1);
                                int boostAmt = selectedMul * cashboostthreshold;
                                cashboostvalue = boostAmt;

                                foreach (var c in chosen)
                                    gridData.freeplaysData.plays[1].symbolValues[c.index] -= boostAmt;

                                foreach (var c in chosen)
                                    CashBoostIndexes.Add(c.index);
                                
                                SetRemainingClouds(SymbolType.Gold_Coin, cashboostvalue * CashBoostIndexes.Count);
                            }
                            else
                            {
                                Debug.Log("CashAndMultiplier skipped CashBoost: insufficient gap for valid boost range.");
                                // This path and the no-eligible-coins path assign no gold-coin
                                // clouds here. If step 2 then ends in NoBoost,
                                // SetCashBoostRandomPrize fills them.
                                boostResult = BoostType.Multiplier;
                            }
                        }
                        else
                        {
                            Debug.Log("CashAndMultiplier skipped CashBoost: invalid threshold.");
                            SetCashBoostRandomPrize();
                            boostResult = BoostType.Multiplier;
                        }
                    }
                    else
                    {
                        Debug.Log("CashAndMultiplier skipped CashBoost: No coins above 100×wager threshold.");
                        boostResult = BoostType.Multiplier;
                    }

                    // Step 2: Multiplier
                    coinValues.Clear();
                    validDivisors.Clear();
                    
                    // Divisors are recomputed from the coin values after the boost, so the boosted
                    // coin is also divided exactly. A coin of 1000 cut by 600 to 400 allows
                    // divisor 10 and becomes 40, and it displays as 40 × 10 + 600 = 1000.
                    coinValues = blankCoinIndexes.Select(i => gridData.freeplaysData.plays[1].symbolValues[i]).ToList();
                    validDivisors = divisors.Where(m => coinValues.All(v => v % m == 0)).ToList();
                    newMultiplier = 1;
                    if (validDivisors.Any())
                    {
                        newMultiplier = validDivisors[s_random.Next(validDivisors.Count)];
                    }
                    
                    // If no divisor fits or no zero slot exists, the result becomes CashBoost when a
                    // cash reduction was already made, and NoBoost otherwise.
                    if (newMultiplier == 1 || multiplierIndex == -1)
                    {
                        // If a cash boost was already subtracted, the round stays a pure CashBoost
                        // so that the subtracted amount is still added back on reveal.
                        if (CashBoostIndexes.Count > 0)
                        {
                            boostResult = BoostType.CashBoost;
                            break;
                        }
                        boostResult = BoostType.NoBoost;
                        SetCashBoostRandomPrize();
                        break;
                    }
                    // multiplierIndex was found before the switch. In the merge case it is the
                    // slot emptied by the merge.
                    gridData.freeplaysData.plays[1].symbols[multiplierIndex] = SymbolType.Multiplier;
                    gridData.freeplaysData.plays[1].symbolValues[multiplierIndex] = newMultiplier;
                    foreach (int idx in blankCoinIndexes)
                    {
                        gridData.freeplaysData.plays[1].symbolValues[idx] /= newMultiplier;
                    }
                    break;
            }
            // Every path reaches this point, so two clouds always get multiplier amounts, whether
            // or not a multiplier was placed.
            if (gridData.freeplaysData != null)
            {
                int amountToUse = 0;
                // The real multiplier value is used so that the first multiplier cloud matches the
                // revealed symbol. RevealSymbolsByType finds the cloud by that amount.
                if (gridData.freeplaysData.plays[1].symbols.Contains(SymbolType.Multiplier))
                {
                    for (int i = 0; i < gridData.freeplaysData.plays[1].symbols.Length; i++)
                    {
                        if (gridData.freeplaysData.plays[1].symbols[i]  == SymbolType.Multiplier)
                        {
                            amountToUse += gridData.freeplaysData.plays[1].symbolValues[i];  
                        }
                    }
                }
                else
                {
                    // The integer overload excludes its maximum, so the decoy amount is 2 to 5.
                    amountToUse = UnityEngine.Random.Range(2, 6);
                }

                SetRemainingClouds(SymbolType.Multiplier, amountToUse);
                
            }
        }
        
        /// <summary>
        /// Gives two unused clouds gold-coin amounts near the current wager. They are used whenever
        /// no real cash boost takes those clouds.
        /// </summary>
        void SetCashBoostRandomPrize()
        {
            const int c_wagerMultiplier = 1;
            int baseWager = gameController.CurrentWager * c_wagerMultiplier;
            // The max is exclusive, so a wager of 100 yields 100 to 102, and the second cloud gets
            // twice that.
            int randomBoost = UnityEngine.Random.Range(baseWager, baseWager + 3);
            SetRemainingClouds(SymbolType.Gold_Coin, randomBoost);
        }
        #endregion

        #region Lifecycles
        /// <summary>
        /// Hooks each grid slot's symbol once for the object's lifetime, so that after a trigger
        /// animation ends it goes into its idle breaker. Slots that are not ZRGridSlot, or have no
        /// ZRGridSlotSymbol, are skipped.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            m_BangUpText.gameObject.SetActive(false);
            for (int i = 0; i < m_Grid.slotsList.Count; i++)
            {
                if (m_Grid.slotsList[i] is not ZRGridSlot slot)
                    continue;
                var slotSymbol = slot.GetSlotSymbol<ZRGridSlotSymbol>();
                if (slotSymbol == null)
                    continue;
                slotSymbol.OnTriggerEndEvent += () =>
                {
                    slotSymbol.PlayIdleBreaker();
                };
            }
        }
        /// <summary>
        /// Subscribes to the transition midpoint events that switch bonus rendering. OnDisable
        /// removes the same handlers.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            OnBonusTransitionInPointReachEvent += OnBonusTransitionInPointReach;
            OnBonusTransitionOutPointReachEvent += OnBonusTransitionOutPointReach;
        }

        private void OnDisable()
        {
            OnBonusTransitionInPointReachEvent -= OnBonusTransitionInPointReach;
            OnBonusTransitionOutPointReachEvent -= OnBonusTransitionOutPointReach;
        }
        #endregion 

        #region Setup
        /// <summary>
        /// Resets all per-round state and then builds the round's boost. The data edits run before
        /// m_Grid.Setup, and the reveal routines later read play 1 as edited here.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            m_BangUpText.gameObject.SetActive(false);
            m_UnlockedCols.Clear();
            StickiedSymbols.Clear();
            playIdx = 0;
            // Five entries, which matches the five columns assumed by GetFinalValues.
            collectionTillNow = new int[5];
            foreach (var anim in m_ColumnCollectorAnimators)
            {
                anim.SetTrigger(m_CollectorIdleAnimHash);
            }

            UnlockedColumns.Clear();
            foreach (var text in m_ColumnCollectorTexts)
            {
                UnlockedColumns.Add(false);
                text.text = PulltabsUtility.FormatCash(0);
            }
            // Turns every G_20 symbol in all plays into Gold_Coin, so the later gold coin checks
            // and reveals treat them alike.
            for (int i = 0; i < gridData.freeplaysData.PlaysCount; i++)
            {
                for (int j = 0; j < gridData.freeplaysData.plays[i].symbols.Length; j++)
                {
                    if (gridData.freeplaysData.plays[i].symbols[j]==SymbolType.G_20)
                    {
                        gridData.freeplaysData.plays[i].symbols[j] = SymbolType.Gold_Coin;
                    }
                }
            }
            foreach (var cloud in clouds)
            {
                cloud.ResetCloudProperties();
            }
            
            
            m_CurrentWinCash = 0;
            m_CurrentPlayCount = 0;
            boostResult = BoostType.NoBoost;
            CashBoostIndexes.Clear();
            cashboostvalue = 0;
            // Cleared before any cloud is assigned. Otherwise the previous round's cloud picks
            // would block clouds for this round.
            usedCloudIndices.Clear();
            // Jackpot clouds are claimed first, so ManipulateFreeplays can only hand out the
            // clouds left over.
            SetJackpotClouds();
            ManipulateFreeplays();
            ZeusCharacterSkelton.state.SetAnimation(0, zeusIdleAnimation,true);
            MultiplierZap.SetActive(false);
            // Shows the grid's starting symbols. The edited play values are revealed only later,
            // by MainRoutine.
            m_Grid.Setup(m_Grid.startingSymbols);
        }
        
        /// <summary>
        /// Shuffles all cloud indexes and gives the first three to the jackpot symbols, each with
        /// amount 0, marking them used. clouds needs at least three entries.
        /// </summary>
        void SetJackpotClouds()
        {
            var allCloudIndices = Enumerable.Range(0, clouds.Length).ToList();
            allCloudIndices = allCloudIndices.OrderBy(_ => s_random.Next()).ToList();

            for (var jackpotsIterator = 0; jackpotsIterator < JackpotSymbols.Length; jackpotsIterator++)
            {
                var index = allCloudIndices[jackpotsIterator];
                usedCloudIndices.Add(index);
                clouds[index].SetSymbol(JackpotSymbols[jackpotsIterator], 0);
            }
        }

        /// <summary>
        /// Linear search over the inspector list. Returns null when no entry matches the type.
        /// </summary>
        public Sprite GetJackpotSprite(SymbolType type)
        {
            for (int i = 0; i < jackpotSprites.Length; i++)
            {
                if (jackpotSprites[i].symbolType == type)
                {
                    return jackpotSprites[i].sprite;
                }
            }
            return null;
        }

        /// <summary>
        /// Gives at most two of the still unused clouds, in random order, the given symbol. The
        /// first gets the exact amount. The second gets a decoy: amount + 2 for a multiplier,
        /// otherwise amount × 2. With fewer than two clouds free, only those that remain are set.
        /// </summary>
        void SetRemainingClouds(SymbolType type, int amount)
        {
            var allIndices = Enumerable.Range(0, clouds.Length).Where(idx => !usedCloudIndices.Contains(idx)).ToList();
            allIndices = allIndices.OrderBy(_ => s_random.Next()).ToList();
            int count = Math.Min(2, allIndices.Count);

            for (int i = 0; i < count; i++)
            {
                int index = allIndices[i];
                usedCloudIndices.Add(index);
                // A multiplier of 5 gives clouds of 5 and 7. A cash boost of 600 gives 600 and
                // 1200.
                int varianceAmount = amount;
                if (i == 0)
                {
                    varianceAmount = amount;
                }
                else
                {
                    if (type == SymbolType.Multiplier)
                    {
                        varianceAmount = varianceAmount + 2;
                    }
                    else
                    {
                        varianceAmount = varianceAmount * 2;
                    }
                }
                clouds[index].SetSymbol(type,varianceAmount);
            }

        }
        #endregion

        #region Transitions
        /// <summary>
        /// Covers the screen with the transition animation before swapping base game and bonus
        /// visibility, then starts the main routine once the animation completes. The canvas group
        /// over the button bar stays active for the whole transition.
        /// </summary>
        protected override IEnumerator TransitionInRoutineInternal()
        {
            m_VideoDeckObjectsToDisable.ForEach(x => x.SetActive(true));
            m_TransitionSfx?.Play();
            transitionSkeletonAnimation.gameObject.SetActive(true);
            disableStateButtonBar.gameObject.SetActive(true);
            transitionSkeletonAnimation.AnimationState.SetAnimation(0, transitionAnimationName, false);
            // The swap waits until the animation covers the screen, so the change of visible
            // content is hidden.
            yield return new WaitForSeconds(waitForTransitionToCoverScreen);
            SetBaseGameActiveState(false);
            // Raises the midpoint event, and the handler subscribed in Start turns bonus rendering
            // on.
            InvokeOnBonusTransitionInPointReach();
            yield return new WaitForSpineAnimationComplete(transitionSkeletonAnimation.state.GetCurrent(0));
            // Started only after the transition animation finishes, so the reveal is not hidden
            // behind it.
            StartMainRoutine();
            GameTerminal.Instance.hardwareControl.contextEnter(com.telbeno.cabinet.context.ControlContext.Bonus,
                OnHardwareControlEvent);
            transitionSkeletonAnimation.ClearState();
            transitionSkeletonAnimation.gameObject.SetActive(false);
            disableStateButtonBar.gameObject.SetActive(false);
        }
        /// <summary>
        /// Mirror of the transition in: the base game is restored at the covering point, and bonus
        /// rendering is turned off by the out midpoint handler. EndRoutine hides the button bar's
        /// canvas group afterwards.
        /// </summary>
        protected override IEnumerator TransitionOutRoutineInternal()
        {
            m_TransitionSfx?.Play();
            transitionSkeletonAnimation.gameObject.SetActive(true);
            disableStateButtonBar.gameObject.SetActive(true);
            transitionSkeletonAnimation.AnimationState.SetAnimation(0, transitionAnimationName, false);
            yield return new WaitForSeconds(waitForTransitionToCoverScreen);
            SetBaseGameActiveState(true);
            InvokeOnBonusTransitionOutPointReach();
            yield return new WaitForSpineAnimationComplete(transitionSkeletonAnimation.state.GetCurrent(0));
            transitionSkeletonAnimation.ClearState();
            transitionSkeletonAnimation.gameObject.SetActive(false);
        }

        void OnBonusTransitionInPointReach(ZRBonusBase bonus)
        {
            SetBonusRendering(true);
        }
        void OnBonusTransitionOutPointReach(ZRBonusBase bonus)
        {
            SetBonusRendering(false);
        }
        #endregion

        #region MainRoutine
        /// <summary>
        /// Plays the whole reveal of play 1: coins and multipliers, then the boost animations for
        /// boostResult, then jackpots, then the bang-up. It finally starts EndRoutine without
        /// waiting on it. NoBoost has no case, so it goes straight to the jackpots.
        /// </summary>
        protected override IEnumerator MainRoutine()
        {
            GameTerminal.Instance.hardwareControl.contextExit(com.telbeno.cabinet.context.ControlContext.Bonus);
            Debug.Log($"[ZRLockedRowHnRBonus] Selected BoostType={boostResult}");

            yield return YieldInstructionUtility.RequestWaitForSeconds(0.25f);
            // Clears any zap animations left from a previous round before anything plays.
            foreach (var anim in zapAnimationSkelton)
            {
                anim.ClearState();
                anim.AnimationState.ClearTrack(0);
            }
            // Skip starts EndRoutine on its own. Returning here while isSkipped is set keeps this
            // routine from playing over it.
            if(isSkipped)
                yield break;
            Singleton<AbstractGameController>.Instance.TakeGameRecall("Feature Started");
            // 1) Pull & sanity-check the grid data
            var plays = (gridData.freeplaysData as ZRFreeplaysData)?.plays;
            // Play 1 is the play that ManipulateFreeplays edited, so at least two plays are
            // needed.
            if (plays == null || plays.Length <= 1)
            {
                Debug.LogWarning("[ZRLockedRowHnRBonus] Invalid plays data - aborting MainRoutine.");
                yield break;
            }
            int lastIndex = 0;
            var currentPlay = plays[1];

            // 2) Grab the grid dimensions & slot list
            var slots = m_Grid.slotsList;
            // Rows times columns. The jackpot scan below does not read past this length.
            int expectedLen = m_Grid.Bounds.x * m_Grid.Bounds.y;
            int slotCount   = slots.Count;
            // The reveal shows the reduced values stored in play 1. The boost routines below then
            // show the amounts added back.
            yield return StartCoroutine(RevealSymbolsByType(currentPlay, slots));
            // 3) Apply play-wide multiplier if needed
            switch (boostResult)
            {
                case BoostType.Multiplier:
                    // The multiplier was placed on a zero-value slot during Setup. Its value is
                    // read back from the same play.
                    multiplierSlotIndex = Array.IndexOf(currentPlay.symbols, SymbolType.Multiplier);
                    if (multiplierSlotIndex >= 0)
                    {
                        int multiplier = currentPlay.symbolValues.Length > multiplierSlotIndex
                            ? currentPlay.symbolValues[multiplierSlotIndex]
                            : 1;
                        // Multiplies each blank coin's shown value back to its original amount,
                        // one zap at a time.
                        yield return StartCoroutine(ApplyMultiplierToCoins(currentPlay, slots, multiplier));
                        yield return YieldInstructionUtility.RequestWaitForSeconds(1.5f);
                        if (multiplierSlotIndex >= 0 && multiplierSlotIndex < slotCount)
                        {
                            // After the multiplier is applied, its slot is dimmed and its
                            // animation reset so that it does not compete with the coins.
                            var multiplierSlot = slots[multiplierSlotIndex] as ZRGridSlot;
                            multiplierSlot?.Darken();
                            multiplierSlot?.SetPrizeColor(true);
                            multiplierSlot?.GetSlotSymbol<ZRGridSlotSymbol>()?.ResetAnimation();
                        }
                        yield return YieldInstructionUtility.RequestWaitForSeconds(1.5f);
                    }
                    break;

                case BoostType.CashBoost:
                    // Apply single cash boost after a short delay
                    yield return YieldInstructionUtility.RequestWaitForSeconds(1.5f);
                    // CashBoostIndexes holds one entry, so the amount equals cashboostvalue and
                    // matches the cloud amount set in ManipulateFreeplays.
                    yield return StartCoroutine(ApplyCashBoostToIndexes(currentPlay, slots, cashboostvalue * CashBoostIndexes.Count));
                    yield return YieldInstructionUtility.RequestWaitForSeconds(1.5f);
                    break;

                // The multiplier is shown before the cash boost. The boost routine is given
                // multiplierValue, so each boosted coin displays reduced × multiplier + boost.
                case BoostType.CashAndMultiplier:
                    multiplierSlotIndex = Array.IndexOf(currentPlay.symbols, SymbolType.Multiplier);
                    int multiplierValue = 1;
                    if (multiplierSlotIndex >= 0)
                    {
                        multiplierValue = currentPlay.symbolValues.Length > multiplierSlotIndex
                            ? currentPlay.symbolValues[multiplierSlotIndex]
                            : 1;
                        
                        yield return YieldInstructionUtility.RequestWaitForSeconds(1.5f);
                        yield return StartCoroutine(ApplyMultiplierToCoins(currentPlay, slots, multiplierValue));
                        yield return YieldInstructionUtility.RequestWaitForSeconds(1.5f);
                        if (multiplierSlotIndex >= 0 && multiplierSlotIndex < slotCount)
                        {
                            var multiplierSlot = slots[multiplierSlotIndex] as ZRGridSlot;
                            multiplierSlot?.Darken();
                            multiplierSlot?.SetPrizeColor(true);
                            multiplierSlot?.GetSlotSymbol<ZRGridSlotSymbol>()?.ResetAnimation();
                        }
                    }
                    
                    yield return YieldInstructionUtility.RequestWaitForSeconds(1.5f);
                    yield return StartCoroutine(ApplyCashBoostToIndexes(currentPlay, slots,
                        cashboostvalue * CashBoostIndexes.Count, multiplierValue));
                    
                    yield return YieldInstructionUtility.RequestWaitForSeconds(1.5f);
                    break;
            }

            // 4) Start the Jackpot Coin routine if any and wait for completion
            var jackpotIndices = new List<int>();
            // Jackpot indexes are collected here rather than in RevealSymbolsByType, which leaves
            // jackpots hidden until the coin and boost animations end.
            for (int i = 0; i < expectedLen && i < currentPlay.symbols.Length; i++)
            {
                if (gameController.JackpotSymbols.Contains(currentPlay.symbols[i]))
                {
                    jackpotIndices.Add(i);
                }
            }
            if (jackpotIndices != null && jackpotIndices.Count > 0)
            {
                yield return StartCoroutine(RevealJackpotCoins(currentPlay, slots, jackpotIndices));
            }
            
            // 5) Bang up the collected prizes and wait for it to finish
            yield return StartCoroutine(BangUpRoutine());
            // Checked again because a skip during the bang-up has already started EndRoutine.
            if (isSkipped)
                yield break;
            // 6) Finish up via EndRoutine
            StartCoroutine(EndRoutine());
        }
        #endregion

        #region EndOfRoutine
        /// <summary>
        /// Ends the round. It shows the total prize, runs the end popup and the transition out, and
        /// then resets the grid and the play state. The feature-ended recall comes before any of
        /// it.
        /// </summary>
        protected override IEnumerator EndRoutine()
        {
            growingWinParent_RectT.anchoredPosition = featureGrowingWinPos;
            Singleton<AbstractGameController>.Instance.TakeGameRecall("Feature Ended");
            // The win meter is set to the grid data's total prize, not to the bang-up sum.
            buttonBar.SetWinTextOnBangUp(gridData.totalPrize);
            yield return new WaitForSeconds(1f);
            foreach (var streak in m_StreakSpriteRenderers)
            {
                streak.enabled = false;
            }
            // The popup shows prize, from the base class, formatted without spaces.
            yield return endPopupController.ShowEndPopup(MoneyFormatter.formatWithoutSpace(prize));
            InvokeOnBonusEndedEvent(true);
            yield return new WaitForSeconds(endpopupDelay);
            logger.PLAYER_DEBUG(GameLogCategory.BONUS, "Start OUT Transition");
            yield return endPopupController.HidePopup();
            InvokeOnTransitionOutStartEvent();
            yield return TransitionOutRoutineInternal();
            // Clears every slot's shown prize while the bonus is already hidden, so the next round
            // does not start with old values. Every entry in slotsList must be a ZRGridSlot here.
            for (int i = 0; i < m_Grid.slotsList.Count; i++)
            {
                (m_Grid.slotsList[i] as ZRGridSlot).ShowPrize(0);
            }
            // Cleared only after the transition out, so isPlaying stays true until the base game
            // is visible again.
            isPlaying = false;
            bonusParentScene.SetActive(false);
            InvokeOnTransitionOutEndEvent();
            disableStateButtonBar.gameObject.SetActive(false);
            growingWinParent_RectT.anchoredPosition = defaultGrowingWinPos;
        }
        /// <summary>
        /// Jumps to the final state without animating. It writes the original coin values back into
        /// the last play, shows every slot and collector at its end value, and then starts
        /// EndRoutine. The last play's values are changed in place, so this must run at most once
        /// per Setup.
        /// </summary>
        protected override void Skip()
        {
            foreach (var anim in zapAnimationSkelton)
            {
                anim.ClearState();
                anim.AnimationState.ClearTrack(0);
            }

            MultiplierZap.SetActive(false);
            base.Skip();
            OnSkipEvent?.Invoke();
            valuePopupDisplayRoutine?.Stop();
            valuePopupDisplayRoutine = null;
            valuePopup.CloseImmediate();
            // The last play is used here, while MainRoutine reads plays[1].
            var lastPlay = gridData.freeplaysData.plays[^1];
            SymbolType[] finalPopulatedSymbols = new SymbolType[m_Grid.Bounds.x];
            int subArrayIdx = 0;
            for (int i = lastPlay.symbols.Length - m_Grid.Bounds.x; i < lastPlay.symbols.Length; i++)
            {
                finalPopulatedSymbols[subArrayIdx] = lastPlay.symbols[i];
                subArrayIdx++;
            }
            // 1 when the last play has no multiplier symbol, so the multiply below then changes
            // nothing.
            int multiplier = GetMultiplierValue(lastPlay);
            // Reverses ManipulateFreeplays for each non-multiplier slot: multiply by the
            // multiplier, then add the cash boost. A boosted coin stored as 40 with multiplier 10
            // and boost 600 becomes 1000 again.
            for (int i = 0; i < m_Grid.slotsList.Count; i++)
            {
                if (lastPlay.symbols[i] != SymbolType.Multiplier)
                {
                    lastPlay.symbolValues[i] *= multiplier;
                    // Apply cash boost on top if index is marked for boost
                    if (CashBoostIndexes.Contains(i))
                    {
                        lastPlay.symbolValues[i] += cashboostvalue;
                    }
                }
            }
            // Holds every grid cell, so the symbol array needs as many entries as the grid has
            // slots.
            finalPopulatedSymbols = new SymbolType[m_Grid.Bounds.x * m_Grid.Bounds.y];
            for (int i = 0; i < finalPopulatedSymbols.Length; i++)
            {
                // Jackpots keep their stored symbol with no prize shown here. Multipliers show
                // their value, and every other symbol shows its restored prize.
                if (!lastPlay.symbols[i].In(gameController.JackpotSymbols)  && lastPlay.symbols[i] != SymbolType.Multiplier)
                {
                    if (lastPlay.symbols[i] == goldCoinSymbol)
                    {
                        m_GoldenCoinRevealSfx?.Play();
                    }
                    if (CashBoostIndexes.Contains(i))
                    {
                        m_CashBoostRevealSfx?.Play();
                    }
                    (m_Grid.slotsList[i] as ZRGridSlot).ShowPrize(lastPlay.symbolValues[i]);
                } else if (lastPlay.symbols[i] == SymbolType.Multiplier)
                {
                    (m_Grid.slotsList[i] as ZRGridSlot).SetMultiplierValue(lastPlay.symbolValues[i], true);
                    m_MultiplierRevealSfx?.Play();
                }
                finalPopulatedSymbols[i] = lastPlay.symbols[i];
            }
            // Per-column totals of the restored values, taken after the multiply loop above.
            int[] finalValues = GetFinalValues();
            int totalCollected = 0;
            for (int i = 0; i < m_ColumnCollectorAnimators.Length; i++)
            {
                // A collector opens when the symbol at its own index matches the unlock symbol.
                // Its text is then cleared, and otherwise it shows the column total.
                bool shouldUnlock = finalPopulatedSymbols[i] == gameController.BuffaloUnlockColumnSymbol;
                m_ColumnCollectorAnimators[i].SetTrigger(shouldUnlock ? m_CollectorUnlockedAnimHash : m_CollectorIdleAnimHash);
                totalCollected += (shouldUnlock ? finalValues[i] : 0);
                m_ColumnCollectorTexts[i].text = shouldUnlock ? string.Empty : PulltabsUtility.FormatCash(finalValues[i]);
            }
            // Sets the grid to its end state in one step, without reveal animations.
            m_Grid.SetRevealToEndState(finalPopulatedSymbols, null);
            StartCoroutine(EndRoutine());
        }
        #endregion

        #region BoostLogic
        
        /// <summary>
        /// Amount taken from each boosted coin in ManipulateFreeplays. Setup resets it to 0.
        /// </summary>
        int cashboostvalue = 0;
        
        /// <summary>
        /// Chooses the boost from the total prize, scaled by the wager. A wager of 100 puts the
        /// band edges at 2500 and 10000, and a wager of 200 at 5000 and 20000.
        /// </summary>
        BoostType GetBoostType(int targetSum)
        {
            // Low band: 20% cash boost, 20% multiplier, 30% both, 30% none.
            if (targetSum < 2500 * gameController.CurrentWager / 100)
            {
                int r = s_random.Next(100);
                if (r < 20) return BoostType.CashBoost;
                if (r < 40) return BoostType.Multiplier;
                if (r < 70) return BoostType.CashAndMultiplier;
                return BoostType.NoBoost;
            }
            else if (targetSum < 10000 * gameController.CurrentWager / 100)
            {
                // Middle band: 30% cash boost, 30% multiplier, 35% both, 5% none.
                int r = s_random.Next(100);
                if (r < 30) return BoostType.CashBoost;
                if (r < 60) return BoostType.Multiplier;
                if (r < 95) return BoostType.CashAndMultiplier;
                return BoostType.NoBoost;
            }
            else
            {
                // High band: 10% cash boost, 10% multiplier, and the remaining 80% both. Since r
                // is below 100, the NoBoost return is never reached.
                int r = s_random.Next(100);
                if (r < 10) return BoostType.CashBoost;
                if (r < 20) return BoostType.Multiplier;
                if (r < 100) return BoostType.CashAndMultiplier;
                return BoostType.NoBoost;
            }
        }



        /// <summary>
        /// Reveals, in index order, each symbol that is in the game's Buffalo set, with a Zeus zap
        /// before each one. Multipliers show their value straight away. Gold coins show their prize
        /// after a further delay. Stops as soon as isSkipped is set.
        /// </summary>
        private IEnumerator RevealBuffaloSymbols(AbstractGridData currentPlay, List<ZRGridSlotBase> slotsList, int expectedLen, int slotCount)
        {
            if ((object)currentPlay == null || currentPlay.symbols == null)
                yield break;

            // Stops at the shorter of the grid size and the symbol array, so neither array is read
            // past its end.
            int len = System.Math.Min(expectedLen, currentPlay.symbols.Length);
            for (int i = 0; i < len; i++)
            {
                if (isSkipped)
                    yield break;
                SymbolType sym = currentPlay.symbols[i];
                if (sym.In(gameController.BuffaloSymbols))
                {
                    ZeusCharacterSkelton.state.SetAnimation(0, zeusZapAnimation,false);
                    m_ZeusZapSfx?.Play();
                    // The pauses line the slot reveal up with the Zeus animation and then the zap
                    // animation.
                    yield return YieldInstructionUtility.RequestWaitForSeconds(0.8f);
                    if (zapAnimationSkelton != null && i < zapAnimations.Count)
                    {
                        zapAnimationSkelton[i].AnimationState.ClearTrack(0);
                        zapAnimationSkelton[i].AnimationState.SetAnimation(0, zapAnimations[i], false);
                    }
                    yield return YieldInstructionUtility.RequestWaitForSeconds(0.5333f);
                    // The zap animation is keyed by the slot index, so zapAnimations needs an
                    // entry per slot for every index to get one.
                    if (i < slotCount && slotsList[i] is ZRGridSlot slotBase)
                    {
                        slotBase.SetSymbol(sym);
                        slotBase.AppearRaw();
                        slotBase.TriggerAnimation();
                        slotBase.PrizeTextTriggerAnimation();
                        if (sym == SymbolType.Multiplier && i < currentPlay.symbolValues.Length)
                        {
                            slotBase.SetMultiplierValue(currentPlay.symbolValues[i]);
                            slotBase.SetSortingOrder(5);
                            m_MultiplierRevealSfx?.Play();
                        }
                        else if (slotBase.Symbol == goldCoinSymbol && i < currentPlay.symbolValues.Length)
                        {
                            yield return YieldInstructionUtility.RequestWaitForSeconds(0.8f);
                            m_GoldenCoinRevealSfx?.Play();
                            slotBase.ShowPrize(currentPlay.symbolValues[i]);
                        }
                        
                    }
                }
            }
            ZeusCharacterSkelton.state.SetAnimation(0, zeusIdleAnimation, true);
        }

        /// <summary>
        /// Reveals play 1 in two stages: all gold coins together, then all multipliers after a Zeus
        /// zap and the cloud flight. Jackpots are left for RevealJackpotCoins. Every index reached
        /// here must hold a ZRGridSlot.
        /// </summary>
        private IEnumerator RevealSymbolsByType(AbstractGridData currentPlay, List<ZRGridSlotBase> slotsList)
        {
            if ((object)currentPlay == null || currentPlay.symbols == null)
                yield break;

            
            var goldCoinSymbol = SymbolType.Gold_Coin;
            var JackpotSymbols = gameController.JackpotSymbols;
            var multiplierSymbol = SymbolType.Multiplier;
            
            // One pass sorts the indexes into gold coin, jackpot and multiplier lists. Any other
            // symbol is left as it is.
            List<int> goldCoinIndices = new(), jackpotIndices = new(), multiplierIndices = new();
            for (int i = 0; i < currentPlay.symbols.Length; i++)
            {
                SymbolType sym = currentPlay.symbols[i];
                
                if (sym == goldCoinSymbol)
                    goldCoinIndices.Add(i);
                else if (JackpotSymbols.Contains(sym))
                    jackpotIndices.Add(i);
                else if (sym == multiplierSymbol)
                    multiplierIndices.Add(i);
            }
            // Reveal Gold Coins first
            foreach (int i in goldCoinIndices)
            {
                var slot = slotsList[i] as ZRGridSlot;
                slot.SetSymbol(goldCoinSymbol);
                slot.AppearRaw();
                slot.TriggerAnimation();
                slot.PrizeTextTriggerAnimation();
            }
            // The coins appear first and their prizes are shown after this pause. The prize values
            // are the reduced ones from ManipulateFreeplays.
            yield return new WaitForSeconds(0.8f);
            m_GoldenCoinRevealSfx?.Play();
            foreach (int i in goldCoinIndices)
            {
                (slotsList[i] as ZRGridSlot).ShowPrize(currentPlay.symbolValues[i]);
            }
            // Zeus goes back to idle before the multiplier stage, which plays its own zap.
            ZeusCharacterSkelton.state.SetAnimation(0,zeusIdleAnimation, true);

            yield return YieldInstructionUtility.RequestWaitForSeconds(0.8f);

            // Reveal Multiplier with Zeus and cloud
            if (multiplierIndices.Count > 0)
            {
                // Only the first multiplier's value is used to find the cloud. ManipulateFreeplays
                // places one multiplier.
                int firstIndex = multiplierIndices[0];
                int firstMultiplierValue = currentPlay.symbolValues[firstIndex]; 
                Vector3 multiplierCoinPos = slotsList[firstIndex].transform.position;
                var zapIndex = -1;
                // Matches the cloud that SetRemainingClouds gave the exact multiplier amount. The
                // decoy holds amount + 2, so it does not match.
                var cloud = clouds.FirstOrDefault(c => c.Amount == firstMultiplierValue);
                // With no matching cloud the reveal ends here, and the multiplier symbols are not
                // shown.
                if (cloud == null)
                {
                    yield break;
                }
                zapIndex = GetIndexOfClouds(cloud);
                
                
                // The zap plays only when the cloud's index has a zap animation. The routine waits
                // for the zap to finish before the cloud moves.
                if (zapAnimationSkelton != null && zapIndex < zapAnimations.Count && zapIndex !=-1)
                {
                    ZeusCharacterSkelton.state.SetAnimation(0, zeusZapAnimation, false);
                    m_ZeusZapSfx?.Play();
                    yield return new WaitForSeconds(zeusCharacteranimationdelay);
                    zapAnimationSkelton[zapIndex].ClearState();
                    zapAnimationSkelton[zapIndex].AnimationState.SetAnimation(0, zapAnimations[zapIndex], false);
                    yield return new WaitForSpineAnimationComplete(zapAnimationSkelton[zapIndex].AnimationState.GetCurrent(0));
                }
                
                // The cloud flies onto the first multiplier slot before the symbols appear.
                yield return cloud.DoMove(multiplierCoinPos, 0.5f);
                

                // Reveal all multiplier symbols at once
                foreach (int i in multiplierIndices)
                {
                    ZRGridSlot slot = slotsList[i] as ZRGridSlot;
                    slot.SetSymbol(multiplierSymbol);
                    slot.AppearRaw();
                    slot.TriggerAnimation();
                    slot.PrizeTextTriggerAnimation();
                    m_MultiplierRevealSfx?.Play();
                }
                // The multiplier values are written after the appear animation, and the sorting
                // order is raised so they draw above nearby slots.
                yield return YieldInstructionUtility.RequestWaitForSeconds(1.3333f);
                foreach (int i in multiplierIndices)
                {
                    ZRGridSlot slot = slotsList[i] as ZRGridSlot;
                    if (i < currentPlay.symbolValues.Length)
                    {
                        slot.SetMultiplierValue(currentPlay.symbolValues[i], true);
                        slot.SetSortingOrder(5);
                    }
                }
                OnZapEnded?.Invoke();
                ZeusCharacterSkelton.state.SetAnimation(0,zeusIdleAnimation, true);
            }
            yield return new WaitForEndOfFrame();
        }


        /// <summary>
        /// Flies a dummy cloud from each jackpot's cloud to its slot, all at once after a single
        /// Zeus zap. It then hides the dummies and reveals the jackpot symbols, with their prizes
        /// shown after a short delay. jackpotDummyClouds needs one entry per jackpot index.
        /// </summary>
        private IEnumerator RevealJackpotCoins(AbstractGridData currentPlay, List<ZRGridSlotBase> slotsList, List<int> jackpotIndices)
        {
            // Thunder once, positions swapped for dummies
            ZeusCharacterSkelton.state.SetAnimation(0, zeusZapAnimation,false);
            m_ZeusZapSfx?.Play();
            yield return new WaitForSeconds(zeusCharacteranimationdelay);
            List<Tweener> moveTweeners = new List<Tweener>();
            for (int index = 0; index < jackpotIndices.Count; index++)
            {
                var symbolType = currentPlay.symbols[jackpotIndices[index]];
                // Finds the cloud SetJackpotClouds gave this jackpot type. With none, the dummy
                // starts on the slot itself.
                var counter = clouds.FirstOrDefault(c => c.m_SymbolType == symbolType);; 
                Vector3 origin = counter!=null ? counter.transform.position : slotsList[jackpotIndices[index]].transform.position;
                Vector3 target = slotsList[jackpotIndices[index]].transform.position;
                // The dummy takes the cloud's place as the visible thing that flies, so the cloud
                // itself stays put.
                jackpotDummyClouds[index].transform.position = origin;      // swap: dummies now at original positions
                jackpotDummyClouds[index].gameObject.SetActive(true);
                jackpotDummyClouds[index].SetJackpotSprite(GetJackpotSprite(symbolType));
                // Array.IndexOf returns -1 for a null cloud, so the check below skips the zap in
                // that case.
                int zapIndex = GetIndexOfClouds(counter);
                if (zapAnimationSkelton != null && zapIndex < zapAnimations.Count && zapIndex !=-1)
                {
                    zapAnimationSkelton[zapIndex].ClearState();
                    zapAnimationSkelton[zapIndex].AnimationState.SetAnimation(0, zapAnimations[zapIndex], false);
                }
                var tween = jackpotDummyClouds[index].transform.DOMove(target, 0.5f).SetEase(Ease.OutQuad);
                moveTweeners.Add(tween);
            }
            // Half the reveal time is waited first, and then each tween in turn. Tweens that have
            // already finished return at once.
            yield return new WaitForSeconds(waitForJackpotToReveal/2f);

            foreach (var t in moveTweeners)
            {
                yield return t.WaitForCompletion();
            }
            m_JackpotRevealSfx?.Play();
            // Each dummy goes back to its starting spot and is hidden before the slot shows the
            // real jackpot symbol.
            for (int index = 0; index < jackpotIndices.Count; index++)
            {
                var symbolType = currentPlay.symbols[jackpotIndices[index]];
                var counter = clouds.FirstOrDefault(c => c.m_SymbolType == symbolType);; 
                Vector3 origin = counter!=null ? counter.transform.position : slotsList[jackpotIndices[index]].transform.position;
                
                jackpotDummyClouds[index].transform.position = origin;      // swap: dummies now at original positions
                jackpotDummyClouds[index].gameObject.SetActive(false);
                ZRGridSlot slot = slotsList[jackpotIndices[index]] as ZRGridSlot;
                slot.SetSymbol(currentPlay.symbols[jackpotIndices[index]]);
                slot.AppearRaw();
                slot.TriggerAnimation();
                // Started without waiting, so all jackpot prizes show 0.75 s after their symbols.
                // The final wait below keeps the routine open while that happens.
                StartCoroutine(ShowJackpotPrize(slot, currentPlay, jackpotIndices[index]));
            }
            ZeusCharacterSkelton.state.SetAnimation(0,zeusIdleAnimation, true);
            yield return new WaitForSeconds(waitForJackpotToReveal);
        }
        /// <summary>
        /// Shows the jackpot's value from play data after a short delay. The last parameter is a
        /// single slot index.
        /// </summary>
        private IEnumerator ShowJackpotPrize(ZRGridSlot slot, AbstractGridData currentPlay, int jackpotIndices)
        {
            yield return new WaitForSeconds(0.75f);
            slot.ShowPrize(currentPlay.symbolValues[jackpotIndices]);
            slot.PrizeTextTriggerAnimation();
        }
        /// <summary>
        /// Sends the multiplier zap from the multiplier slot to each blank coin in slot order. Each
        /// gold coin then shows its stored value times the multiplier, so a stored 6 with
        /// multiplier 10 shows 60. Stops if isSkipped is set.
        /// </summary>
        private IEnumerator ApplyMultiplierToCoins(AbstractGridData currentPlay, List<ZRGridSlotBase> slotsList, int multiplier)
        {
            if (currentPlay == null || currentPlay.symbolValues == null)
                yield break;
            
            // The zap's start is the first slot whose value equals the multiplier. This local
            // shadows the field of the same name.
            int multiplierSlotIndex = Array.IndexOf(currentPlay.symbolValues, multiplier);

            int slotCount = slotsList.Count;
            for (int slotIdx = 0; slotIdx < slotCount; slotIdx++)
            {
                if (isSkipped)
                    yield break;

                ZRGridSlotBase slot = slotsList[slotIdx];
                // Only slots currently showing a blank-coin symbol are zapped. Jackpots, the
                // multiplier and empty slots are skipped.
                if (gameController.BlankCoinSymbol.Contains(slot.Symbol) == false)
                    continue;
                ZRGridSlot zrSlot = slot as ZRGridSlot;
                if (zrSlot == null)
                    continue;
                MultiplierZap.SetActive(true);
                // Each zap starts again from the multiplier slot and waits for its tween, so coins
                // light up one after another.
                MultiplierZap.transform.position = slotsList[multiplierSlotIndex].transform.position;
                yield return MultiplierZap.transform.DOMove(zrSlot.transform.position, 0.5f).WaitForCompletion();
                MultiplierZap.SetActive(false);
                int value = slotIdx < currentPlay.symbolValues.Length
                    ? currentPlay.symbolValues[slotIdx]
                    : 0;
                zrSlot.TriggerAnimation();
                zrSlot.PrizeTextTriggerAnimation();
                yield return new WaitForSeconds(0.8f);
                // Only gold coins show the multiplied prize. Other blank-coin symbols get the
                // animation but keep their text.
                if (zrSlot.Symbol == goldCoinSymbol)
                {
                    m_CashBoostRevealSfx?.Play();
                    zrSlot.ShowPrize(value * multiplier);
                }
            }
        }
        /// <summary>
        /// Runs in two passes. First, for each boosted index, a Zeus zap sends the matching
        /// gold-coin cloud to the slot. Then each boosted gold coin shows value × multiplier +
        /// cashBoostValue. MainRoutine passes cashboostvalue × count, which equals cashboostvalue
        /// because one coin is boosted.
        /// </summary>
        private IEnumerator ApplyCashBoostToIndexes(AbstractGridData currentPlay, List<ZRGridSlotBase> slotsList, int cashBoostValue, int multiplier = 1)
        {
            if (currentPlay == null || currentPlay.symbolValues == null)
                yield break;
            foreach (int idx in CashBoostIndexes)
            {
                yield return YieldInstructionUtility.RequestWaitForSeconds(0.8f);
                var zapIndex = -1;
                Vector3 targetPos = slotsList[idx].transform.position;
                // Matches the gold-coin cloud that SetRemainingClouds gave the exact boost. The
                // decoy holds double the amount, and jackpot and multiplier clouds differ in
                // symbol type.
                var cloud = clouds.FirstOrDefault(c => c.Amount == cashBoostValue && c.m_SymbolType == SymbolType.Gold_Coin);
                if (cloud == null)
                {
                    continue;
                }
                zapIndex = GetIndexOfClouds(cloud);
                if (zapAnimationSkelton != null && zapIndex < zapAnimations.Count)
                {
                    ZeusCharacterSkelton.state.SetAnimation(0, zeusZapAnimation, false);
                    m_ZeusZapSfx?.Play();
                    yield return new WaitForSeconds(zeusCharacteranimationdelay);
                    zapAnimationSkelton[zapIndex].AnimationState.ClearTrack(0);
                    zapAnimationSkelton[zapIndex].AnimationState.SetAnimation(0, zapAnimations[zapIndex], false);
                    yield return new WaitForSpineAnimationComplete(zapAnimationSkelton[zapIndex].AnimationState.GetCurrent(0));                    
                }
                // The cloud flight is waited on before the next index, so the boosts land one at a
                // time.
                yield return cloud.DoMove(targetPos, 0.5f);
                m_CashBoostRevealSfx?.Play();
            }
            int slotCount = slotsList.Count;
            // Second pass in slot order, so the prize updates come after every cloud has landed.
            for (int idx = 0; idx < slotCount; idx++)
            {
                if (isSkipped)
                    yield break;

                if (!CashBoostIndexes.Contains(idx)) 
                    continue;

                ZRGridSlot slotBase = slotsList[idx] as ZRGridSlot;
                if (slotBase == null) 
                    continue;

                int value = idx < currentPlay.symbolValues.Length ? currentPlay.symbolValues[idx] : 0;
                // A stored 40 with multiplier 10 and boost 600 shows 40 × 10 + 600 = 1000, which
                // is the coin's value before ManipulateFreeplays.
                int adjustedValue = (value * multiplier) + cashBoostValue;

                slotBase.TriggerAnimation();
                slotBase.PrizeTextTriggerAnimation();
                yield return new WaitForSeconds(0.8f);
                if (slotBase.Symbol == goldCoinSymbol)
                {
                    m_CashBoostRevealSfx?.Play();
                    slotBase.ShowPrize(adjustedValue);
                }
            }
            // Raised once after all boosts, even when no cloud matched.
            OnZapEnded?.Invoke();
            ZeusCharacterSkelton.state.SetAnimation(0,zeusIdleAnimation, true);
        }
        #endregion
        #region BangUpLogic
    /// <summary>
    /// Collects each prize slot into the win meter one at a time: gold coins first, then jackpots,
    /// then other locked coins, each in slot order. The floating text flies to the anchor, and the
    /// running sum is pushed to the button bar. Stops if isSkipped is set.
    /// </summary>
    protected IEnumerator BangUpRoutine()
        {
            m_BangUpText.gameObject.SetActive(true);
            int winPrize = 0;
            int totalSlots = m_Grid.slotsList.Count;
            List<int> goldCoinSymbolIndices = new List<int>();
            List<int> jackpotSymbolIndices = new List<int>();
            List<int> otherCoinIndices = new List<int>();
            var jackpotSymbols = gameController.JackpotSymbols;
            for (var i = 0; i < totalSlots; i++)
            {
                if (isSkipped)
                    yield break;

                var slot = m_Grid.slotsList[i] as ZRGridSlot;
                if (slot == null) continue;

                // Only locked-coin symbols and Blank slots are collected. Everything else, such as
                // the multiplier, is skipped.
                if (!(gameController.LockedCoinSymbols.Contains(slot.Symbol) || slot.Symbol == SymbolType.Blank))
                    continue;

                if (slot.Symbol == goldCoinSymbol)
                {
                    goldCoinSymbolIndices.Add(i);
                }
                else if (jackpotSymbols.Contains(slot.Symbol))
                {
                    jackpotSymbolIndices.Add(i);
                }
                else
                {
                    otherCoinIndices.Add(i);
                }
            }
            // The concatenation fixes the collection order without sorting the slots.
            var orderedIndices = goldCoinSymbolIndices.Concat(jackpotSymbolIndices).Concat(otherCoinIndices);
            foreach (int idx in orderedIndices)
            {
                if (isSkipped)
                    yield break;

                var slot = m_Grid.slotsList[idx] as ZRGridSlot;
                if (slot == null) continue;

                int slotPrize = slot.SlotPrize;
                // Non-jackpot slots use the prize the slot is already showing, which the boost
                // routines have raised to the final value.
                if (!jackpotSymbols.Contains(slot.Symbol))
                {
                    m_BangUpText.text = PulltabsUtility.FormatCash(slotPrize);
                } 
                else
                {
                    // Jackpot prizes come from the last play's value at this index, and the slot's
                    // symbol is then swapped to a blank coin.
                    var lastPlay = gridData.freeplaysData.plays[^1];
                    var prizeValue = lastPlay.symbolValues[idx];
                    m_BangUpText.text = PulltabsUtility.FormatCash(prizeValue);
                    slotPrize = prizeValue;
                    // Keeps the slot's own symbol when it is already one of the blank coin types,
                    // and otherwise uses the first one in that list.
                    var blankCoinSymbol = gameController.LockedHnRBlankCoinSymbol.Contains(slot.Symbol)
                        ? slot.Symbol
                        : gameController.LockedHnRBlankCoinSymbol[0];
                    slot.SetSymbol(blankCoinSymbol);
                }
                // The floating text starts on the slot's prize text, so it looks like the prize
                // lifting off the coin.
                m_BangUpText.transform.position = slot.PrizeTextTRansform.position;
                slot.GetSlotSymbol<ZRGridSlotSymbol>()?.PlayStaticAnim();
                slot.ShowPrize(slotPrize);
                slot.SetPrizeColor(true);
                slot.SetFocused(false);
                m_WinCollection.Play();
                // Each slot waits for its text to reach the anchor before the meter is updated, so
                // the total rises in step with the motion.
                yield return m_BangUpText.transform.DOMove(m_WinTextAnchor.position, m_MoveTextDuration).WaitForCompletion();
                m_BangUpText.text = string.Empty;
                winPrize += slotPrize;
                buttonBar.SetWinTextOnBangUp(winPrize);
                yield return YieldInstructionUtility.RequestWaitForSeconds(0.25f);
            }
            m_BangUpText.gameObject.SetActive(false);
            // Cached one-second wait, so the last prize is seen before the routine returns.
            yield return m_WatiForEnoughTimeAfterBangup;
        }
#endregion
        /// <summary>
        /// Returns true only when every grid slot is found in StickiedSymbols by In. With an empty
        /// slot list it returns true.
        /// </summary>
        private bool CheckGrand()
        {
            for (int i = 0; i < m_Grid.slotsList.Count; i++)
            {
                if (!(m_Grid.slotsList[i] as ZRGridSlot).In(StickiedSymbols))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Returns false before the round has grid data. Otherwise the index must be below the
        /// number of collector texts that Setup used to fill UnlockedColumns.
        /// </summary>
        public bool IsColumnUnlocked(int columnIdx)
        {
            if (gridData == null)
                return false;

            return UnlockedColumns[columnIdx];
        }
        /// <summary>
        /// Sums every play that has values, column by column, taking the column as the array index
        /// mod 5. Index 7 adds to column 2, and values from all plays add into the same five
        /// totals.
        /// </summary>
        int[] GetFinalValues()
        {
            int[] tillNow = new int[5];
            for (var i = 0; i < gridData.freeplaysData.plays.Length; i++)
            {
                var play = gridData.freeplaysData.plays[i];
                if (!play.hasSymbolValues)
                    continue;
                for (var j = 0; j < play.symbolValues.Length; j++)
                {
                    tillNow[j % 5] += play.symbolValues[j];
                }
            }
            return tillNow;
        }
        /// <summary>
        /// Returns the value at the first Multiplier symbol. It returns 1 for null data, for no
        /// multiplier, or when the value array is too short, so callers can always multiply by the
        /// result.
        /// </summary>
        static int GetMultiplierValue(AbstractGridData play)
        {
            if (play == null || play.symbols == null || play.symbolValues == null)
                return 1;

            int idx = Array.IndexOf(play.symbols, SymbolType.Multiplier);
            if (idx < 0)
                return 1;

            return (idx < play.symbolValues.Length)
                ? play.symbolValues[idx]
                : 1;
        }
        /// <summary>
        /// Position of the cloud in clouds, or -1 when it is null or not in the array. Callers
        /// check this before indexing the zap lists.
        /// </summary>
        private int GetIndexOfClouds(ZRLockedRowCloudHandler cloud)
        {
            return Array.IndexOf(clouds,cloud);
        }
        /// <summary>
        /// Raised by Skip right after the base skip.
        /// </summary>
        public event Action OnSkipEvent;
        /// <summary>
        /// Pause between starting the Zeus zap animation and playing a cloud's zap, in the
        /// multiplier, jackpot and cash boost reveals.
        /// </summary>
        [SerializeField] private float zeusCharacteranimationdelay = 0.5f;

        /// <summary>
        /// Cloud indexes already given a symbol this round. SetJackpotClouds and SetRemainingClouds
        /// add to it, and Setup clears it.
        /// </summary>
        private List<int> usedCloudIndices = new List<int>();

        /// <summary>
        /// Indexed by cloud position, parallel to zapAnimations and clouds. A cloud's zap plays
        /// only when its index is inside zapAnimations.
        /// </summary>
        [Header("Zaps")]
        [SerializeField]
        private List<SkeletonAnimation> zapAnimationSkelton;
        [SerializeField]
        private List<AnimationReferenceAsset> zapAnimations;
        [SerializeField]
        private SkeletonAnimation ZeusCharacterSkelton;
        [SerializeField]
        private AnimationReferenceAsset zeusZapAnimation;
        [SerializeField]
        private AnimationReferenceAsset zeusIdleAnimation;
        /// <summary>
        /// Travelling zap object that ApplyMultiplierToCoins moves from the multiplier slot to each
        /// coin. It is hidden in Setup and Skip.
        /// </summary>
        [SerializeField]
        private GameObject MultiplierZap;

        /// <summary>
        /// Each cloud holds a symbol type and amount set in Setup. The reveal routines find clouds
        /// by those values, so the exact amounts must differ from the decoys.
        /// </summary>
        [Header("Clouds")]
        [SerializeField]
        private ZRLockedRowCloudHandler[] clouds;
        [SerializeField]
        private ZRJackpotDummyCloud[] jackpotDummyClouds;
        [SerializeField]
        private JackpotSprite[] jackpotSprites;
        [SerializeField]  
        private SkeletonAnimation transitionSkeletonAnimation;
        [SerializeField]
        private string transitionAnimationName = "reel_transition";
        [SerializeField]
        private CanvasGroup disableStateButtonBar;
        [SerializeField] private CustomAudioClip CongatulationsLoopSfX;
    }
}
