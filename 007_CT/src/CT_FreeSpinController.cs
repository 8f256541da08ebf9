/*
 * Runs the free-spin bonus from a list of precomputed plays. The transition in darkens the base
 * grid, shows the intro popup and switches rendering to the bonus grid. MainRoutine then replays
 * each play on the bonus grid and waits for its reveal event. After each reveal it handles, in
 * order, extra-spin symbols, the re-spin check, wild stacking and winlines. Skip and the end of
 * the loop both start EndRoutine through the shared endBonusCoroutine field, stopping any earlier
 * one first. The transition out shows the prize and restores the base grid from m_GridData's
 * symbols.
 */
using System.Collections;
using System.Linq;
using CT;
using DG.Tweening;
using UnityEngine;

namespace CT
{
    public class CT_FreeSpinController : CT_BonusBase
    {
        /// <summary>
        /// One-dimensional slot indexes of the third reel in a row-major grid five slots wide,
        /// where row r and reel c give r*5+c; reel c=2 gives 2, 7, 12. The value is serialized, so
        /// the inspector can replace it.
        /// </summary>
        [field: SerializeField] public int[] ThirdReelSlotIndex { get; private set; } = {2, 7, 12};
        public readonly SymbolType FreeSpinSymbol = SymbolType.s11;
        public readonly SymbolType SpecialSymbol = SymbolType.s20;
        /// <summary>
        /// Each occurrence of this symbol in a play adds one to the displayed total of plays.
        /// </summary>
        private readonly SymbolType extraSpinSymbol = SymbolType.s10;
        [Header("General")]
        [SerializeField] private GameObject[] logoAndPremioGOs;

        [Header("Time Config")]
        [SerializeField] private float delayBeforeNextSpin = 1f;
        [SerializeField] private float delayBeforeFirstSpin = 0.5f;
        [SerializeField] private float winlineWait = 0.25f;

        [Header("Grid References")]
        [SerializeField] private CT_FreeSpinGridController grid;
        [SerializeField] private CT_Grid baseGrid;
        /// <summary>
        /// Pool used when two middle-reel wilds are replaced. It includes s20, the same value as
        /// SpecialSymbol.
        /// </summary>
        private readonly SymbolType[] symbolsForWildSubsitute = { SymbolType.s0, SymbolType.s1, SymbolType.s2, SymbolType.s3, SymbolType.s4, SymbolType.s20 };
        /// <summary>
        /// Same row-major layout as ThirdReelSlotIndex, for reels one and two. Only the re-spin
        /// payline check uses these.
        /// </summary>
        private readonly int[] firstReelSlotIndex = {0, 5, 10};
        private readonly int[] secondReelSlotIndex = {1, 6, 11};

        private CT_WinlineControllerData winlineControllerData;
        private CT_FreeplaysData freeplaysData;
        /// <summary>
        /// Counts only plays that are not re-spins, so the play number shown skips re-spins.
        /// </summary>
        private int currentPlayCount;
        /// <summary>
        /// Running sum of totalPrize from plays that showed winlines, shown during the feature. The
        /// final total shown comes from the base class's prize instead.
        /// </summary>
        private int currentPrizeWin;
        private int totalPlays;
        /// <summary>
        /// True only while ShowWinline runs, so Skip knows whether winlines must be ended.
        /// </summary>
        private bool isPaylineActive;
        /// <summary>
        /// Set after a play by SpecialSymbolFunctionality and cleared after the next one. While it
        /// is set, that next play does not advance currentPlayCount.
        /// </summary>
        public bool IsReSpin { get; private set; }

        [SerializeField] private GameObject extraSpinZapPrefab;
        [SerializeField] private Transform extraSpinZapParent;
        [SerializeField] private Transform extraSpinZapEndPoint;

        public override void Setup()
        {
            base.Setup();

            // Setup must run before MainRoutine, which reads freeplaysData and relies on Skip
            // being subscribed here.
            freeplaysData = m_GridData.freeplaysData as CT_FreeplaysData;
            IsReSpin = false;
            isPaylineActive = false;
            currentPlayCount = 0;
            currentPrizeWin = 0;

            gameController.SetDefaultTextOnLineInfoText();
            gameController.SetFeatureTotalPlays(0);

            infoPanel.OnSkipButtonPressed += Skip;
            infoPanel.SkipButton.Disabled = true;
            infoPanel.SetTotalPlays(totalPlays);
            infoPanel.SetPlay(0);
            infoPanel.SetTotalWin(0);
        }
        
        protected override IEnumerator MainRoutine()
        {
            PlayTigerIdleAnimation();

            // Local flag captured by the reveal-ended handler. Each iteration sets it true after
            // PlayWithData, then waits until the grid's event clears it.
            bool isSpinning = true;
            grid.OnRevealSymbolsInEndedEvent -= () => isSpinning = false;
            grid.OnRevealSymbolsInEndedEvent += () => isSpinning = false;

            yield return new WaitForSeconds(delayBeforeFirstSpin);

            gameController.SetTopMessage(GetRandomMessageType());
            infoPanel.SkipButton.Disabled = false;
            // The loop bound is PlaysCount, so extra spins added to totalPlays change only the
            // displayed count. Re-spins come from the plays list like any other play.
            for (int i = 0; i < freeplaysData.PlaysCount; i++)
            {
                gameController.SetDefaultTextOnLineInfoText();

                AbstractGridData currentData = freeplaysData.plays[i];

                SetTopMessage(currentData.symbols);
                // Runs before PlayWithData, so the grid reveals the substituted symbols. It
                // replaces currentData.symbols, so every later check in this iteration sees them
                // too.
                TrySubstituteTwoWildsInMiddleReel(currentData);
                grid.PlayWithData(currentData);
                isSpinning = true;

                if (!IsReSpin)
                {
                    currentPlayCount++;
                    infoPanel.SetPlay(currentPlayCount);
                }

                yield return new WaitUntil(() => !isSpinning);
                Singleton<AbstractGameController>.Instance.TakeGameRecall($"Reveal Ended {currentPlayCount}");

                // The order matters. SpecialSymbolFunctionality decides whether the next play is a
                // re-spin, and the winline display comes last, after any wild stacking.
                yield return ExtraSpinFunctionality(currentData.symbols);

                yield return SpecialSymbolFunctionality(currentData);

                yield return StackWildFunctionality(currentData);

                if (currentData != null && currentData.winlinesData != null && currentData.winlinesData.Length > 0)
                {
                    yield return ShowWinline(currentData);
                }

                yield return new WaitForSeconds(delayBeforeNextSpin);
            }

            infoPanel.SkipButton.Disabled = true;
            infoPanel.SetTotalWin(prize);

            if (endBonusCoroutine != null)
            {
                StopCoroutine(endBonusCoroutine);
            }

            // Waits for the end routine, so MainRoutine finishes only once the bonus has ended.
            yield return endBonusCoroutine = StartCoroutine(EndRoutine());
        }

        protected override IEnumerator TransitionInRoutineInternal()
        {
            grid.SetBlurSprites(true);

            DarkenBaseGridSlots();

            // Read here rather than in Setup. Extra spins later add to this value.
            totalPlays = gameController.TotalFeaturePlays;
            SetLogoAndPremioActiveState(false);

            // Gives the darkened slots one rendered frame before the character transition starts.
            yield return new WaitForEndOfFrame(); // For dark effect 
            yield return CharacterAnimationManager.FreeSpinToBaseGameTransitionRoutine();

            // Bonus symbols are merged on the base grid before the intro popup shows the play
            // count.
            yield return baseGrid.MergeWheelBonusSymbols();
            yield return ShowIntroPopup(totalPlays);

            SetBaseGameActiveState(false);

            SetBonusRendering(true);
        }

        protected override IEnumerator TransitionOutRoutineInternal()
        {
            growingWinParent_RectT.anchoredPosition = featureGrowingWinPos;
            yield return PlayPrizePopup(prize);
            grid.SetBlurSprites(false);
            PlayTransition();
            yield return new WaitForSeconds(waitForTransitionToCoverScreen);

            CharacterAnimationManager.SetCharactersStateInBaseGame();
            infoPanel.gameObject.SetActive(false);
            SetLogoAndPremioActiveState(true);
            SetBaseGameActiveState(true);
            SetBonusRendering(false);
            SetBaseGridOnFeatureEnd();

            // Random.Range with int arguments excludes the maximum, so this picks message type 1
            // or 2.
            gameController.SetTopMessage((TopMessageType)Random.Range(1, 3));

            yield return new WaitForSeconds(transitionDuration);
            growingWinParent_RectT.anchoredPosition = defaultGrowingWinPos;
        }

        protected override void Skip()
        {
            // Unsubscribing stops further button presses from running Skip again.
            base.Skip();
            infoPanel.OnSkipButtonPressed -= Skip;

            if (isPaylineActive)
            {
                gameController.WinlineController.EndWinlines(false);
            }
            PlayTigerIdleAnimation();

            // Jumps the grid straight to the final play, index PlaysCount-1.
            grid.SetGridToSpecificSpin(freeplaysData, freeplaysData.PlaysCount - 1);
            infoPanel.SetTotalWin(prize);

            // Stopping the running end routine before starting a new one keeps two end routines
            // from overlapping.
            if (endBonusCoroutine != null)
            {
                StopCoroutine(endBonusCoroutine);
            }

            endBonusCoroutine = StartCoroutine(EndRoutine());
        }

        private IEnumerator ShowWinline(AbstractGridData data)
        {
            isPaylineActive = true;
            CharacterAnimationManager.SetTigerAnimOnLoop(TigerAnimationState.ROAR);

            // The paytable's line patterns are copied onto the shared data object before every
            // display.
            winlineControllerData.lineMatchPattern = gameController.CurrentPaytable.MainLogic.lineMatchPatterns;
            yield return gameController.WinlineController.ShowWinlines(grid.slotsList, data.winlinesData, winlineControllerData);
            gameController.SetPrizeWinOnLineInfoText(PulltabsUtility.FormatCash(data.totalPrize, false));

            yield return new WaitForSeconds(winlineWait);

            PlayTigerIdleAnimation();
            gameController.WinlineController.EndWinlines(false);
            
            // Accumulated only after the winlines are ended. If Skip interrupts the display, this
            // play's prize is not added here.
            currentPrizeWin += data.totalPrize;
            infoPanel.SetTotalWin(currentPrizeWin);
            isPaylineActive = false;
        }

        private IEnumerator StackWildFunctionality(AbstractGridData data)
        {
            // Stacking is considered only when the play has at least one wild (s9) and at least
            // one winline.
            if (data == null || data.symbols == null || !data.symbols.Contains(SymbolType.s9) || data.winlinesData == null || data.winlinesData.Length == 0)
            {
                yield break;
            }


            // Stacking also needs a wild on the third reel itself, at slots 2, 7 or 12.
            if(CheckForWildInThirdReel(data.symbols))
            {
                yield return grid.StartStackingWild();
            }
        }

        private IEnumerator ExtraSpinFunctionality(SymbolType[] symbols)
        {
            // With no extra-spin symbol the routine ends immediately and totalPlays is unchanged.
            if(symbols.Contains(extraSpinSymbol))
            {
                yield return grid.HandleExtraSpin(extraSpinSymbol);
                // For example, two s10 symbols in the play award two extra plays.
                int extraSpinToAward = GetExtraSpinSymbolCount(symbols);

                for (int i = 0; i < symbols.Length; i++)
                {
                    if(symbols[i] == extraSpinSymbol)
                    {
                        // Spawns one zap per matching symbol at the slot with the same index. This
                        // assumes symbols and grid.slotsList share one ordering.
                        GameObject zap = Instantiate(extraSpinZapPrefab, grid.slotsList[i].transform.position, Quaternion.identity, extraSpinZapParent);
                        zap.transform.DOMove(extraSpinZapEndPoint.position, 0.5f).OnComplete(() => Destroy(zap));
                    }
                }

                // Slightly longer than the 0.5 s zap tween, so the counter updates after the zaps
                // arrive.
                yield return new WaitForSeconds(0.6f);
                totalPlays += extraSpinToAward;
                infoPanel.SetTotalPlays(totalPlays);
            }
            else
            {
                yield break;
            }
        }

        private IEnumerator SpecialSymbolFunctionality(AbstractGridData data)
        {
            // A re-spin can never directly trigger another re-spin: the play after it only clears
            // the flag.
            if (IsReSpin)
            {
                IsReSpin = false;
                PlayTigerIdleAnimation();
                yield break;
            }

            // Sets the flag that the next loop iteration reads, which decides whether that play
            // counts toward currentPlayCount.
            IsReSpin = CheckForSpecialSymbolAndPayline(data);
            yield break;
        }

        private void SetBaseGridOnFeatureEnd()
        {
            // Slot i gets m_GridData.symbols[i], putting back the base-game result that triggered
            // the feature.
            for (int i = 0; i < baseGrid.slotsList.Count; i++)
            {
                (baseGrid.slotsList[i] as CT_GridSlot).SetSymbol(m_GridData.symbols[i]);
            }
        }

        private void PlayTigerIdleAnimation()
        {
            CharacterAnimationManager.SetTigerAnimOnLoop(TigerAnimationState.IDLE);
        }

        private void SetLogoAndPremioActiveState(bool active)
        {
            if(logoAndPremioGOs != null)
            {
                foreach (GameObject go in logoAndPremioGOs)
                {
                    go.SetActive(active);
                }
            }
        }

        private bool CheckForWildInThirdReel(SymbolType[] symbols)
        {
            for (int i = 0; i < ThirdReelSlotIndex.Length; i++)
            {
                int idx = ThirdReelSlotIndex[i];
                // Returns on the first wild found on the third reel.
                if (symbols[idx] == SymbolType.s9)
                    return true;
            }
            return false;
        }

        private int GetExtraSpinSymbolCount(SymbolType[] symbols)
        {
            if (symbols == null) return 0;

            return symbols.Count(s => s == extraSpinSymbol);
        }

        private bool CheckForSpecialSymbolAndPayline(AbstractGridData data)
        {
            if (data == null) return false;

            // total count of special symbols in the data
            int totalSpecials = data.symbols.Count(s => s == SpecialSymbol);
            // Three or more specials anywhere on the grid never trigger a re-spin.
            if (totalSpecials >= 3)
            {
                Debug.Log($"[CT_FreeSpin] Not triggering re-spin: found {totalSpecials} SPECIAL symbols (>= 3).");
                return false;
            }

            // 1) Check if the player already won on an active payline that contains a special.
            // data.winlinesData contains wins on active paylines.
            if (data.winlinesData != null && data.winlinesData.Length > 0)
            {
                // If any winline already pays through a special symbol, there is no re-spin.
                // Out-of-range slot indexes are ignored.
                for (int wi = 0; wi < data.winlinesData.Length; wi++)
                {
                    var win = data.winlinesData[wi];
                    if (win.slotIndexes == null) continue;

                    // If any of the winning slot indexes point to a SPECIAL symbol, this payline already won
                    if (win.slotIndexes.Any(idx => idx >= 0 && idx < data.symbols.Length && data.symbols[idx] == SpecialSymbol))
                    {
                        Debug.Log($"[CT_FreeSpin] Not triggering re-spin: special symbol is part of active WINLINE (winline index {wi}).");
                        return false;
                    }
                }
            }

            // 2) Must be on an active payline: SPECIAL must appear on both 1st and 2nd reel on a single payline
            var patterns = gameController?.CurrentPaytable?.MainLogic.lineMatchPatterns;
            // Without patterns or a grid the payline test cannot run, so no re-spin is granted.
            if (patterns == null || patterns.Count == 0 || grid == null)
            {
                Debug.Log("[CT_FreeSpin] No payline patterns or grid available - cannot evaluate special-symbol payline trigger.");
                return false;
            }

            for (int p = 0; p < patterns.Count; p++)
            {
                var pattern = patterns[p];
                if (pattern.coordsList == null || pattern.coordsList.Count == 0) continue;

                // Collects this pattern's cells as slot indexes, converted from x,y coordinates
                // against grid.Bounds.
                var paylineSet = new System.Collections.Generic.HashSet<int>();
                foreach (var coord in pattern.coordsList)
                {
                    int slotIdx = GridExtensions.BiToOneDimensionalIterator(grid.Bounds, (int)coord.x, (int)coord.y);
                    paylineSet.Add(slotIdx);
                }

                // If payline contains any WILD symbols, ignore this payline for SPECIAL checks.
                if (paylineSet.Any(i => i >= 0 && i < data.symbols.Length && data.symbols[i] == SymbolType.s9))
                {
                    Debug.Log($"[CT_FreeSpin] Skipping payline {p} because active payline contains WILD(s).");
                    continue;
                }

                // Check first reel and second reel indexes for SPECIAL symbols that are part of this payline
                bool specialOnFirst = firstReelSlotIndex.Any(idx => idx >= 0 && idx < data.symbols.Length && paylineSet.Contains(idx) && data.symbols[idx] == SpecialSymbol);
                bool specialOnSecond = secondReelSlotIndex.Any(idx => idx >= 0 && idx < data.symbols.Length && paylineSet.Contains(idx) && data.symbols[idx] == SpecialSymbol);

                // Example: specials at slots 0 and 6 on a pattern covering both cells, with no
                // wild on that line, return true.
                if (specialOnFirst && specialOnSecond)
                {
                    Debug.Log($"[CT_FreeSpin] Special-symbol active-payline found. TotalSpecials={totalSpecials}, PaylinesCount={patterns?.Count ?? 0}");
                    return true;
                }
            }

            Debug.Log($"[CT_FreeSpin] No special-symbol active-payline found. TotalSpecials={totalSpecials}, PaylinesCount={patterns?.Count ?? 0}");
            return false;
        }

        /// <summary>
        /// If the middle reel (third reel) contains two or more WILD symbols, replace two of them
        /// with random symbols from symbolsForWildSubsitute.
        /// </summary>
        private void TrySubstituteTwoWildsInMiddleReel(AbstractGridData data)
        {
            if (data == null || data.symbols == null) return;

            // gather indexes of wild symbols in the middle reel
            var wildIndexes = ThirdReelSlotIndex.Where(idx => idx >= 0 && idx < data.symbols.Length && data.symbols[idx] == SymbolType.s9).ToList();

            // With zero or one wild on the middle reel the play is left unchanged.
            if (wildIndexes.Count < 2) return; // nothing to do

            var symbolPool = symbolsForWildSubsitute;
            if (symbolPool == null || symbolPool.Length == 0) return;

            // Choose two distinct random indexes to substitute
            // Simple approach: pick two random unique indexes from wildIndexes
            // Shuffle wildIndexes
            for (int i = wildIndexes.Count - 1; i > 0; i--)
            {
                int swapIdx = Random.Range(0, i + 1);
                int tmp = wildIndexes[i];
                wildIndexes[i] = wildIndexes[swapIdx];
                wildIndexes[swapIdx] = tmp;
            }

            int first = wildIndexes[0];
            int second = wildIndexes[1];

            // Each replacement is drawn separately, so both can be the same symbol, and either can
            // be the special s20.
            SymbolType replacement1 = symbolPool[Random.Range(0, symbolPool.Length)];
            SymbolType replacement2 = symbolPool[Random.Range(0, symbolPool.Length)];

            // Works on a copy, then assigns it to data.symbols, so the play object carries the new
            // symbols for the rest of the iteration.
            var newSymbols = (SymbolType[])data.symbols.Clone();
            newSymbols[first] = replacement1;
            newSymbols[second] = replacement2;

            data.symbols = newSymbols;

            Debug.Log($"[CT_FreeSpin] Substituted two middle-reel wilds at indices {first},{second} with symbols: {replacement1}, {replacement2}");
        }

        private void DarkenBaseGridSlots()
        {
            // Darkens every base slot except those showing the free-spin symbol s11, which stay
            // lit.
            foreach(CT_GridSlotBase slot in baseGrid.slotsList.Where(s => s.Symbol != FreeSpinSymbol))
            {
                slot?.Darken(true, false);
            }
        }

        private void SetTopMessage(SymbolType[] data)
        {
            if (data == null)
            {
                gameController.SetTopMessage(GetRandomMessageType());
                return;
            }
            
            // An extra-spin symbol takes priority over a special. A play with neither gets a
            // random message.
            if (data.Contains(extraSpinSymbol))
            {
                gameController.SetTopMessage(TopMessageType.EXTRA);
            }
            else if (data.Contains(SpecialSymbol))
            {
                gameController.SetTopMessage(TopMessageType.SPECIAL);
            }
            else
            {
                gameController.SetTopMessage(GetRandomMessageType());
            }
        }

        private TopMessageType GetRandomMessageType()
        {
            // The upper bound is exclusive, so this returns message type 3 or 4.
            return (TopMessageType)Random.Range(3, 5);
        }
    }
}
