/*
 * Runs a hold-and-respin bonus round on a slot grid. It replays the server's free plays one at a
 * time and locks coin symbols in place as they land. It then collects each locked coin's prize
 * into a running total and, when horn, body and feet line up in the first column, plays a
 * multiplier sequence before the end popup. Setup must run first, because it resets the counters
 * and rewrites gridData.freeplaysData through ManipulateFreeplays; the transition-in coroutine
 * then starts MainRoutine, which runs StartSpins, MultiplierRoutine and EndRoutine in that order.
 * Skip can cut in at any point: it stops the main coroutine, jumps the grid to the final play and
 * starts EndRoutine from the grid's callback. StickyCoins, Multipliers, the merge flags and
 * m_AudioPool are shared by all of these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using _Core._Scripts.Utility;
using DG.Tweening;
using QuavoVia.Pool;
using Newtonsoft.Json.Serialization;
using ScriptsSharedByGames.Utils;
using Spine;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using com.telbeno.cabinet.context;

namespace Games.ZR._Scripts
{
    /// <summary>
    /// Sequences the bonus over a ZRMultiplierHnRGrid. It reads every play from
    /// gridData.freeplaysData, and the last play holds the final symbols and values used by the
    /// closing reveal, the prize collection and Skip.
    /// </summary>
    public class ZRMultiplierHnRPlaysBonus : ZRBonusBase
    {
        /// <summary>
        /// Per-symbol split of the multiplier, filled by ManipulateFreeplays through
        /// GetMultiplierParts. Its length, one entry per multiplier symbol in the final play,
        /// decides which branch Skip takes.
        /// </summary>
        public List<int> Multipliers;

        [SerializeField]
        private Transform totalPrizeTransform;
        
        [SerializeField]
        private TextMeshProUGUI bangUpText;
        
        [SerializeField] 
        private List<SymbolType> jackpotSymbols;
        /// <summary>
        /// Read-only view of the serialized list. MultiplierRoutine, StartSpins and
        /// SetBaseGameSymbolsAsInitial use it to tell jackpot coins apart from blank coins.
        /// </summary>
        public ReadOnlyCollection<SymbolType> JackpotSymbols => jackpotSymbols.AsReadOnly();
        
        [SerializeField]
        private Transform WinTextAnchor;

        /// <summary>
        /// Seconds the bang-up text takes to fly from a slot's prize text to WinTextAnchor during
        /// collection; MultiplierRoutine waits for the tween before it adds the prize.
        /// </summary>
        [SerializeField]
        private float moveTextDuration;


        [Header("Timing configuration")]
        [SerializeField]
        private float shrinkSpeed = 0.5f;

        /// <summary>
        /// Pause after MultiplierRoutine and before the win field is updated and the end routine
        /// starts.
        /// </summary>
        [SerializeField]
        private float startPrizeStageInterval = 1f;

        [SerializeField]
        private float levelUpApplyEffectInterval = 1.5f;

        /// <summary>
        /// Offset added to a slot's prize text position, so the bang-up text appears next to the
        /// coin being collected.
        /// </summary>
        [SerializeField]
        private Vector3 bangUpTextOffset;

        [SerializeField]
        private float punchValue;

        #region SFX

        [Header("SFX")] [SerializeField]
        private CustomAudioClip coinToReelSfx;

        [SerializeField]
        private CustomAudioClip m_CoinLandSfx;

        [SerializeField]
        private CustomAudioClip m_JackpotCoinSfx;
        
        [SerializeField]
        private CustomAudioClip m_Wild4LandSfx;

        [SerializeField]
        private CustomAudioClip m_WinCollectionSfx;

        [SerializeField]
        private CustomAudioClip m_MergedBuffaloWinSfx;

        [SerializeField]
        private CustomAudioClip m_MergedBuffaloSfx;

        [SerializeField]
        private CustomAudioClip m_MultiplierZapSfx;

        [SerializeField]
        private CustomAudioClip m_TransitionSfx;

        [SerializeField]
        private CustomAudioClip m_MultiplierSymbolLandSfX;

        [SerializeField]
        private CustomAudioClip CongatulationsLoopSfX;

        /// <summary>
        /// Handle for the merged-buffalo timeline sound. It is stopped on Skip, at the start of
        /// EndRoutine and when the grid reports its reveal-out has ended; each merge overwrites it.
        /// </summary>
        private AudioPoolObject m_AudioPool;

        #endregion

        [SerializeField]
        private ZRMultiplierHnRGrid grid;

        [SerializeField]
        private AnimationReferenceAsset m_MultiplierZap;

        [SerializeField]
        private SkeletonGraphic m_MultiplierZapsAnimationGameObject;

        [SerializeField]
        private SymbolType m_MaxJackpotSymbol;

        /// <summary>
        /// Slots locked during this bonus. A slot is added only after a Contains check, so it
        /// appears once. When 15 entries are reached, StartSpins stops spinning and jumps to the
        /// final reveal.
        /// </summary>
        private readonly List<ZRGridSlotBase> m_StickyCoins = new List<ZRGridSlotBase>();
        public List<ZRGridSlotBase> StickyCoins => m_StickyCoins;
        
        private ZRFreeplaysData m_FreeplaysData;
        /// <summary>
        /// Spins since the last new sticky coin. It goes up by one after each spin and drops back
        /// to 0 whenever a new coin locks, and it is shown as "n OF m_TotalPlays".
        /// </summary>
        private int currentPlayCount;
        private int currentWinValue;
        /// <summary>
        /// Size of the respin counter. It is also the symbol count used for the grand paytable
        /// lookup and the number of plays removed on a grand result.
        /// </summary>
        private const int c_TOTALPLAYSCOUNT = 3;
        private int rowUnlockIndex;
        private int m_TotalPlays = c_TOTALPLAYSCOUNT;

        #region Multiplier Bonus Variables

        [SerializeField]
        private Animator m_MultiplierMergeAnimator;

        [SerializeField]
        private SpriteRenderer m_MultiplierMergeSprite;

        [SerializeField]
        private Color m_MultiplierMergeSpriteDarkColor;

        [SerializeField]
        private SpriteRenderer m_MultiplierValueSprite;

        [SerializeField]
        private Sprite[] m_MultiplierValueSprites;

        [SerializeField]
        private ImageButton m_VideoDeckSkipButton;

        [SerializeField]
        private List<GameObject> m_VideoDeckObjectsToDisable;

        [SerializeField]
        private ParticleSystem m_MultiplierValueSpritePFX;

        // Animator state hashes
        private readonly int m_MultiplierMergeHash = Animator.StringToHash("Tall Buffalo Merge Intro");
        private readonly int m_MultiplierLoopHash = Animator.StringToHash("Loop");
        private readonly int m_MultiplierTwoMergeHash = Animator.StringToHash("2_Symbols_Merge");
        private readonly int m_MultiplierTwoMergeIdleHash = Animator.StringToHash("2_Idle");

        /// <summary>
        /// Set once the three-part buffalo has merged in StartSpins, so the merge animation plays
        /// only once per bonus; Setup clears both flags.
        /// </summary>
        private bool m_BuffaloMerged = false;
        private bool m_BuffaloTwoMerged = false;
        private Vector3 m_PunchScaleForCollectorTexts = new Vector3(1.1f, 1.1f, 1f);
        /// <summary>
        /// Cached yield instructions that are reused on every spin, so no new wait object is
        /// allocated each time.
        /// </summary>
        private readonly WaitForSeconds m_WaitAfterSpinForNextSpin = new WaitForSeconds(0.8f);
      
        private readonly WaitForSeconds m_WaitForPopupToEnable = new WaitForSeconds(1.5f);

        #endregion

        /// <summary>
        /// Static, so all instances share it; it is the delay between the value punch, the zap and
        /// the final darkening in MultiplySequence.
        /// </summary>
        private static readonly WaitForSeconds m_WaitForZapToUpgrade = new WaitForSeconds(0.615f);

        private static readonly System.Random s_random = new System.Random();

        [SerializeField]
        private SymbolType grandSymbol;

        /// <summary>
        /// Symbol and prize of each slot, captured in TransitionInRoutineInternal just before the
        /// starting symbols are swapped in; Setup clears it for each bonus.
        /// </summary>
        private readonly List<(SymbolType symbol, int value)> initialPlaySymbols = new();

        /// <summary>
        /// Sorting order for locked slots, so they draw above unlocked ones. Wild4 slots use
        /// FRONT_LAYER_ORDER + 5 so they sit above the other locked coins.
        /// </summary>
        private const int FRONT_LAYER_ORDER = 50;
        private const int DEFAULT_LAYER_ORDER = 10;

        /// <summary>
        /// Subscribes once for the component's lifetime: the reveal-out event stops the
        /// merged-buffalo sound, and each slot symbol plays its idle breaker when its trigger
        /// animation ends. Each lambda captures its own slotSymbol, because that variable is
        /// declared inside the loop.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            bangUpText.gameObject.SetActive(false);

            grid.OnRevealSymbolsOutEndedEvent += () => { Singleton<SoundManager>.Instance?.StopSource(m_AudioPool); };

            for (int i = 0; i < grid.slotsList.Count; i++)
            {
                var slotSymbol = (grid.slotsList[i] as ZRGridSlot).GetSlotSymbol<ZRGridSlotSymbol>();
                slotSymbol.OnTriggerEndEvent += () =>
                {
                    slotSymbol.PlayIdleBreaker();
                };
            }
        }

        /// <summary>
        /// Brings all per-bonus state back to its starting values: sprite colours, the animator's
        /// speed, panel totals, counters, flags, sticky slots and the captured initial symbols. Its
        /// last step is to rewrite the free plays, before any spin reads them.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            m_MultiplierMergeSprite.color = Color.white;
            m_MultiplierValueSprite.color = Color.white;
            m_MultiplierMergeAnimator.gameObject.SetActive(false);
            m_MultiplierMergeAnimator.speed = 1f;
            bangUpText.gameObject.SetActive(false);
            infoPanel.gameObject.SetActive(true);
            infoPanel.SetTotalWin(0);
            infoPanel.SetCash(0);
            SkipButton.Disabled = true;
            // Must be assigned before ManipulateFreeplays, which reads m_FreeplaysData for its
            // multiplier passes and returns early if it is null.
            m_FreeplaysData = gridData.freeplaysData as ZRFreeplaysData;
            currentWinValue = 0;
            currentPlayCount = 0;
            rowUnlockIndex = -1;
            SetPlayCount();
            m_TotalPlays = c_TOTALPLAYSCOUNT;
            m_BuffaloMerged = false;
            m_BuffaloTwoMerged = false;
            this.m_MultiplierValueSprite.sprite = null;
            infoPanel.SetTotalPlays(m_TotalPlays);
            StickyCoins.Clear();
            initialPlaySymbols.Clear();
            ManipulateFreeplays();
        }

        /// <summary>
        /// Rewrites the server plays in place before any spin. It strips three plays on a grand
        /// result, blanks the grand add-on symbol, folds add-on multiplier symbols into
        /// MultiplierHnRPlays, splits the multiplier across those symbols and zeroes their shown
        /// values. StartSpins, MultiplierRoutine and Skip all read the result.
        /// </summary>
        void ManipulateFreeplays()
        {
            //If the total prize equals the grand prize, remove the grand plays
            var paytable = Singleton<AbstractGameController>.Instance.ServerData.GetCurrentPaytable();
            int grandPrize = 0;
            // Looks up the grand symbol's prize for three of a kind. If no element is found,
            // grandPrize stays 0, so a totalPrize of 0 also takes the removal branch.
            var paytableElement = paytable.GetPaytableElement(grandSymbol, true, c_TOTALPLAYSCOUNT);
            if (paytableElement != null)
                grandPrize = paytableElement.prize; ;

            bool hasgrandplay = gridData.totalPrize == grandPrize;
            var freeplay = gridData.freeplaysData as ZRFreeplaysData;
            if (hasgrandplay)
            {
                var playlist = freeplay.plays.ToList();
                // Removes three plays that end just before the last one, so the final play is
                // kept. With 10 plays the start index is 10 - 3 - 1 = 6, so indices 6, 7 and 8 go
                // and the old last play becomes index 6. With fewer than four plays the start
                // index is negative and RemoveRange throws.
                playlist.RemoveRange(playlist.Count - c_TOTALPLAYSCOUNT - 1, c_TOTALPLAYSCOUNT);
                freeplay.plays = playlist.ToArray();
            }

            //Remove Grand Symbol From plays
            int playsCount = freeplay.PlaysCount;
            // Covers every play, including play 0, so the grand add-on symbol shows as Blank
            // wherever it appears.
            for (int i = 0; i < playsCount; i++)
            {
                var data = freeplay.plays[i];
                for (int j = 0; j < data.symbols.Length; j++)
                {
                    if (data.symbols[j] == SymbolType.MultiplierHnRPlaysAddOnBonusGrand)
                        data.symbols[j] = SymbolType.Blank;
                }
            }

            gridData.freeplaysData = freeplay;

            // Replace add-on multiplier symbols with the plain multiplier symbol for play index 1..N
            if (m_FreeplaysData == null || m_FreeplaysData.plays == null)
                return;

            // Starts at index 1, matching StartSpins, which also begins at play 1; play 0 keeps
            // its add-on multiplier symbols.
            for (int i = 1; i < m_FreeplaysData.PlaysCount; i++)
            {
                var play = m_FreeplaysData.plays[i];
                if (play?.symbols == null) continue;

                for (int j = 0; j < play.symbols.Length; j++)
                {
                    var sym = play.symbols[j];
                    if (sym == SymbolType.MultiplierHnRPlaysAddOnBonusMulti2 ||
                        sym == SymbolType.MultiplierHnRPlaysAddOnBonusMulti3)
                    {
                        play.symbols[j] = SymbolType.MultiplierHnRPlays;
                    }
                }
            }

            // Counts MultiplierHnRPlays in the last play after the folding above, so the former
            // add-on symbols are counted too. For example, a FreeplayMultiplier of 5 with three
            // such symbols gives three parts that sum to 5 and contain no 1.
            Multipliers = GetMultiplierParts(gridData.FreeplayMultiplier, freeplay.plays[freeplay.plays.Length - 1].symbols.Count(s => s == SymbolType.MultiplierHnRPlays));
            
            for (int i = 1; i < m_FreeplaysData.PlaysCount; i++)
            {
                var play = m_FreeplaysData.plays[i];
                if (play?.symbols == null) continue;

                for (int j = 0; j < play.symbols.Length; j++)
                {
                    if (play.symbols[j] == SymbolType.MultiplierHnRPlays)
                    {
                        // Set symbolValue to 0 for multipliers
                        play.symbolValues[j] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the bonus after the transition in the following order: lock the base-game coins,
        /// leave the manual hardware context, run the spins, collect the prizes, then hand off to
        /// EndRoutine. The isSkipped checks after each wait stop this routine once Skip has taken
        /// over.
        /// </summary>
        protected override IEnumerator MainRoutine()
        {
            // First, setting initial said of the game (values and prizes) and then animate it (animations of appearing of the symbols actually)
            SetBaseGameSymbolsAsInitial(gridData.symbols, gridData.symbolValues);
            GameTerminal.Instance.hardwareControl.contextExit(ControlContext.MANUAL_BONUS);
            yield return YieldInstructionUtility.RequestWaitForSeconds(0.25f, true);

            if (isSkipped) yield break;
            grid.gameObject.SetActive(true);
            ZRFeederCollector.ResetRainBGVideoLevel();
            SkipButton.Disabled = false;

            Singleton<AbstractGameController>.Instance.TakeGameRecall("Feature Started");
            yield return StartCoroutine(StartSpins());

            if (isSkipped) yield break;

            SkipButton.Disabled = true;

            yield return MultiplierRoutine();

            grid.ChangeRevealCurves(false);
            yield return WaitForSecondsCustom.Get(startPrizeStageInterval);

            UpdateWinFieldText();
            
            // Cleared before EndRoutine starts, so a later Skip call finds no main coroutine to
            // stop.
            this.bonusMainCoroutine = null;
            StartCoroutine(EndRoutine());
        }

        /// <summary>
        /// Handles symbol-by-symbol BangUp effects
        /// </summary>
        /// <returns>Enumerator for coroutine</returns>
        private IEnumerator MultiplierRoutine()
        {
            SkipButton.Disabled = true;

            var winPrize = 0;
            bangUpText.gameObject.SetActive(true);
            int slotCount = this.grid.slotsList.Count;
            // Three lists set the collection order: GrandBlank slots first, then jackpot coins,
            // then every other locked coin. Slots whose symbol is not in LockedCoinSymbols are not
            // collected.
            var multiplierSlots = new List<int>();
            var jackpotSlots = new List<int>();
            var blankCoinSlots = new List<int>();
            for (int slotIndex = 0; slotIndex < slotCount; slotIndex++)
            {
                if (isSkipped)
                {
                    yield break;
                }

                var slot = this.grid.slotsList[slotIndex] as ZRGridSlot;
                if (slot != null && gameController.LockedCoinSymbols.Contains(slot.Symbol))
                {
                    if (slot.Symbol == SymbolType.GrandBlank)
                    {
                        multiplierSlots.Add(slotIndex);
                        continue;
                    }
                    else if (JackpotSymbols.Contains(slot.Symbol))
                    {
                        jackpotSlots.Add(slotIndex);
                        continue;
                    }
                    else
                    {
                        blankCoinSlots.Add(slotIndex);
                    }
                }
            }

            // The lists do not change after this point, so the order is fixed. For example, a
            // GrandBlank at slot 4, a jackpot at slot 1 and blank coins at slots 0 and 7 are
            // collected as 4, 1, 0, 7.
            var slotListOrder = multiplierSlots.Concat(jackpotSlots).Concat(blankCoinSlots);
            foreach (var index in slotListOrder)
            {
                if (isSkipped)
                {
                    yield break;
                }
                var slot = this.grid.slotsList[index] as ZRGridSlot;
                if (slot == null) continue;

                var slotPrize = slot.SlotPrize;

                // Blank symbol's prize is shown on this stage
                if (!JackpotSymbols.Contains(slot.Symbol))
                {
                    // Non-jackpot coins show the prize already stored on the slot.
                    this.bangUpText.text = PulltabsUtility.FormatCash(slotPrize);
                }
                else
                {
                    // Jackpot values come from the final play's symbolValues, because
                    // SetBaseGameSymbolsAsInitial showed 0 for jackpots and the final reveal set
                    // their values only on the slot text.
                    var prevPlayData = gridData.freeplaysData.plays[^1];
                    var jackpotValue = prevPlayData.symbolValues[index];

                    this.bangUpText.text = PulltabsUtility.FormatCash(jackpotValue);
                    slotPrize = jackpotValue;

                    //replace the jackpot symbol with proper blank
                    var currentSymbol = slot.Symbol;
                    // Uses a matching blank symbol if the current symbol is in
                    // LockedHnRBlankCoinSymbol; otherwise it falls back to the list's first entry.
                    // The coin then shows as a blank coin that carries the jackpot prize.
                    var blankSymbol =
                        gameController.LockedHnRBlankCoinSymbol.FirstOrDefault(s => s.Equals(currentSymbol));

                    if (!gameController.LockedHnRBlankCoinSymbol.Contains(currentSymbol))
                    {
                        blankSymbol = gameController.LockedHnRBlankCoinSymbol[0];
                    }

                    slot.SetSymbol(blankSymbol);
                }

                this.bangUpText.transform.position = slot.PrizeTextTRansform.position + bangUpTextOffset;
                slot.ShowPrize(slotPrize);

                slot.SetPrizeColor(true);

                slot.SetFocused(false, false);

                slot.GetSlotSymbol<ZRGridSlotSymbol>().PlayStaticAnim();

                slot.SetFocused(false, true);
                m_WinCollectionSfx.Play();

                // Waits for the text tween to reach WinTextAnchor before adding the prize, so the
                // total changes as the text arrives.
                yield return this.bangUpText.transform.DOMove(WinTextAnchor.position, moveTextDuration).WaitForCompletion();

                this.bangUpText.text = string.Empty;
                // Running sum of the collected prizes; coins of 50, 100 and 25 show totals of 50,
                // 150 and 175 in turn.
                winPrize = winPrize + slotPrize;
                infoPanel.SetTotalWin(winPrize);

                yield return YieldInstructionUtility.RequestWaitForSeconds(0.25f, true);
            }

            this.bangUpText.gameObject.SetActive(false);

            // The multiplier sequence runs only if the final play's first column holds horn, body
            // and feet in order.
            if (CheckMultiplier(m_FreeplaysData.plays[^1]))
                yield return StartCoroutine(MultiplySequence(gridData.FreeplayMultiplier));
        }
        /// <summary>
        /// Reads column 0 of the grid in steps of four and tests whether the first three positions
        /// of a group are horn, body and feet. Because match is reassigned on each pass, the result
        /// comes from the last group the loop visits.
        /// </summary>
        private bool CheckMultiplier(AbstractGridData play)
        {
            SymbolType[] columnSymbols = play.symbols.GetColumnSymbols(0, grid.Bounds);
            bool match = false;
            for (int index = 0; index < columnSymbols.Length; index += 4)
            {
                match = columnSymbols[index] == gameController.BuffaloMultiplierHornSymbol &&
                        columnSymbols[index + 1] == gameController.BuffaloMultiplierBodySymbol &&
                        columnSymbols[index + 2] == gameController.BuffaloMultiplierFeetSymbol;
            }

            return match;
        }


        /// <summary>
        /// Writes each play's symbols and values to the bonus debug log. A null array is printed as
        /// "null" with length -1, and a null play is logged and skipped.
        /// </summary>
        private void LogFreeplaysDetails()
        {
            if (m_FreeplaysData == null)
            {
                logger.PLAYER_DEBUG(GameLogCategory.BONUS, "[Freeplays] m_FreeplaysData == null");
                return;
            }

            logger.PLAYER_DEBUG(GameLogCategory.BONUS,
                $"[Freeplays] PlaysCount={m_FreeplaysData.PlaysCount} plays.Length={(m_FreeplaysData.plays == null ? 0 : m_FreeplaysData.plays.Length)}");

            if (m_FreeplaysData.plays == null)
                return;

            for (int i = 0; i < m_FreeplaysData.plays.Length; i++)
            {
                var play = m_FreeplaysData.plays[i];
                if (play == null)
                {
                    logger.PLAYER_DEBUG(GameLogCategory.BONUS, $"[Freeplays] play[{i}] == null");
                    continue;
                }

                var s = play.symbols;
                var v = play.symbolValues;

                string symbolsStr = s == null ? "null" : string.Join(",", s.Select(x => x.ToString()));
                string valuesStr = v == null ? "null" : string.Join(",", v.Select(x => x.ToString()));

                logger.PLAYER_DEBUG(GameLogCategory.BONUS,
                    $"[Freeplays] play[{i}] symbols.Length={(s == null ? -1 : s.Length)} symbols={symbolsStr} symbolValues.Length={(v == null ? -1 : v.Length)} values={valuesStr}");
            }
        }

        /// <summary>
        /// Spins grid over the free plays
        /// </summary>
        /// <returns>Enumerator for coroutine</returns>
        private IEnumerator StartSpins()
        {
            // The reveal-finished handler clears this flag, so the loop below can wait for each
            // spin to end.
            bool spinning = true;
            this.grid.OnRevealFinishedEvent -= () => spinning = false;
            this.grid.OnRevealFinishedEvent += () => spinning = false;

            if (this.isSkipped == true)
            {
                yield break;
            }
            LogFreeplaysDetails();
            // Play 0 is not spun here; the bonus opens on the base-game symbols that
            // SetBaseGameSymbolsAsInitial locked.
            for (int playIndex = 1; playIndex < m_FreeplaysData.PlaysCount; playIndex++)
            {
                // Bonus skipped or grid full: reveal the final symbols right away
                if (this.isSkipped || StickyCoins.Count == 15)
                {
                    // Takes its data from the final play. Only slots showing Wild4 are revealed,
                    // each with its intro animation, a one-second pause and then its final value,
                    // before the routine exits.
                    var finalPlaySymbols = m_FreeplaysData.plays[^1].symbols;
                    for (int i = 0; i < this.grid.slotsList.Count; i++)
                    {
                        var gridSlot = this.grid.slotsList[i] as ZRGridSlot;
                        if (gridSlot.Symbol != SymbolType.Wild4)
                            continue;

                        gridSlot.ShowPrize(0);
                        gridSlot.SetSortingOrder(FRONT_LAYER_ORDER + 5);
                        gridSlot.SetSymbol(finalPlaySymbols[i]);
                        m_Wild4LandSfx?.Play();
                        gridSlot.GetSlotSymbol<ZRGridSlotSymbol>().PlayJackpotIntroAnimation();

                        yield return new WaitForSeconds(1);

                        gridSlot.PrizeValueText.gameObject.SetActive(true);
                        m_JackpotCoinSfx?.Play();
                        gridSlot.ShowPrize(m_FreeplaysData.plays[^1].symbolValues[i]);
                        gridSlot.PrizeValueText.enabled = true;

                        yield return YieldInstructionUtility.RequestWaitForSeconds(1f, true);
                    }

                    yield return m_WaitAfterSpinForNextSpin;
                    yield break;
                }

                var playData = m_FreeplaysData.plays[playIndex] as ZRGridData;

                // On every play except the last, jackpot symbols that land on unlocked slots are
                // shown as Wild4, which keeps the jackpot hidden until the final reveal. The last
                // play keeps its real symbols.
                for (int i = 0; i < this.grid.slotsList.Count; i++)
                {
                    var slot = this.grid.slotsList[i] as ZRGridSlot;
                    if (playIndex < m_FreeplaysData.PlaysCount - 1 && !StickyCoins.Contains(slot) && playData.symbols[i].In(gameController.JackpotSymbols))
                    {
                        playData.symbols[i] = SymbolType.Wild4;
                    }
                }

                this.grid.PlayWithData(playData);

                // Set again for this spin; the WaitUntil below checks it every frame until the
                // reveal-finished handler clears it.
                spinning = true;
                
                this.currentPlayCount++;
                SetPlayCount();

                yield return new WaitUntil(() => !spinning);

                Singleton<AbstractGameController>.Instance.TakeGameRecall($"Reveal Ended{currentPlayCount}");
                var previousPlaySymbols = gridData.currentTicket.play.freeplays[playIndex].play;
                bool landsfxplayed = false;
                // Walks the slots from last to first. Only the first new coin in a spin plays the
                // land sound, while the symbol-specific sounds play for each new coin.
                for (int i = this.grid.slotsList.Count - 1; i >= 0; i--)
                {
                    var gridSlot = this.grid.slotsList[i] as ZRGridSlot;
                    if (gameController.ZRStickySymbols.Contains(gridSlot.Symbol) &&
                        !StickyCoins.Contains(gridSlot))
                    {
                        StickyCoins.Add(gridSlot);

                        if (!landsfxplayed)
                        {
                            m_CoinLandSfx.Play();
                            landsfxplayed = true;
                        }

                        if(gridSlot.Symbol ==  SymbolType.Wild4)
                            m_Wild4LandSfx?.Play();
                        
                        if (gridSlot.Symbol == SymbolType.MultiplierHnRPlays)
                            m_MultiplierSymbolLandSfX?.Play();

                        if (JackpotSymbols.Contains(gridSlot.Symbol))
                            m_JackpotCoinSfx?.Play();

                        if (gridSlot.Symbol != SymbolType.GrandBlank)
                        {
                            gridSlot.GetSlotSymbol<ZRGridSlotSymbol>()?.TriggerAnimation();
                        }
                        else
                        {
                            gridSlot.PrizeValueText.enabled = true;
                        }

                        gridSlot.PrizeTextTriggerAnimation();

                        Singleton<AbstractGameController>.Instance.TakeGameRecall($"Coin Collected {StickyCoins.Count}");
                        gridSlot.SetSortingOrder(FRONT_LAYER_ORDER);
                        
                        if(gridSlot.Symbol != SymbolType.MultiplierHnRPlays)
                            gridSlot.SetSlotColor(Color.white);
                        
                        // A new coin resets the respin counter, so the display restarts at "0 OF
                        // 3".
                        currentPlayCount = 0;
                        SetPlayCount();
                        
                        if (gridSlot.Symbol == SymbolType.Wild4)
                            gridSlot.SetSortingOrder(FRONT_LAYER_ORDER + 5);
                    }

                    // Multiplier parts are raised to the front layer on every spin, even when they
                    // were already sticky.
                    if (gridSlot.Symbol == SymbolType.MultiplierHnRPlays)
                        gridSlot.SetSortingOrder(FRONT_LAYER_ORDER);
                }
                
                // Records that a play showed exactly two multiplier parts; only this flag is set
                // here.
                if (!m_BuffaloTwoMerged)
                {
                    if (playData.symbols.Count(s => s == SymbolType.MultiplierHnRPlays) == 2)
                    {
                        m_BuffaloTwoMerged = true;
                    } 
                }
                
                // Show multiplier Bonus once all three multiplier parts are in place
                if (CheckMultiplier(playData) && !m_BuffaloMerged && playData.symbols.Count(s => s == SymbolType.MultiplierHnRPlays) == 3)
                {
                    // The flag stops the merge from replaying on later spins.
                    m_BuffaloMerged = true;
                    MergeBuffalo();
                    // The sprite index is the multiplier minus one, so a multiplier of 3 shows
                    // m_MultiplierValueSprites[2].
                    this.m_MultiplierValueSprite.sprite =
                        this.m_MultiplierValueSprites[gridData.FreeplayMultiplier - 1];
                    yield return m_WaitForPopupToEnable;
                }

                yield return m_WaitAfterSpinForNextSpin;
            }

            // After the last spin, slots still showing Wild4 or a Multiplier variant switch to
            // their final-play symbol and reveal the final value one by one, with a one-second
            // pause for each.
            var lastPlaySymbols = m_FreeplaysData.plays[^1].symbols;
            for (int i = 0; i < this.grid.slotsList.Count; i++)
            {
                var gridSlot = this.grid.slotsList[i] as ZRGridSlot;
                if (gridSlot.Symbol == SymbolType.Wild4 || gridSlot.Symbol == SymbolType.Multiplier ||
                    gridSlot.Symbol == SymbolType.MultiplierLower ||
                    gridSlot.Symbol == SymbolType.MultiplierUpper)
                {
                    gridSlot.ShowPrize(0);
                    gridSlot.PrizeValueText.enabled = false;
                    gridSlot.SetSymbol(lastPlaySymbols[i]);
                    if (gridSlot.Symbol == SymbolType.Wild4)
                        m_Wild4LandSfx?.Play();
                    gridSlot.GetSlotSymbol<ZRGridSlotSymbol>().PlayJackpotIntroAnimation();

                    yield return new WaitForSeconds(1);

                    gridSlot.PrizeValueText.gameObject.SetActive(true);
                    gridSlot.ShowPrize(m_FreeplaysData.plays[^1].symbolValues[i]);
                    gridSlot.PrizeValueText.enabled = true;

                    yield return YieldInstructionUtility.RequestWaitForSeconds(1f, true);
                }
            }
             yield return m_WaitAfterSpinForNextSpin;
        }

        /// <summary>
        /// Sets symbols and prize from base game if it's initial position in bonus
        /// </summary>
        /// <param name="symbols">Initial symbols</param>
        /// <param name="values">Symbol values</param>
        private void SetBaseGameSymbolsAsInitial(SymbolType[] symbols, int[] values)
        {
            // Locks every base-game buffalo symbol as a sticky coin and shows it at once on the
            // front layer, playing the sound that matches its symbol.
            for (int i = 0; i < this.grid.slotsList.Count; i++)
            {
                var slot = this.grid.slotsList[i] as ZRGridSlot;
                var value = values[i];
                var symbol = symbols[i];

                if (gameController.BuffaloSymbols.Contains(symbol) && !StickyCoins.Contains(slot))
                {
                    StickyCoins.Add(slot);
                    slot.SetSymbol(symbol);
                    if (symbol == SymbolType.Wild4)
                        m_Wild4LandSfx?.Play();
                    if (symbol == SymbolType.MultiplierHnRPlays)
                        m_MultiplierSymbolLandSfX.Play();
                    if (JackpotSymbols.Contains(symbol))
                        m_JackpotCoinSfx?.Play();

                    // Jackpot coins show 0 here; their real value is taken from the final play
                    // later, in MultiplierRoutine.
                    if (JackpotSymbols.Contains(symbol))
                        value = 0;

                    slot.HighlightSlot(value, true);
                    slot.AppearRaw();
                    slot.SetSortingOrder(FRONT_LAYER_ORDER);
                    slot.SetSlotColor(Color.white);
                }
            }
        }

        /// <summary>
        /// Distributes multiplier values over symbols
        /// </summary>
        /// <param name="multiplier">Multiplier value</param>
        /// <param name="symbolCount">Number of multiplication parts</param>
        /// <returns> a List with lenght mupultiplier cointaing value of mulitplied symbols</returns>
        private List<int> GetMultiplierParts(int multiplier, int symbolCount)
        {
            // With no multiplier symbols the result is an empty list, which sends Skip to its last
            // branch.
            if (symbolCount <= 0)
            {
                return new List<int>();
            }

            if (multiplier == 1)
            {
                // A multiplier of 1 yields a single random value in 2..4, because the upper bound
                // of Range for ints is exclusive, repeated for every symbol, for example [3, 3,
                // 3].
                return Enumerable.Repeat(UnityEngine.Random.Range(2, 5), symbolCount).ToList();
            }

            // Hands out the multiplier units one at a time to random parts, so the parts sum to
            // the multiplier; 5 units over 3 parts might give [3, 1, 1].
            int[] parts = Enumerable.Repeat(0, symbolCount).ToArray();
            for (int symbolIndex = 0; symbolIndex < multiplier; symbolIndex++)
            {
                parts[s_random.Next(symbolCount)]++;
            }

            // Each part equal to 1 is set to 0, and its unit moves to a different random part,
            // until no 1 remains. From [3, 1, 1], index 1 becomes 0 and, say, index 2 gains the
            // unit, giving [3, 0, 2]; the next pass finds no 1. Parts of 0 are allowed and the sum
            // is unchanged.
            int indexOf1 = Array.IndexOf(parts, 1);
            while (indexOf1 != -1)
            {
                parts[indexOf1] = 0;
                int randomIndex = s_random.Next(symbolCount);
                while (randomIndex == indexOf1)
                {
                    randomIndex = s_random.Next(symbolCount);
                }

                parts[randomIndex]++;
                indexOf1 = Array.IndexOf(parts, 1);
            }

            return parts.ToList();
        }

        /// <summary>
        /// Invokes special effect for merging Buffalo parts into one
        /// </summary>
        private void MergeBuffalo()
        {
            // Restores full colour after any earlier darkening, plays the merge intro state and
            // starts the looping win sound, whose handle is kept so it can be stopped later.
            this.m_MultiplierMergeSprite.color = Color.white;
            this.m_MultiplierValueSprite.color =  Color.white;
            this.m_MultiplierMergeAnimator.gameObject.SetActive(true);
            m_MergedBuffaloSfx.Play();
            this.m_MultiplierMergeAnimator.Play(m_MultiplierMergeHash);

            m_AudioPool = Singleton<SoundManager>.Instance.PlayTimeline(m_MergedBuffaloWinSfx);
        }

        private void MergeBuffaloTwoPair(int multiplierValue)
        {
            // Clears the value sprite and starts the merge sounds; the new timeline handle
            // replaces m_AudioPool.
            this.m_MultiplierValueSprite.sprite = null;
            m_MergedBuffaloSfx.Play();
            m_AudioPool = Singleton<SoundManager>.Instance.PlayTimeline(m_MergedBuffaloWinSfx);
        }



        /// <summary>
        /// In case multiplier value is higher than 1, applies multiplication sequence:
        /// Shows total multiplier value
        /// Zaps into Buffalo by different ways according
        /// Increases prize by multiplier value
        /// </summary>
        /// <param name="multiplierValue">Multiplier value</param>
        /// <returns>Enumerator for coroutine</returns>
        private IEnumerator MultiplySequence(int multiplierValue)
        {
            if (this.isSkipped)
            {
                yield break;
            }

            // Shows the value sprite at index multiplierValue - 1, so the value must be at least 1
            // and within the sprite array.
            m_MultiplierValueSpritePFX.Play();
            this.m_MultiplierValueSprite.sprite = this.m_MultiplierValueSprites[multiplierValue - 1];
            this.m_MultiplierValueSprite.transform.DOPunchScale(this.m_PunchScaleForCollectorTexts, 0.3f, 1, 0.1f);
            yield return m_WaitForZapToUpgrade;

            // Tracks are cleared so the zap starts from its first frame, even if an earlier
            // animation is still on track 0.
            this.m_MultiplierZapsAnimationGameObject.AnimationState.ClearTracks();
            m_MultiplierZapSfx.Play();
            this.m_MultiplierZapsAnimationGameObject.AnimationState.SetAnimation(0, this.m_MultiplierZap, false);

            yield return m_WaitForZapToUpgrade;

            // After the second wait, the merged buffalo is darkened and its animator is frozen at
            // speed 0. Setup restores white and speed 1 for the next bonus.
            this.m_MultiplierMergeSprite.color = m_MultiplierMergeSpriteDarkColor;
            this.m_MultiplierValueSprite.color = m_MultiplierMergeSpriteDarkColor;

            this.m_MultiplierMergeAnimator.speed = 0f;
            // The shown total jumps to gridData.totalPrize; the collected sum is not multiplied
            // here.
            infoPanel.SetTotalWin(gridData.totalPrize);
        }

        /// <summary>
        /// Sets current play to info panel and onscreen debug text
        /// </summary>
        private void SetPlayCount()
        {
            // Builds the label from the counter and the total; a currentPlayCount of 2 with
            // m_TotalPlays of 3 gives "2 OF 3".
            infoPanel.SetPlay(currentPlayCount);
            var value = $"{currentPlayCount} OF {m_TotalPlays}";
            OnPlaysUpdated?.Invoke(value);
        }

        protected override void Skip()
        {
            // Stops the merge sound, the reel and the main coroutine first, so nothing else moves
            // the grid while it jumps to the final play.
            Singleton<SoundManager>.Instance?.StopSource(m_AudioPool);
            SkipButton.Disabled = true;
            isSkipped = true;
            grid.StopReel();
            if (bonusMainCoroutine != null)
            {
                StopCoroutine(bonusMainCoroutine);
            }
            
            // The final play's arrays are edited in place and then handed to SetHnRToLastPlay.
            var finalPlay = gridData.freeplaysData.plays[gridData.freeplaysData.PlaysCount - 1];
            var playSymbols = finalPlay.symbols;
            var playValues = finalPlay.symbolValues;
            var multis = Multipliers.Count;
            int multiplierIdx = 0;
            // With one or two parts, multiplier symbols show 0 and the merged buffalo is hidden.
            if (multis == 1 || multis == 2)
            {
                for (int i = 0; i < playSymbols.Length; i++)
                {
                    if (playSymbols[i] == SymbolType.MultiplierHnRPlays)
                    {
                        playValues[i] = 0; // set values for multipliers in case of Add 2 or less
                    }
                }

                this.m_MultiplierValueSprite.sprite = null; // In case of below i.e. 2 show no multiplier
                this.m_MultiplierMergeAnimator.gameObject.SetActive(false);
            }
            else if (multis == 3)
            {
                // With three parts, each multiplier symbol in scan order takes the next part;
                // Multipliers [2, 0, 3] give the first three multiplier slots 2, 0 and 3.
                for (int i = 0; i < playSymbols.Length; i++)
                {
                    if (playSymbols[i] == SymbolType.MultiplierHnRPlays &&
                        multiplierIdx < this.Multipliers.Count)
                    {
                        playValues[i] = this.Multipliers[multiplierIdx++];
                    }
                }

                this.m_MultiplierMergeAnimator.gameObject.SetActive(true);
                this.m_MultiplierMergeAnimator.Play(this.m_MultiplierLoopHash);
                this.m_MultiplierValueSprite.sprite =
                    this.m_MultiplierValueSprites[gridData.FreeplayMultiplier - 1]; // set multiplierSprite
            }
            else
            {
                // Covers an empty Multipliers list or more than three parts: no value sprite and
                // no merged buffalo.
                this.m_MultiplierValueSprite.sprite = null; // In case of below i.e. 2 show no multiplier
                this.m_MultiplierMergeAnimator.gameObject.SetActive(false);
            }


            // The callback runs once the grid shows the final play, and everything that ends the
            // bonus waits for it.
            this.grid.SetHnRToLastPlay(playSymbols, playValues, () =>
            {
                try
                {
                    // After setting last play, darken every slot that is neither a blank coin nor a jackpot
                    var blankSymbols = gameController?.BlankCoinSymbol;
                    var jackpots = gameController?.JackpotSymbols;
                    foreach (var slotCell in grid.slotsList)
                    {
                        if (slotCell == null) continue;
                        var zrSlot = slotCell as ZRGridSlot;
                        if (zrSlot == null) continue;
                        var sym = zrSlot.Symbol;
                        bool isLost = blankSymbols != null && blankSymbols.Contains(sym);
                        bool isWin = jackpots != null && jackpots.Contains(sym);

                        if (!isLost && !isWin)
                        {
                            zrSlot.Darken(true, false);
                            zrSlot.SetSlotColor(new Color(0.6f, 0.6f, 0.6f, 1)); // gray
                        }
                        else
                        {
                            zrSlot.Darken(false, false);
                            zrSlot.SetSlotColor(Color.white);
                        }
                    }
                }
                catch (Exception)
                {
                }

                // The counter is set to the full count, showing "3 OF 3", and the total is taken
                // from gridData.totalPrize.
                currentPlayCount = m_TotalPlays;
                SetPlayCount();
                infoPanel.SetTotalWin(gridData.totalPrize);
                Singleton<AbstractGameController>.Instance.TakeGameRecall("Skip", 0.5f);
                StartCoroutine(EndRoutine());
            });
        }
        
        /// <summary>
        /// Shows the end popup with the prize, raises the bonus-ended event, waits endpopupDelay,
        /// hides the popup and plays the transition out. It then clears the static isPlaying flag
        /// and hides the bonus scene. The growing-win panel is moved to the feature position for
        /// the duration and put back at the end.
        /// </summary>
        protected override IEnumerator EndRoutine()
        {
            growingWinParent_RectT.anchoredPosition = featureGrowingWinPos;
            SkipButton.Disabled = true;
            Singleton<AbstractGameController>.Instance.TakeGameRecall("Feature Ended");
            Singleton<SoundManager>.Instance?.StopSource(m_AudioPool);
            yield return new WaitForSeconds(0.5f);
            yield return endPopupController.ShowEndPopup(MoneyFormatter.formatWithoutSpace(prize, true));
            InvokeOnBonusEndedEvent(true);
            yield return new WaitForSeconds(endpopupDelay);
            logger.PLAYER_DEBUG(GameLogCategory.BONUS, "Start OUT Transition");

            yield return endPopupController.HidePopup();
            InvokeOnTransitionOutStartEvent();
            yield return TransitionOutRoutineInternal();
            bangUpText.gameObject.SetActive(false);
            
            // Play idle breaker symbols after transition out
            grid.PlayIdleBreakerForAll();

            // Static, so it is shared by every bonus instance.
            ZRBonusBase.isPlaying = false;

            bonusParentScene.SetActive(false);
            InvokeOnTransitionOutEndEvent();
            growingWinParent_RectT.anchoredPosition = defaultGrowingWinPos;
        }


        private void UpdateWinFieldText()
        {
            // Shows prize, the base class's value, in the total win field, replacing the collected
            // sum shown during MultiplierRoutine.
            infoPanel.SetTotalWin(prize);
        }
        protected override IEnumerator TransitionInRoutineInternal()
        {
            // Enables the video-deck objects, then starts the transition clip and its sound.
            m_VideoDeckObjectsToDisable.ForEach(x => x.SetActive(true));

            m_TransitionVideoPlayer.Play(m_TranstionInClip);

            m_TransitionSfx?.Play();
            // Waits until the video passes frame 15 before swapping the scene, so the base game is
            // hidden partway through the clip.
            while (m_TransitionVideoPlayer.VideoPlayer.frame <= 15)
            {
                yield return null;
            }

            SetBaseGameActiveState(false);
            grid.ChangeRevealCurves(true);
            grid.gameObject.SetActive(false);

            for (int i = 0; i < grid.slotsList.Count; i++)
            {
                var slot = grid.slotsList[i];
                var zrSlot = slot as ZRGridSlot;
                // Records each slot's current symbol and prize, then resets the slot to its
                // starting symbol, a zero prize and a darkened state ready for the bonus.
                initialPlaySymbols.Add((slot.Symbol, zrSlot.SlotPrize));
                slot.SetSymbol(grid.startingSymbols[i]);
                zrSlot.ShowPrize(0);
                zrSlot.Darken(true, true);
            }

            grid.ResetSortingOrder();
            SetBonusRendering(true);

            InvokeOnBonusTransitionInPointReach();

            yield return m_TransitionVideoPlayer.waitWhilePlaying;
            // The manual-bonus hardware context is entered only once the video ends. MainRoutine
            // leaves it again right after locking the base-game coins.
            GameTerminal.Instance.hardwareControl.contextEnter(ControlContext.MANUAL_BONUS, OnHardwareControlEvent);
            StartMainRoutine();
        }

        protected override IEnumerator TransitionOutRoutineInternal()
        {
            // Mirrors the transition in: after frame 15 the bonus rendering is turned off and the
            // base game shown again, and then the routine waits for the video to finish.
            m_TransitionVideoPlayer.Play(m_TranstionOutClip);

            m_TransitionSfx?.Play();

            while (m_TransitionVideoPlayer.VideoPlayer.frame <= 15)
            {
                yield return null;
            }

            SetBonusRendering(false);
            SetBaseGameActiveState(true);
            InvokeOnBonusTransitionOutPointReach();
            yield return m_TransitionVideoPlayer.waitWhilePlaying;
        }
    }
}
