/*
 * Plays a bonus round on its own grid, driven by a list of free plays that the server has already
 * decided. Setup resets the panels and counters and rewrites the play data. The transition-in
 * video swaps the base game out at a set frame and starts MainRoutine. MainRoutine runs
 * StartSpins, which reveals each play, keeps stick-listed coins in m_StickyCoins and extends a
 * column under each landed wild. It then moves each stuck coin's prize into the total and calls
 * EndRoutine. Skip stops both coroutines, draws the final state at once and calls EndRoutine too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using com.telbeno.cabinet.context;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Games.ZR._Scripts
{
    public class ZRExtendedPlaysBonus : ZRBonusBase
    {
        #region SERIALIZED_FIELDS

        /// <summary>
        /// Holds the bonus grid's slots in slot-index order; both the prize collection and the
        /// per-play wild and coin scans walk this list.
        /// </summary>
        [SerializeField]
        private List<ZRGridSlot> allHnRSlots;

        /// <summary>
        /// A floating text that carries each coin's prize from its slot to WinTextAnchor during
        /// collection; it is hidden outside that phase.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI bangUpText;

        [Header("Timing configuration")]
        [SerializeField]
        private float shrinkSpeed = 0.5f;

        [SerializeField]
        private float startPrizeStageInterval = 1;

        [SerializeField]
        private float levelUpApplyEffectInterval = 1.5f;

        [SerializeField]
        private float TriggerAnimationWait = 1.25f;

        /// <summary>
        /// Indexed as one entry per inner column: grid column 1 uses entry 0, column 2 uses entry 1
        /// and column 3 uses entry 2, both in StartSpins and in Skip.
        /// </summary>
        [SerializeField]
        private List<ZRExtendingColumn> extendingColumns;

        [SerializeField]
        private List<SpriteRenderer> slotsToEnable;

        /// <summary>
        /// Symbols that stay in place once revealed and count toward the collected prize.
        /// </summary>
        [SerializeField]
        private SymbolType[] symbolsToStick;

        [SerializeField]
        public SymbolType wildSymbol;

        [SerializeField]
        private SymbolType unrevealedSlot;

        /// <summary>
        /// Paired by index with jackpotTexts in Setup, so both lists must keep the same order.
        /// </summary>
        [SerializeField]
        private List<SymbolType> jackpotSymbols;

        [SerializeField]
        private List<TextMeshPro> jackpotTexts;

        [SerializeField]
        private Transform WinTextAnchor;

        [SerializeField]
        private float moveTextDuration;

        [SerializeField]
        private Vector3 bangUpTextOffset;

        [Header("SFX")]
        [SerializeField]
        private CustomAudioClip coinToReelSfx;

        [SerializeField]
        private CustomAudioClip coinLandSfx;

        [SerializeField]
        private CustomAudioClip winCollectionSfx;

        [SerializeField]
        private CustomAudioClip wildWinSfx;

        [SerializeField]
        private List<TweenerDataTypeTransform> m_WinMeters = new List<TweenerDataTypeTransform>();

        [SerializeField]
        private SpriteMask baseGridMask;

        [SerializeField]
        private ZRExtendingHnRGrid grid;

        #endregion

        #region FIELDS

        public ReadOnlyCollection<SymbolType> JackpotSymbols => jackpotSymbols.AsReadOnly();

        private ZRFreeplaysData m_FreeplaysData;

        public SymbolType[] SymbolsToStick => symbolsToStick;
        /// <summary>
        /// Read-only access to the coins held so far this round; Setup clears it.
        /// </summary>
        public List<ZRGridSlotBase> StickyCoins => m_StickyCoins;

        private readonly List<ZRGridSlotBase> m_StickyCoins = new List<ZRGridSlotBase>();

        /// <summary>
        /// Plays since the last new coin stuck; StartSpins resets it to 0 whenever a coin sticks
        /// and Skip sets it to the total.
        /// </summary>
        private int currentPlayCount;

        /// <summary>
        /// Kept so that Skip can stop the reveal loop as well as the main coroutine.
        /// </summary>
        private Coroutine m_SpinsCoroutine;

        private static readonly WaitForSeconds m_WaitForUserRegisterSkip = new WaitForSeconds(2f);
        private static readonly WaitForSeconds m_WaitForShrinkReels = new WaitForSeconds(0.5f);

        /// <summary>
        /// The denominator in the "X OF Y" play text; Setup sets it back to 3 each round.
        /// </summary>
        private int CurrentTotalPlays = 3;
        private const int c_TOTALPLAYSCOUNT = 3;

        [SerializeField]
        private List<GameObject> m_VideoDeckObjectsToDisable;

        [SerializeField]
        private ImageButton m_VideoDeckSkipButton;

        [SerializeField]
        private SymbolType grandSymbol;

        private const string DEFAULT_LAYER_NAME = "Default";
        private const string GRAND = "Grand";
        private const int FRONT_LAYER_ORDER = 50;
        private const int DEFAULT_LAYER_ORDER = 5;
        private const int BACK_LAYER_ORDER = -100;
        private const int SLOTS_IN_ROW = 5;
        /// <summary>
        /// Frames of the transition videos at which the scene swap happens behind the video.
        /// </summary>
        private const int TRANSITION_IN_FEATURE_SCREEN_FRAME_NUMBER = 46;
        private const int TRANSITION_OUT_FEATURE_SCREEN_FRAME_NUMBER = 66;

        #endregion
        
        #region LIFECYCLE

        #region UNITY_MONOBEHAVIOUR

        protected override void Awake()
        {
            base.Awake();

            bangUpText.gameObject.SetActive(false);

            // Records each meter's resting local position at startup as its on-screen target.
            m_WinMeters.ForEach(x => x.OnScreenPos = x.Obj.localPosition);

            // Each bonus slot symbol plays its idle breaker as soon as its trigger animation ends.
            for (int slotCounter = 0; slotCounter < grid.slotsList.Count; slotCounter++)
            {
                var slotSymbol = (grid.slotsList[slotCounter] as ZRGridSlot).GetSlotSymbol<ZRGridSlotSymbol>();
                slotSymbol.OnTriggerEndEvent += () => { slotSymbol.PlayIdleBreaker(); };
            }
        }

        #endregion
        #endregion

        #region GAMEPLAY

        #region BONUS_FLOW

        public override void Setup()
        {
            base.Setup();
            
            // Resets the columns, panels, counters and coins before any play is shown, because the
            // same bonus object serves every round.
            extendingColumns.ForEach(x => x.Setup());
            bangUpText.gameObject.SetActive(false);

            infoPanel.gameObject.SetActive(true);
            infoPanel.SetTotalWin(0);
            infoPanel.SetCash(0);

            m_FreeplaysData = gridData.freeplaysData as ZRFreeplaysData;

            currentPlayCount = 0;
            SetPlayCount();

            CurrentTotalPlays = 3;
            infoPanel.SetTotalPlays(CurrentTotalPlays);

            m_StickyCoins.Clear();

            // Must run before StartSpins reads the plays, because it can shorten the play list and
            // rewrites symbol values in place.
            ManipulateFreeplays();

            // Fills each jackpot label from the current paytable; a jackpot symbol with no
            // paytable entry keeps its previous text.
            for (int jackpotCounter = 0; jackpotCounter < jackpotTexts.Count; jackpotCounter++)
            {
                PaytableElement element = AbstractGameController.Instance.ServerData.GetCurrentPaytable().GetPaytableElement(jackpotSymbols[jackpotCounter]);

                if (element != null)
                {
                    jackpotTexts[jackpotCounter].text = PulltabsUtility.FormatCash(element.prize);
                }
            }
        }

        // fix to remove grand symbol as null where it should be removed
        private void ManipulateFreeplays()
        {
            // If the paytable has no entry for grandSymbol, grandPrize stays 0, so the check below
            // is true only when totalPrize is also 0.
            int grandPrize = 0;
            PaytableElement element = AbstractGameController.Instance.ServerData.GetCurrentPaytable().GetPaytableElement(grandSymbol);
            if (element != null)
            {
                grandPrize = element.prize;
            }

            bool didWinGrand = gridData.totalPrize == grandPrize;

            ZRFreeplaysData data = gridData.freeplaysData as ZRFreeplaysData;

            if (didWinGrand)
            {
                List<AbstractGridData> listPlays = data.plays.ToList();
                // Removes three plays that start four from the end and keeps the final play; for
                // example, with 10 plays it drops indices 6, 7 and 8. A list of fewer than four
                // plays makes RemoveRange throw.
                listPlays.RemoveRange(listPlays.Count - 3 - 1, 3);

                data.plays = listPlays.ToArray();
            }

            // loop through freeplays 
            for (int playCounter = 0; playCounter < data.PlaysCount; playCounter++)
            {
                // remove grand symbols
                for (int symbolCounter = 0; symbolCounter < data.plays[playCounter].symbols.Length; symbolCounter++)
                {
                    // Empty entries become Blank so that the grid draws a blank cell there.
                    if (data.plays[playCounter].symbols[symbolCounter] == SymbolType.None)
                    {
                        data.plays[playCounter].symbols[symbolCounter] = SymbolType.Blank;
                    }
                }
            }

            // Stores the edited data back; the cast above reads the same object, so later reads of
            // freeplaysData see the shortened list.
            gridData.freeplaysData = data;
        }

        protected override IEnumerator MainRoutine()
        {
            // Hardware buttons are released here; TransitionInRoutineInternal entered the button
            // context with OnHardwareControlEvent just before starting this routine.
            GameTerminal.Instance.hardwareControl.contextExit(ControlContext.BUTTON);
            yield return _Core._Scripts.Utility.YieldInstructionUtility.RequestWaitForSeconds(0.25f, true, false);
            ZRFeederCollector.ResetSnowBGVideoLevel();

            // Skip is offered only while the reveals run and is turned off again before collection
            // starts.
            SkipButton.Disabled = false;
            m_SpinsCoroutine = StartCoroutine(StartSpins());
            yield return m_SpinsCoroutine;

            int winPrize = 0;
            SkipButton.Disabled = true;
            bangUpText.gameObject.SetActive(true);

            // Visits slots in grid order and collects only slots that show a stick-listed symbol;
            // each one moves its prize text to the anchor and adds it to the running total.
            for (int playCounter = 0; playCounter < allHnRSlots.Count; playCounter++)
            {
                ZRGridSlot currentSlot = allHnRSlots[playCounter];
                int lastRevealedSymbolPrize = currentSlot.SlotPrize;

                if (SymbolsToStick.Contains(currentSlot.Symbol))
                {
                    if (!jackpotSymbols.Contains(currentSlot.Symbol))
                    {
                        bangUpText.text = PulltabsUtility.FormatCash(lastRevealedSymbolPrize);
                    }
                    else // handle wilds that launch jackpots
                    {
                        // A jackpot symbol takes its value from the last play's symbolValues at
                        // this slot index, not from the slot's own prize, and the slot is then
                        // redrawn as a blank coin.
                        bangUpText.text = PulltabsUtility.FormatCash(gridData.freeplaysData.plays[^1].symbolValues[playCounter]);
                        lastRevealedSymbolPrize = gridData.freeplaysData.plays[^1].symbolValues[playCounter];
                        SymbolType symbol = currentSlot.Symbol;

                        // A symbol already in the blank-coin list is kept; any other symbol is
                        // replaced by the first blank-coin symbol.
                        if (gameController.BlankCoinSymbol.Contains(symbol))
                        {
                            currentSlot.SetSymbol(symbol);
                        }
                        else
                        {
                            currentSlot.SetSymbol(gameController.BlankCoinSymbol[0]);
                        }
                    }

                    bangUpText.transform.position = currentSlot.PrizeTextTRansform.position + bangUpTextOffset;
                    currentSlot.ShowPrize(0, false);
                    winCollectionSfx.Play();
                    // Waits for the text to reach the anchor before adding the prize, so the total
                    // goes up when the text lands.
                    yield return bangUpText.transform.DOMove(WinTextAnchor.position, moveTextDuration).WaitForCompletion();
                    bangUpText.text = string.Empty;
                    winPrize += lastRevealedSymbolPrize;
                    infoPanel.SetTotalWin(winPrize);
                    yield return _Core._Scripts.Utility.YieldInstructionUtility.RequestWaitForSeconds(0.25f, true, false);
                }
            }

            bangUpText.gameObject.SetActive(false);

            yield return _Core._Scripts.Utility.WaitForSecondsCustom.Get(startPrizeStageInterval, true, false);
            infoPanel.SetTotalWin(winPrize);

            // Cleared before EndRoutine so that a late Skip call finds no main coroutine to stop.
            bonusMainCoroutine = null;
            StartCoroutine(EndRoutine());
        }

        private IEnumerator StartSpins()
        {
            // Set to false by the grid's reveal-finished event; each play waits on it before its
            // slots are checked.
            bool spinning = true;
            Action onRevealFinished = () => { spinning = false; };

            grid.OnRevealFinishedEvent -= onRevealFinished;
            grid.OnRevealFinishedEvent += onRevealFinished;

            // The base grid mask is hidden while the bonus grid plays and shown again in
            // EndRoutine.
            baseGridMask.gameObject.SetActive(false);

            for (int play = 0; play < gridData.freeplaysData.PlaysCount; play++)
            {
                AbstractGameController.Instance.TakeGameRecall($"Reveal Ended{currentPlayCount}");
                var data = gridData.currentTicket.play.freeplays[play].play;

                // Starts the reveal, then sets spinning back to true, so the wait below holds
                // until this play's reveal finishes.
                grid.PlayWithData(gridData.freeplaysData.plays[play]);
                spinning = true;

                // The first play does not advance the counter. Each later play adds one, and a
                // coin sticking resets it to 0.
                if (play != 0)
                {
                    currentPlayCount += 1;
                    SetPlayCount();
                }

                yield return new WaitUntil(() => !spinning);
                bool didTrigger = false;
                for (int slotCounter = 0; slotCounter < allHnRSlots.Count; slotCounter++)
                {
                    ZRGridSlot slot = allHnRSlots[slotCounter];

                    if (slot.Symbol == wildSymbol)
                    {
                        wildWinSfx.Play();
                        slot.Trigger();
                        slot.SetSortingOrder(50);
                        slot.SetSlotColor(Color.white);

                        // Maps a slot index to its extending column; for example, with
                        // grid.Bounds.x of 5, slot 7 is in column 2 and uses extendingColumns[1].
                        int columnIndex = (slotCounter % grid.Bounds.x) - 1;
                        // The extension finishes before the scan goes on to the next slot.
                        yield return extendingColumns[columnIndex].Extend();

                        AbstractGameController.Instance.TakeGameRecall("Wild Landed");
                        didTrigger = true;
                    }
                    // A coin is added only the first time it is seen, so coins that stuck in
                    // earlier plays do not trigger again or reset the counter.
                    if (SymbolsToStick.Contains(slot.Symbol) && !m_StickyCoins.Contains(slot))
                    {
                        coinLandSfx.Play();
                        m_StickyCoins.Add(slot);
                        slot.Trigger();
                
                        AbstractGameController.Instance.TakeGameRecall($"Coin Collected {m_StickyCoins.Count}");
                        slot.SetSortingOrder(50);
                        slot.SetSlotColor(Color.white);
                        currentPlayCount = 0;
                        SetPlayCount();
                        didTrigger = true;
                    }
                }

                // The pause for the trigger animations happens only on plays where a wild landed
                // or a new coin stuck.
                if (didTrigger)
                {
                    yield return _Core._Scripts.Utility.YieldInstructionUtility.RequestWaitForSeconds(TriggerAnimationWait, true, false);
                }
            }
        }

        /// <summary>
        /// Updates the panel's play number and sends the "current OF total" text to any
        /// OnPlaysUpdated listeners.
        /// </summary>
        private void SetPlayCount()
        {
            infoPanel.SetPlay(currentPlayCount);
            string playText = $"{currentPlayCount} OF {CurrentTotalPlays}";
            OnPlaysUpdated?.Invoke(playText);
        }

        protected override void Skip()
        {
            SkipButton.Disabled = true;
            isSkipped = true;

            if (bonusMainCoroutine != null)
            {
                StopCoroutine(bonusMainCoroutine);
            }

            if (m_SpinsCoroutine != null)
            {
                StopCoroutine(m_SpinsCoroutine);
            }

            // The final play's symbols are the end state that Skip draws at once.
            var fullGridData = 
                gridData.freeplaysData.plays[gridData.freeplaysData.PlaysCount - 1].symbols;

            // Stays at 25 zeros if no play has symbol values; otherwise it takes the values of the
            // last play that has them.
            var symbolValues = new int[5 * 5];            
            // Starts at -1, so a column with one wild across all plays passes 0 to ExtendStatic
            // and a column with three wilds passes 2.
            var wildCountPerColumn = new int[] { -1, -1, -1, -1, -1 };

            foreach (var playData in gridData.freeplaysData.plays)
            {
                if (playData.hasSymbolValues)
                    symbolValues = playData.symbolValues;

                for (int i = 0; i < playData.symbols.Length; i++)
                {
                    if (playData.symbols[i] == wildSymbol)
                    {
                        // Uses i % 5 as the column, which assumes five slots in each row.
                        wildCountPerColumn[i % 5]++;
                    }
                }
            }

            extendingColumns[0].ExtendStatic(wildCountPerColumn[1]);
            extendingColumns[1].ExtendStatic(wildCountPerColumn[2]);
            extendingColumns[2].ExtendStatic(wildCountPerColumn[3]);

            // Draws the final symbols and values without animation, standing in for the reveals
            // that were stopped.
            grid.SetHnRToLastPlay(fullGridData, symbolValues, null);

            // Shows the full play count and the server's total prize directly, since no collection
            // pass runs after a skip.
            currentPlayCount = CurrentTotalPlays;
            SetPlayCount();
            infoPanel.SetTotalWin(gridData.totalPrize);
            AbstractGameController.Instance.TakeGameRecall("Skip", .5f);
            StartCoroutine(EndRoutine());
        }

        protected override IEnumerator EndRoutine()
        {
            // Shows the prize popup and signals the bonus end, then waits a fixed 5 seconds before
            // the transition out starts.
            yield return endPopupController.ShowEndPopup(MoneyFormatter.formatWithoutSpace(prize));
            InvokeOnBonusEndedEvent(true);

            yield return new WaitForSeconds(5f);

            logger.PLAYER_DEBUG(GameLogCategory.STATE_ENGINE, "Start OUT Transition");
            InvokeOnTransitionOutStartEvent();

            (gameController.Grid as ZRGrid).PlayIdleBreakerForAll(); 
            // The base mask is shown again before the out-transition reveals the base game.
            baseGridMask.gameObject.SetActive(true);

            yield return TransitionOutRoutineInternal();

            bangUpText.gameObject.SetActive(false);
            
            isPlaying = false;
            // The bonus scene is turned off only after the transition-out routine has restored the
            // base grid.
            bonusParentScene.SetActive(false);
            InvokeOnTransitionOutEndEvent();
            
            yield return endPopupController.HidePopup();
        }

        #endregion

        #region TRANSITIONS

        #region TRANSITION_IN

        /// <summary>
        /// Redraws every base-grid slot from the base game's current symbols, with its colour reset
        /// and its prize hidden, so the base game looks as it did before the bonus.
        /// </summary>
        private void SetMainGrid()
        {
            var slots = (gameController.Grid as ZRGrid).slotsList;
            for (int slotCounter = 0; slotCounter < gameController.Grid.currentData.symbols.Length; slotCounter++)
            {
                ZRGridSlot slot = slots[slotCounter] as ZRGridSlot;

                slot.SetSymbol(gameController.Grid.currentData.symbols[slotCounter]);
                slot.SetColor(Color.white);
                slot.ShowPrize(0, false);
            }

            (gameController.Grid as ZRGrid).ResetSortingOrder();
        }

        protected override IEnumerator TransitionInRoutineInternal()
        {
            // The listed video objects are turned on and the in-clip starts; the scene changes
            // only once playback passes the swap frame.
            m_VideoDeckObjectsToDisable.ForEach(x => x.SetActive(true));
            m_TransitionVideoPlayer.Play(m_TranstionInClip);

            while (m_TransitionVideoPlayer.VideoPlayer.frame <= TRANSITION_IN_FEATURE_SCREEN_FRAME_NUMBER)
                yield return null;

            SetBaseGameActiveState(false);

            slotsToEnable.ForEach(x => x.enabled = true);
            gameController.SetGridSlotBgEnabled(false);

            grid.gameObject.SetActive(true);

            // Puts every extending column into its static state before the first reveal.
            foreach (var extendingColumn in extendingColumns)
            {
                extendingColumn.SetStatic();
            }

            for (int slotCounter = 0; slotCounter < grid.slotsList.Count; slotCounter++)
            {
                var slot = grid.slotsList[slotCounter] as ZRGridSlot;

                // Every bonus slot starts darkened, shows its starting symbol and hides its prize;
                // StartSpins sets a slot back to white when a wild or a coin triggers on it.
                slot.Darken(true, false);
                slot.SetSymbol(grid.startingSymbols[slotCounter]);
                slot.ShowPrize(0, false);
            }

            SetBonusRendering(true);

            GameTerminal.Instance.hardwareControl.contextEnter(ControlContext.BUTTON, 
                OnHardwareControlEvent);
            InvokeOnBonusTransitionInPointReach();
            // MainRoutine starts before the video ends, so the bonus begins under the tail of the
            // transition.
            StartMainRoutine();

            // The routine ends only when the video stops playing.
            yield return m_TransitionVideoPlayer.waitWhilePlaying;
        }

        #endregion

        #region TRANSITION_OUT

        protected override IEnumerator TransitionOutRoutineInternal()
        {
            m_TransitionVideoPlayer.Play(m_TranstionOutClip);
            
            // The base grid's slot backgrounds are turned back on before the first frame wait.
            gameController.SetGridSlotBgEnabled(true);

            // The first wait uses the in-transition frame number. Once playback passes it, the
            // columns reset and the bonus slots are hidden. After the later out-frame, the base
            // game comes back and the bonus grid is turned off.
            while (m_TransitionVideoPlayer.VideoPlayer.frame <= TRANSITION_IN_FEATURE_SCREEN_FRAME_NUMBER)
                yield return null;

            // Each column resets in its own coroutine, so the routine does not wait for the resets
            // to finish.
            extendingColumns.ForEach(x => StartCoroutine(x.ResetColumn()));
            slotsToEnable.ForEach(x => x.enabled = false);

            while (m_TransitionVideoPlayer.VideoPlayer.frame <= TRANSITION_OUT_FEATURE_SCREEN_FRAME_NUMBER)
                yield return null;

            SetBaseGameActiveState(true);
            grid.ResetColumnHeights();
            grid.gameObject.SetActive(false);
            SetBonusRendering(false);

            // Runs after the base game is active again, so the base slots it redraws are the ones
            // on screen.
            SetMainGrid();

            InvokeOnBonusTransitionOutPointReach();
            yield return m_TransitionVideoPlayer.waitWhilePlaying;
        }

        #endregion
        #endregion
        #endregion
    }
}
