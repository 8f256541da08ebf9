/*
 * Runs the reveal cycle of a bonus grid in which slots listed in the bonus controller's
 * StickyCoins keep their symbol, prize and display across spins, while every other slot is hidden,
 * given a new symbol and revealed again. Reveal_Routine chains hooks, the reveal-out (which sets
 * the per-reel spin strips running), SetSymbols and the reveal-in (which stops the strips step by
 * step). SetSymbolValues runs when the reveal-in starts and writes prizes and multipliers. Two
 * further methods fill the grid at once from given arrays, either to restore the last play or to
 * carry base-game symbols into the feature start.
 */
using System.Collections;
using System.Linq;
using _Core._Scripts.Utility;
using ScriptsSharedByGames.Utils;
using UnityEngine;

namespace Games.ZR._Scripts
{
    public class ZRMultiplierHnRGrid : ZRGrid
    {
        /// <summary>
        /// Supplies StickyCoins (slots that stay in place) and JackpotSymbols, both read throughout
        /// the reveal and value logic.
        /// </summary>
        [SerializeField] protected ZRMultiplierHnRPlaysBonus HnRController;
        
        /// <summary>
        /// Wild coins get order 55 so they draw above ordinary slots at 10.
        /// </summary>
        private const int FRONT_LAYER_ORDER = 50;
        private const int DEFAULT_LAYER_ORDER = 10;
        
        protected static ZRGameController GameController => AbstractGameController.Instance as ZRGameController;
        
        protected override void Awake()
        {
            base.Awake();
            // Hooked here so that the InvokeRevealSymbolsInStartedEvent call at the top of
            // RevealIn_Routine applies the new prizes before any slot appears.
            OnRevealSymbolsInStartedEvent += SetSymbolValues;
        }

        protected override IEnumerator RevealIn_Routine()
        {
            InvokeRevealSymbolsInStartedEvent();
            
            int revealSteps = defaultRevealSlotSteps.Length;

            // Reveal step n is paired with bf_Reels[n], so bf_Reels needs at least as many entries
            // as there are steps whenever canSpin is true.
            for (int revealStep = 0; revealStep < revealSteps; revealStep++)
            {
                int[] currentStep = defaultRevealSlotSteps[revealStep];
                if (canSpin)
                {
                    // Turning looping off lets that reel's spin routine run its run-out phase and
                    // settle, and the reelDelay wait lets it move before the slots appear.
                    bf_Reels[revealStep].SetLoopStatus(false);
                    yield return new WaitForSeconds(reelDelay);
                }
                
                foreach (int i in currentStep)
                {
                    var g = (ZRGridSlot) slots[i];
                    g.GetSlotSymbol<ZRGridSlotSymbolBase>().revealInAnimationBehaviour = GetSlotAnimationInBehaviour();
                    // Sticky slots are already showing, so they skip the appear animation and
                    // sorting changes; only the BuffaloBook darkening below applies to them.
                    if (!HnRController.StickyCoins.Contains(g))
                    { 
                        // The argument is true only for symbols outside the controller's
                        // BuffaloSymbols.
                        g.AppearForHnR(!GameController.BuffaloSymbols.Contains(g.Symbol));
                        if (g.Symbol == SymbolType.WildCoin)
                        {
                            g.SetSortingOrder(FRONT_LAYER_ORDER + 5);
                        }
                        else
                        {
                            g.SetSortingOrder(DEFAULT_LAYER_ORDER);
                        }
                        // The prize text is moved to the slot's layer so that both render under
                        // the same layer setup.
                        g.PrizeTextTRansform.gameObject.layer = g.gameObject.layer;
                        if (g.Symbol is SymbolType.JackpotGold)
                        {
                            g.PrizeValueText.enabled = true;
                        }
                    }

                    if (g.Symbol == SymbolType.BuffaloBook)
                    {
                        g.Darken(true, false);
                    }
                }
                OnRevealInStep(revealStep, currentStep);

                // The pause between steps is only taken when WaitForRevealStep allows it.
                if (WaitForRevealStep(revealStep, defaultRevealSlotSteps))
                {
                    yield return WaitForSecondsCustom.Get(GetRevealInColumnInterval());
                }
            }
            
            yield return waitSymbolsAppearing;
            
            InvokeRevealSymbolsInEndedEvent();
        }

        protected override IEnumerator RevealOut_Routine()
        {
            InvokeRevealSymbolsOutStartedEvent();
            int revealSteps = defaultRevealSlotSteps.Length;
            
            for (int revealStep = 0; revealStep < revealSteps; revealStep++)
            {
                int[] currentStep = defaultRevealSlotSteps[revealStep];

                for (int i = 0; i < currentStep.Length; i++)
                {
                    var currentSlot = (ZRGridSlot) slots[currentStep[i]];
                    currentSlot.GetSlotSymbol<ZRGridSlotSymbolBase>().revealOutAnimationBehaviour =
                        revealOutAnimationBehaviour;

                    // As in the reveal-in, sticky slots stay visible and keep their sorting order.
                    if (!HnRController.StickyCoins.Contains(currentSlot))
                    {
                        currentSlot.HideForHnR();
                        if (currentSlot.Symbol == SymbolType.WildCoin)
                        {
                            currentSlot.SetSortingOrder(FRONT_LAYER_ORDER + 5);
                        }
                        else
                        {
                            currentSlot.SetSortingOrder(DEFAULT_LAYER_ORDER);
                        }
                    }

                    // A reel whose slots are all sticky stays still. The check sits inside the
                    // per-slot loop, but StartSpining stops any running spin first, so only one
                    // spin routine per reel stays active.
                    if (canSpin && !bf_Reels[revealStep].gridSlots.All(s => HnRController.StickyCoins.Contains(s)))
                    {
                        bf_Reels[revealStep].SetLoopStatus(true);
                        bf_Reels[revealStep].StartSpining(spinSpeed, startDelay);
                    }
                }
                OnRevealOutStep(revealStep, currentStep);
            }
            yield return waitSymbolsHiding;
            yield return WaitForSecondsCustom.Get(
                    AbstractGameController.GetFloatSetting("Grid", "RevealOutEndDelay"));
            
            InvokeRevealSymbolsOutEndedEvent();
            // Called right after the reveal-out ends, ahead of the symbol update in
            // Reveal_Routine.
            OnRevealInStartedStep();

        }

        /// <summary>
        /// Stops every reel's loop and returns each slot to its starting symbol, with the symbol
        /// re-centred and the prize display set to 0.
        /// </summary>
        public void StopReel()
        {
            foreach (var reel in bf_Reels)
            {
                reel.SetLoopStatus(false);
            }

            for (int i = 0; i < slots.Count; i++)
            {
                slots[i].SetSymbol(startingSymbols[i]);
                slots[i].SlotSymbol.transform.localPosition = Vector3.zero;
                ((ZRGridSlot)slots[i]).ShowPrize(0);
            }
        }

        /// <summary>
        /// Writes only up to the shorter of the two lengths: with 15 slots and 12 symbols, slots 12
        /// to 14 keep their symbols. Sticky slots are never overwritten.
        /// </summary>
        public override void SetSymbols(SymbolType[] symbols)
        {
            for (int i = 0; i < Slots.Count; i++)
            {
                if(i > symbols.Length - 1) break;
                var slot = (ZRGridSlot)Slots[i];
                if(HnRController.StickyCoins.Contains(slot)) continue;
                slot.SetSymbol(symbols[i]);
            }
        }
        
        protected override void SetSymbolValues()
        {
            
            // Without values for this play, the prizes and multipliers already shown stay as they
            // are.
            if(!currentData.hasSymbolValues) return;
            // Counts BuffaloBook symbols that are already sticky; the count decides their
            // multiplier below.
            var numOfBuffalo = slotsList.Count(s => s.Symbol == SymbolType.BuffaloBook && HnRController.StickyCoins.Contains(s));
            for (int i = 0; i < slotsList.Count; i++)
            {
                var slot = (ZRGridSlot)slotsList[i];
                // Locked-coin symbols that are neither jackpots nor BuffaloBook get a prize
                // highlight. Sticky ones keep their stored SlotPrize, and new ones take the value
                // at index i.
                if (!HnRController.JackpotSymbols.Contains(slot.Symbol) && slot.Symbol.In(GameController.LockedCoinSymbols) && slot.Symbol !=SymbolType.BuffaloBook)
                {
                    if (HnRController.StickyCoins.Contains(slot))
                    {
                        slot.HighlightSlot(slot.SlotPrize);
                    }
                    else
                    {
                        slot.HighlightSlot(currentData.symbolValues[i]);
                    }
                }
                else if (slot.Symbol == SymbolType.BuffaloBook)
                {
                    // Example: with two sticky BuffaloBooks, each sticky one shows multiplier 0.
                    // With one sticky BuffaloBook, it shows symbolValues[i], as do all non-sticky
                    // ones.
                    if (HnRController.StickyCoins.Contains(slot) && numOfBuffalo >= 2)
                    {
                        
                        slot.SetMultiplierValue(0);
                    }
                    else
                    {
                        slot.SetMultiplierValue(currentData.symbolValues[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Cancels any reveal in progress and ends it first, then sets every slot at once, ignoring
        /// stickiness. symbols and values must be at least as long as slotsList. onEndReveal runs
        /// synchronously before this method returns.
        /// </summary>
        public void SetHnRToLastPlay(SymbolType[] symbols, int[] values, System.Action onEndReveal)
        {
            if (revealRoutine != null)
            {
                StopCoroutine(revealRoutine);
                EndReveal();
            }

            for (int i = 0; i < slotsList.Count; i++)
            {
                var slot = slotsList[i];
                var prize = values[i];
                var symbol = symbols[i];
                slot.SetSymbol(symbol);
                if (HnRController.JackpotSymbols.Contains(symbol))
                {
                    // Jackpot symbols always show a prize of 0 whatever value they carry.
                    prize = 0;
                }
                ((ZRGridSlot)slot).HighlightSlot(prize, false);
                ((ZRGridSlot)slot).AppearRaw();
            }
            
            onEndReveal?.Invoke();
        }

        /// <summary>
        /// Like SetHnRToLastPlay, but it visits slots in reveal-step order, uses Appear(false) and
        /// leaves any running reveal untouched; only slots named in the steps are set.
        /// </summary>
        public void SetBaseGameSymbolAsFeatureStart(SymbolType[] symbols, int[] values)
        {
           
            for (int i = 0; i < defaultRevealSlotSteps.Length; i++)
            {
                foreach (int gridSlot in defaultRevealSlotSteps[i])
                {
                    var prize = values[gridSlot];
                    var symbol = symbols[gridSlot];
                    slotsList[gridSlot].SetSymbol(symbol);
                    if (HnRController.JackpotSymbols.Contains(symbol))
                    {
                        prize = 0;
                    }
                    ((ZRGridSlot)slotsList[gridSlot]).HighlightSlot(prize, false);
                    slotsList[gridSlot].Appear(false);
                }
            }
        }
        protected override IEnumerator Reveal_Routine()
        {
            // Order: optional hook, reel sound, reveal-out, new symbols, a fixed 0.65 s pause,
            // hook, reveal-in, sound stop, hook, then the configured end delay. When currentData
            // is null, the routine ends after the reveal-out without the symbol update or
            // EndReveal.
            yield return BeforeRevealOutRoutine?.Invoke();
            m_AudioPool = SoundManager.Instance.PlayTimeline(m_ReelSpinSFX);
            yield return RevealOut_Routine();
            if (currentData != null)
            {
                SetSymbols(currentData.symbols);
                yield return WaitForSecondsCustom.Get(0.65f);
                yield return BeforeRevealInRoutine?.Invoke();
                yield return RevealIn_Routine();
                SoundManager.Instance.StopSource(m_AudioPool);
                yield return AfterRevealInRoutine?.Invoke();
                yield return WaitForSecondsCustom.Get(
                    AbstractGameController.GetFloatSetting("Grid", "RevealEndDelay"));
                EndReveal();
            }
        }

        /// <summary>
        /// The handle is kept so that SetHnRToLastPlay can stop this reveal.
        /// </summary>
        protected override void PlayReveal() => 
            revealRoutine = StartCoroutine(Reveal_Routine());
    }
}
