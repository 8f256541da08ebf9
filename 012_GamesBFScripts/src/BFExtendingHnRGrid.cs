/*
 * Drives a hold-and-respin grid in which coins held by the HnR controller stay untouched while the
 * other slots are refilled and revealed. Reveals work through five groups of eight slot indices.
 * Held coins are not re-animated, and they are lifted to a higher sorting order. SetSymbolValues
 * is hooked to the reveal-start event in Awake and highlights values on stickable non-jackpot
 * symbols. SetGridEqualToFirstSpin fills the sticky set from the first play, and SetHnRToLastPlay
 * stops any running reveal and sets every slot to a final layout at once.
 */
using System;
using System.Collections;
using System.Linq;
using _Core._Scripts.Utility;
using ScriptsSharedByGames.Utils;
using UnityEngine;

namespace Games.BF._Scripts
{
    public class BFExtendingHnRGrid : BFGrid
    {
        /// <summary>
        /// Supplies the held coin set, the symbols that stick, the jackpot symbols and the wild
        /// symbol that the reveal and value steps check.
        /// </summary>
        [SerializeField]protected BFExtendedPlaysBonus HnRController;

        const int FRONT_LAYER_ORDER = 50;
        /// <summary>
        /// Sorting order for slots that are not held; held coins use 15 so they draw over their
        /// neighbours.
        /// </summary>
        const int DEFAULT_LAYER_ORDER = 14;

        void OnEnable()
        {
            SetSymbolsBGMask(true);
        }

        void OnDisable()
        {
            SetSymbolsBGMask(false);
        }

        /// <summary>
        /// With true, every slot gets sorting order 5; with false the loop changes nothing, so
        /// OnDisable leaves the existing orders in place.
        /// </summary>
        void SetSymbolsBGMask(bool canSetSortingOrder)
        {
            foreach (var slot in Slots)
            {
                if (canSetSortingOrder)
                {
                    slot.SetSortingOrder(5);
                }
            }
        }

        /// <summary>
        /// Writes symbols by index to each slot that is not a held coin, so held coins keep their
        /// symbol across spins; if the array is shorter than Slots, the remaining slots are left as
        /// they are.
        /// </summary>
        public override void SetSymbols(SymbolType[] symbols)
        {
            for (var i = 0; i < Slots.Count; i++)
            {
                if (i > symbols.Length - 1)
                {
                    break;
                }

                var slotToSet = Slots[i] as BFGridSlot;
                var contains = HnRController.StickyCoins.Contains(slotToSet);
                if(!contains)
                {
                    slotToSet.SetSymbol(symbols[i]);
                }
            }
        }

        /// <summary>
        /// Five steps of eight indices with a stride of 5: step 0 reveals 0, 5, ..., 35 and step 4
        /// reveals 4, 9, ..., 39, so each index from 0 to 39 appears exactly once.
        /// </summary>
        protected override int[][] defaultRevealSlotSteps { get; } =
        {
            new [] { 0, 5, 10, 15, 20, 25, 30, 35 },
            new [] { 1, 6, 11, 16, 21, 26, 31, 36 },
            new [] { 2, 7, 12, 17, 22, 27, 32, 37 },
            new [] { 3, 8, 13, 18, 23, 28, 33, 38 },
            new [] { 4, 9, 14, 19, 24, 29, 34, 39 },
        };

        protected override IEnumerator RevealIn_Routine()
        {
            InvokeRevealSymbolsInStartedEvent();

            var revealSteps = defaultRevealSlotSteps.Length;
            for (var revealStep = 0; revealStep < revealSteps; revealStep++)
            {
                var steps = defaultRevealSlotSteps[revealStep];

                foreach (var step in steps)
                {
                    var slot = slots[step] as BFGridSlot;
                    
                    // The in-animation behaviour is assigned to held coins as well, even though
                    // they do not appear again.
                    slot.GetSlotSymbol<BFGridSlotSymbolBase>().revealInAnimationBehaviour = GetSlotAnimationInBehaviour();
                    var stickiedCoin = HnRController.StickyCoins.Contains(slot);
                    if (!stickiedCoin)
                    {
                        // A slot is stickable if its symbol is in SymbolsToStick or is the wild
                        // symbol; the flag passed to AppearForHnR is true only for symbols that
                        // are neither.
                        var isNotSymbolToSticky = !HnRController.SymbolsToStick.Contains(slot.Symbol);
                        if(isNotSymbolToSticky)
                        {
                            isNotSymbolToSticky = !(slot.Symbol == HnRController.wildSymbol);
                        }
                        slot.AppearForHnR(isNotSymbolToSticky);
                        slot.SetSortingOrder(DEFAULT_LAYER_ORDER);
                    }
                    else
                    {
                        // Held coins are not re-animated and sit at 15, one above
                        // DEFAULT_LAYER_ORDER, so revealing neighbours do not cover them.
                        slot.SetSortingOrder(15);
                    }
                }

                OnRevealInStep(revealStep, steps);

                // The pause between steps happens only when WaitForRevealStep allows it, and its
                // length comes from GetRevealInColumnInterval.
                if (WaitForRevealStep(revealStep, defaultRevealSlotSteps))
                {
                    yield return WaitForSecondsCustom.Get(GetRevealInColumnInterval(), true, false);
                }
            }

            // The ended event waits until the appear animations have finished.
            yield return waitSymbolsAppearing;

            InvokeRevealSymbolsInEndedEvent();

            OnRevealInStartedStep();
        }
        protected override void Awake()
        {
            base.Awake();
            // Because of this subscription, the value highlights are applied at the start of each
            // reveal-in, before any slot appears.
            OnRevealSymbolsInStartedEvent += SetSymbolValues;
        }
        protected override IEnumerator RevealOut_Routine()
        {
            InvokeRevealSymbolsOutStartedEvent();

            var revealSteps = defaultRevealSlotSteps.Length;
            for (var revealStep = 0; revealStep < revealSteps; revealStep++)
            {
                var steps = defaultRevealSlotSteps[revealStep];

                foreach (var step in steps)
                {
                    var slot = slots[step] as BFGridSlot;
                    slot.GetSlotSymbol<BFGridSlotSymbolBase>().revealOutAnimationBehaviour = revealOutAnimationBehaviour;
                    var stickiedCoin = HnRController.StickyCoins.Contains(slot);
                    if (!stickiedCoin)
                    {
                        // Only slots that are not held are hidden; held coins stay visible through
                        // the reveal-out.
                        slot.HideForHnR();
                        slot.SetSortingOrder(DEFAULT_LAYER_ORDER);
                    }
                    else
                    {
                        slot.SetSortingOrder(15);
                    }
                }

                OnRevealOutStep(revealStep, steps);
            }

            yield return waitSymbolsHiding;

            // An extra delay, read from the Grid/RevealOutEndDelay setting with 0 as the default,
            // runs before the ended event fires.
            yield return WaitForSecondsCustom.Get((float)AbstractGameController.GetFloatSetting("Grid", "RevealOutEndDelay", 0), true, false);

            InvokeRevealSymbolsOutEndedEvent();
        }

        /// <summary>
        /// Runs only when the current data has symbol values; value i goes to slot i, so
        /// symbolValues must be at least as long as slotsList.
        /// </summary>
        protected override void SetSymbolValues()
        {
            if (currentData.hasSymbolValues)
            {
                for (int i = 0; i < slotsList.Count; i++)
                {
                    var slot = slotsList[i] as BFGridSlot;
                    var containsJackpotSymbol = HnRController.JackpotSymbols.Contains(slot.Symbol);
                    var isSymbolToStick = slot.Symbol.In(HnRController.SymbolsToStick);
                    if (!containsJackpotSymbol && isSymbolToStick) 
                    {
                        slot.HighlightSlot(currentData.symbolValues[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Symbols and values are indexed by slot and must cover indices 0 to 39 from the step
        /// table.
        /// </summary>
        public void SetHnRToLastPlay(SymbolType[] symbols, int[] values, Action onEndReveal)
        {
            // Stopping the running reveal and calling EndReveal first keeps that coroutine from
            // changing the slots set below.
            if (revealRoutine != null)
            {
                StopCoroutine(revealRoutine);

                EndReveal();
            }

            var blankCoin = AbstractGameController.InstanceAs<BFGameController>().BlankCoinSymbol;
            for (int revealStep = 0; revealStep < defaultRevealSlotSteps.Length; revealStep++)
            {
                var steps = defaultRevealSlotSteps[revealStep];

                foreach (var step in steps)
                {
                    var slot = slotsList[step] as BFGridSlot;
                    var symbolTypeToReveal = symbols[step];
                    slot.SetSortingOrder(DEFAULT_LAYER_ORDER);
                    slot.SetSymbol(symbolTypeToReveal);


                    // Jackpot symbols get a prize of 0, and the blank coin shows its value from
                    // values; other symbols get no prize call.
                    if (HnRController.JackpotSymbols.Contains(symbolTypeToReveal))
                    {
                        slot.SetSymbol(symbolTypeToReveal);
                        slot.ShowPrize(0);                        
                    }
                    else if (symbolTypeToReveal == blankCoin)
                    {
                        slot.ShowPrize(values[step]);
                    }

                    // Every slot appears through AppearRaw with no waits, so onEndReveal runs in
                    // the same call, before this method returns.
                    slotsList[step].AppearRaw();
                }
            }
            onEndReveal?.Invoke();
        }

        /// <summary>
        /// Copies the first play's grid, stores its symbols as startingSymbols and clears the prize
        /// on every slot. Each stickable symbol is added to StickyCoins whether or not it has a
        /// value, so later SetSymbols calls and reveals leave that slot alone.
        /// </summary>
        public void SetGridEqualToFirstSpin(BFFreeplaysData data)
        {
            AbstractGridData gridData = data.plays[0];

            startingSymbols = gridData.symbols.ToList();

            for (var i = 0; i < slotsList.Count; i++)
            {
                var slot = slotsList[i] as BFGridSlot;
                var symbolToReveal = gridData.symbols[i];
                slot.SetSymbol(symbolToReveal);
                slot.ShowPrize(0);
                if (symbolToReveal.In(HnRController.SymbolsToStick))
                {
                    slot.SetSymbol(symbolToReveal);
                    slot.ShowPrize(0);
                    // A positive value is highlighted, but for jackpot symbols the highlight is
                    // then reset to 0; for example, a value of 50 on a jackpot symbol shows 0.
                    if (gridData.symbolValues[i] > 0)
                    {
                        slot.HighlightSlot(gridData.symbolValues[i]);
                        if (HnRController.JackpotSymbols.Contains(symbolToReveal))
                        {
                            slot.HighlightSlot(0);
                        }
                        slot.SetSortingOrder(DEFAULT_LAYER_ORDER);
                    }
                    HnRController.StickyCoins.Add(slot);
                }
            }
        }
    }
}
