using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using _Core._Scripts.Utility;

namespace XR
{
/// <summary>
/// Hold-and-respin grid: slots in HnRController.StickyCoins keep their symbol and coin through
/// every respin. All other slots are hidden, their column's reel strip spins behind them, and then
/// they are revealed with new symbols.
/// </summary>
public class XR_QuickHitHnRGrid : XR_Grid
{
    [SerializeField] protected XR_QuickHit HnRController;

    private const int FRONT_LAYER_ORDER = 50;
    private const int DEAFULT_LAYER_ORDER = 5;

    protected override IEnumerator RevealIn_Routine()
    {
        InvokeRevealSymbolsInStartedEvent();

        // --- Step through the reveal columns, play symbol animations ---
        int revealSteps = defaultRevealSlotSteps.Length;
        // Each reveal step also indexes CT_Reels, so CT_Reels needs at least one reel per entry in
        // defaultRevealSlotSteps.
        for (int revealStep = 0; revealStep < revealSteps; revealStep++)
        {
            var curRevealList = defaultRevealSlotSteps[revealStep];

            // Let this column's reel stop looping
            CT_Reels[revealStep].SetLoopStatus(false);

            for (int i = 0; i < curRevealList.Length; i++)
            {
                int index = curRevealList[i];
                // Every slot must be an XR_GridSlot; the cast gives null otherwise and the next
                // line throws.
                var slot = slots[index] as XR_GridSlot;

                // Ensure symbol IN animation behaviour is set
                slot.GetSlotSymbol<XR_GridSlotSymbolBase>().revealInAnimationBehaviour =
                    GetSlotAnimationInBehaviour();

                // If this slot is already sticky, leave its coins alone
                if (!HnRController.StickyCoins.Contains(slot))
                {
                    // Animate coin in or out
                    slot.AppearForHnR(!HnRController.SymbolsToStick.Contains(slot.Symbol));

                    // Put non-sticky slots on the default layer order
                    slot.SetSortingOrder(DEAFULT_LAYER_ORDER);
                }
            }

            // Optional custom SFX per column
            m_reelStopCustomAudioClipSFX[revealStep]?.Play();
            OnRevealInStep(revealStep, curRevealList);

            // When WaitForRevealStep returns false, the next column starts in the same frame with
            // no interval.
            if (WaitForRevealStep(revealStep, defaultRevealSlotSteps))
                yield return WaitForSecondsCustom.Get(GetRevealInColumnInterval());
        }

        // Wait until all coin/symbol animations in this group are finished
        yield return waitSymbolsAppearing;

        InvokeRevealSymbolsInEndedEvent();
    }

    protected override void PlayReveal()
    {
        PlayRevealAbstarct();
    }

    protected override IEnumerator RevealOut_Routine()
    {
        InvokeRevealSymbolsOutStartedEvent();

        int revealSteps = defaultRevealSlotSteps.Length;
        for (int revealStep = 0; revealStep < revealSteps; revealStep++)
        {
            var curRevealList = defaultRevealSlotSteps[revealStep];

            // --- First: play OUT on non-sticky coins ---
            for (int i = 0; i < curRevealList.Length; i++)
            {
                int index = curRevealList[i];
                var slot = slots[index] as XR_GridSlot;

                // Set the symbol OUT animation behaviour
                slot.GetSlotSymbol<XR_GridSlotSymbolBase>().revealOutAnimationBehaviour =
                    revealOutAnimationBehaviour;

                // If this coin was already sticky, skip hide logic
                if (!HnRController.StickyCoins.Contains(slot))
                {
                    slot.HideForHnR();                       // Play coin OUT animation
                    slot.SetSortingOrder(DEAFULT_LAYER_ORDER); // Back to the default layer order
                }
            }

            // --- Second: start this column's reel spinning ---
            CT_Reels[revealStep].SetLoopStatus(true);
            // The reel keeps looping until RevealIn_Routine clears the loop flag for this same
            // column. Clearing that flag is what lets the strip settle.
            CT_Reels[revealStep]?.StartSpining(
                spinSpeed,
                startDelay,
                null
            );

            OnRevealOutStep(revealStep, curRevealList);
        }

        yield return waitSymbolsHiding;
        // Extra pause after hiding, read from the "Grid" settings; it defaults to 0 seconds.
        yield return WaitForSecondsCustom.Get(AbstractGameController.GetFloatSetting("Grid", "RevealOutEndDelay", 0));

        InvokeRevealSymbolsOutEndedEvent();
    }

    protected override void SetSymbolValues()
    {
        if (currentData.hasSymbolValues)
        {
            // symbolValues is read by slot index, so it needs at least as many entries as
            // slotsList.
            for (int i = 0; i < slotsList.Count; i++)
            {
                XR_GridSlot symbol = slotsList[i] as XR_GridSlot;
                symbol.HighlightSlot(currentData.symbolValues[i]);
            }
        }
    }

    /// <summary>
    /// Order matters: hide and spin, swap symbols, then reveal. The spin SFX starts before the hide
    /// and stops only after the reveal, so it covers the whole spin.
    /// </summary>
    protected override IEnumerator Reveal_Routine()
    {
        yield return BeforeRevealOutRoutine?.Invoke();

        m_AudioPool = Singleton<SoundManager>.Instance.PlayTimeline(m_reelSpinSFX, EAudioType.FX);

        // 1) Play OUT animations on all current symbols + reels
        yield return RevealOut_Routine();

        // 2) Push new symbols into the grid (but keep coins in their sticky positions)
        if (currentData != null)
        {
            // Symbols are swapped while the slots are hidden. SetSymbols leaves sticky slots
            // unchanged, so their coins survive the respin.
            SetSymbols(currentData.symbols);

            yield return BeforeRevealInRoutine?.Invoke();

            // 3) Play IN animations on all non-sticky slots + reels
            yield return RevealIn_Routine();
            Singleton<SoundManager>.Instance.StopSource(m_AudioPool);

            yield return AfterRevealInRoutine?.Invoke();

            yield return WaitForSecondsCustom.Get(AbstractGameController.GetFloatSetting("Grid", "RevealEndDelay", 0));

            // 4) Mark reveal as complete
            EndReveal();
        }
    }

    /// <summary>
    /// Instantly restores the grid (symbols + coins) from lastPlay data
    /// without animations.
    /// </summary>
    public void SetHnRToLastPlay(SymbolType[] symbols, int[] values, Action onEndReveal)
    {
        // If mid-reveal, cancel it
        if (revealRoutine != null)
        {
            StopCoroutine(revealRoutine);
            // EndReveal still runs for the cancelled routine, so the reveal state is closed before
            // the grid is overwritten.
            EndReveal();
        }

        // Also stop any SFX that was playing
        Singleton<SoundManager>.Instance.StopSource(m_AudioPool);

        // Now loop over all columns/rows
        for (int col = 0; col < defaultRevealSlotSteps.Length; col++)
        {
            // symbols and values are read by slot index, so both must cover every index listed in
            // the reveal steps.
            foreach (int idx in defaultRevealSlotSteps[col])
            {
                int coinValue = values[idx];
                SymbolType sym = symbols[idx];

                // 1) Plain symbol in the correct slot:
                slotsList[idx].SetSymbol(sym);

                // 2) Coin value overlay
                var xrslot = slotsList[idx] as XR_GridSlot;
                xrslot.HighlightSlot(coinValue);

                // 3) Snap visuals out of IN/OUT state:
                slotsList[idx].AppearRaw();
            }
        }

        onEndReveal?.Invoke();
    }
    /// <summary>
    /// Seeds the grid from the first play. startingSymbols is recorded for StopReel, and every slot
    /// whose symbol is in SymbolsToStick becomes a sticky coin.
    /// </summary>
    public void SetGridEqualToFirstSpin(XR_FreeplaysData data)
    {
        var firstSpin = data.plays[0];

        startingSymbols = firstSpin.symbols.ToList();

        for (int index = 0; index < slotsList.Count; index++)
        {
            XR_GridSlot slot = slotsList[index] as XR_GridSlot;
            SymbolType symbol = firstSpin.symbols[index];

            slot.SetSymbol(symbol);
            slot.ShowPrize(0, false);

            if (HnRController.SymbolsToStick.Contains(symbol))
            {
                slot.SetSymbol(symbol);

                slot.ShowPrize(0, false);
                if (firstSpin.symbolValues[index] > 0)
                {
                    slot.HighlightSlot(firstSpin.symbolValues[index]);
                    // Coins with a value are drawn at order 50, above the order 5 used for
                    // non-sticky slots.
                    slot.SetSortingOrder(FRONT_LAYER_ORDER);
                }

                slot.SetJackpot(symbol);
                HnRController.StickyCoins.Add(slot);
            }
        }
    }

    public override void SetSymbols(SymbolType[] symbols)
    {
        for (int i = 0; i < Slots.Count; i++)
        {
            // If symbols is shorter than Slots, the remaining slots keep their current symbols.
            if (i > symbols.Length - 1) break;

            XR_GridSlotBase slot = Slots[i] as XR_GridSlotBase;
            if (!HnRController.StickyCoins.Contains(slot))
            {
                slot.SetSymbol(symbols[i]);
            }
        }
    }


    /// <summary>
    /// Stops every strip looping, so each one finishes its settle pass. The grid then returns to
    /// startingSymbols with prizes cleared. startingSymbols needs one entry per slot.
    /// </summary>
    public void StopReel()
    {
        foreach (XR_Reel reel in CT_Reels)
        {
            reel.SetLoopStatus(false);
        }

        for (int index = 0; index < slots.Count; index++)
        {
            slots[index].SetSymbol(startingSymbols[index]);
            (slots[index] as XR_GridSlot).ShowPrize(0, false);
        }
    }
}

}
