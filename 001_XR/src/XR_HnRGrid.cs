/*
 * Runs the hold-and-respin reveal cycle on the grid, leaving slots that HnRController lists as
 * sticky coins untouched throughout. Reveal_Routine starts the spin sound and then runs
 * RevealOut_Routine, which hides non-sticky slots and sets their reels spinning. It then assigns
 * the new symbols, waits, and reveals step by step in RevealIn_Routine, which restores pre-boosted
 * symbols and prizes for symbols that stick, before calling EndReveal. SetHnRToLastPlay cuts any
 * running reveal short and writes a final layout directly, and StopReel returns every slot to its
 * starting symbol.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using _Core._Scripts.Utility;

namespace XR
{
    public class XR_HnRGrid : XR_Grid
    {
        [SerializeField]
        protected XR_HnRController HnRController;

        /// <summary>
        /// Non-sticky slots return to sorting order 5 when revealed or hidden, while X3 symbols
        /// move to 51, just above the front layer.
        /// </summary>
        private const int FRONT_LAYER_ORDER = 50;
        private const int DEAFULT_LAYER_ORDER = 5;

        /// <summary>
        /// Zero, so any pause between reveal steps adds no timed delay.
        /// </summary>
        private const float REVEAL_STEP_WAIT = 0f;

        protected override IEnumerator RevealIn_Routine()
        {
            InvokeRevealSymbolsInStartedEvent();

            // Each step's slot indexes go with the reel at the same index, so CT_Reels needs at
            // least as many entries as there are steps.
            int steps = defaultRevealSlotSteps.Length;
            for (int step = 0; step < steps; step++)
            {
                int[] indexes = defaultRevealSlotSteps[step];

                CT_Reels[step].SetLoopStatus(false);

                for (int i = 0; i < indexes.Length; i++)
                {
                    int index = indexes[i];

                    XR_GridSlot slot = slots[index] as XR_GridSlot;
                    slot.GetSlotSymbol<XR_GridSlotSymbolBase>().revealInAnimationBehaviour = GetSlotAnimationInBehaviour();

                    // Sticky coins keep their current state, and when the feature is skipped no
                    // slot is revealed here.
                    if (!HnRController.StickyCoins.Contains(slot)
                        && !HnRController.IsSkippedFeature())
                    {
                        // The argument is true only for symbols that do not stick. Symbols that
                        // stick get their pre-boosted symbol and prize restored below.
                        slot.AppearForHnR(!HnRController.SymbolsToStick.Contains(slot.Symbol));

                        slot.SetSortingOrder(DEAFULT_LAYER_ORDER);

                        if (HnRController.SymbolsToStick.Contains(slot.Symbol))
                        {
                            var preBoostedSymbolInfo = HnRController.GetPreBoostedSymbolInfo(index);

                            // WaterCoinBonus keeps the symbol just set instead of the pre-boosted
                            // one, and jackpot symbols show no prize value.
                            if (preBoostedSymbolInfo.symbolType != SymbolType.WaterCoinBonus)
                            {
                                slot.SetSymbol(preBoostedSymbolInfo.symbolType);
                            }

                            if (!HnRController.JackpotSymbols.Contains(slot.Symbol))
                            {
                                slot.ShowPrize(preBoostedSymbolInfo.value);
                            }
                        }
                    }
                }

                // Only the first step plays a reel-stop sound.
                if (step == 0)
                {
                    m_reelStopCustomAudioClipSFX[step]?.Play();
                }

                OnRevealInStep(step, indexes);

                if (WaitForRevealStep(step, defaultRevealSlotSteps))
                {
                    yield return WaitForSecondsCustom.Get(REVEAL_STEP_WAIT);
                }
            }

            yield return waitSymbolsAppearing;

            foreach (AbstractGridSlot slot in slots)
            {
                // After the reveal, X3 symbols are drawn outside sprite masks and sorted above the
                // front layer, and RevealOut_Routine puts every symbol back inside the mask.
                if (slot.Symbol == SymbolType.X3)
                {
                    (slot as XR_GridSlot).GetSlotSymbol<XR_GridSlotSymbol>().SetSpriteMask(false);
                    slot.SetSortingOrder(FRONT_LAYER_ORDER + 1);
                }
            }

            InvokeRevealSymbolsInEndedEvent();
        }

        protected override void PlayReveal()
        {
            PlayRevealAbstarct();
        }

        protected override IEnumerator RevealOut_Routine()
        {
            InvokeRevealSymbolsOutStartedEvent();

            int steps = defaultRevealSlotSteps.Length;

            foreach (AbstractGridSlot slot in slots)
            {
                (slot as XR_GridSlot).GetSlotSymbol<XR_GridSlotSymbol>().SetSpriteMask(true);
            }

            for (int step = 0; step < steps; step++)
            {
                int[] indexes = defaultRevealSlotSteps[step];

                for (int i = 0; i < indexes.Length; i++)
                {
                    int index = indexes[i];

                    XR_GridSlot slot = slots[index] as XR_GridSlot;
                    slot.GetSlotSymbol<XR_GridSlotSymbolBase>().revealOutAnimationBehaviour = revealOutAnimationBehaviour;

                    // Sticky coins stay visible while the other slots hide.
                    if (!HnRController.StickyCoins.Contains(slot))
                    {
                        slot.HideForHnR();

                        slot.SetSortingOrder(DEAFULT_LAYER_ORDER);
                    }
                }

                // Each step's reel resumes looping and spinning as its slots hide.
                CT_Reels[step].SetLoopStatus(true);

                CT_Reels[step]?.StartSpining(spinSpeed, startDelay);

                OnRevealOutStep(step, indexes);
            }

            yield return waitSymbolsHiding;

            // This delay is put here so it doesn't interfere with player's faster skips
            yield return WaitForSecondsCustom.Get(AbstractGameController.GetFloatSetting("Grid", "RevealOutEndDelay", 0));

            InvokeRevealSymbolsOutEndedEvent();
        }

        protected override void SetSymbolValues() { }

        protected override IEnumerator Reveal_Routine()
        {
            yield return BeforeRevealOutRoutine?.Invoke();


            //Setting this here in case there's no revealing animation to stop it at the right time
            m_AudioPool = Singleton<SoundManager>.Instance.PlayTimeline(m_reelSpinSFX, EAudioType.FX2D);

            // The spin sound runs from before reveal-out until RevealIn_Routine has finished.
            yield return RevealOut_Routine();
            // Without result data the grid stays spinning, so no symbols are set, no reveal-in
            // runs and EndReveal is not called.
            if (currentData != null)
            {
                SetSymbols(currentData.symbols);

                // Waits 0.65 s with the new symbols already set before they are revealed.
                yield return WaitForSecondsCustom.Get(0.65f);

                yield return BeforeRevealInRoutine?.Invoke();


                yield return RevealIn_Routine();

                Singleton<SoundManager>.Instance.StopSource(m_AudioPool);

                yield return AfterRevealInRoutine?.Invoke();

                // This delay is put here so it doesn't interfere with player's faster skips
                yield return WaitForSecondsCustom.Get(AbstractGameController.GetFloatSetting("Grid", "RevealEndDelay", 0));

                EndReveal();
            }
        }

        public override void SetSymbols(SymbolType[] symbols)
        {
            for (int i = 0; i < Slots.Count; i++)
            {
                XR_GridSlotBase slot = Slots[i] as XR_GridSlotBase;
                // Slots beyond the symbols array are left as they are, so 12 symbols for 15 slots
                // leave slots 12 to 14 unchanged. Sticky coins are never overwritten.
                if (i > symbols.Length - 1)
                    break;

                if (!HnRController.StickyCoins.Contains(slot))
                {
                    slot.SetSymbol(symbols[i]);
                }
            }
        }

        public void SetHnRToLastPlay(SymbolType[] symbols, int[] values, Action onEndReveal)
        {
            // An unfinished reveal is stopped and closed with EndReveal before the grid is forced
            // into the final layout.
            if (revealRoutine != null)
            {
                StopCoroutine(revealRoutine);
                EndReveal();
            }

            Singleton<SoundManager>.Instance.StopSource(m_AudioPool);

            int steps = defaultRevealSlotSteps.Length;
            for (int step = 0; step < steps; step++)
            {
                int[] indexes = defaultRevealSlotSteps[step];

                for (int i = 0; i < indexes.Length; i++)
                {
                    int index = indexes[i];
                    // Symbols and values are read by slot index, so both must cover every index
                    // listed in the reveal steps.
                    int value = values[index];
                    var symbol = symbols[index];

                    slotsList[index].SetSymbol(symbol);

                    // Jackpot symbols are highlighted with value 0, so no prize amount is passed
                    // for them.
                    if (HnRController.JackpotSymbols.Contains(symbol))
                    {
                        value = 0;
                    }

                    (slotsList[index] as XR_GridSlot).HighlightSlot(value);
                    slotsList[index].GetSlotSymbol<XR_GridSlotSymbol>().SetSpriteMask(true);
                    slotsList[index].AppearRaw();
                }
            }

            // Called synchronously once every slot has been set.
            onEndReveal?.Invoke();
        }

        public void StopReel()
        {
            // Stops reel looping and restores every slot to its starting symbol with prize 0, so
            // startingSymbols needs an entry for every slot.
            foreach (XR_Reel reel in CT_Reels)
            {
                reel.SetLoopStatus(false);
            }

            for (int i = 0; i < slots.Count; i++)
            {
                slots[i].SetSymbol(startingSymbols[i]);
                (slots[i] as XR_GridSlot).ShowPrize(0);
            }
        }
    }
}
