/*
 * A grid for the HnR bonus that leaves the slots in the controller's StickyCoins list untouched
 * while the other slots are set, revealed and hidden. Reveal in and reveal out walk the slots
 * column by column from a five-by-eight index table, raising the grid's started and ended events
 * around each pass. Awake hooks SetSymbolValues to the reveal-in start event.
 * SetGridEqualToFirstSpin seeds the sticky set from the first play's symbols, and SetHnRToLastPlay
 * jumps straight to a final board, stopping any reveal in progress.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ScriptsSharedByGames.Utils;
using UnityEngine;

namespace Games.ZR._Scripts

{
    public class ZRExtendingHnRGrid : ZRGrid
    {
        [SerializeField]
        protected ZRExtendedPlaysBonus HnRController;

        private const int FRONT_LAYER_ORDER = 50;
        private const int DEFAULT_LAYER_ORDER = 10;
        private const int REVEAL_LAYER_ORDER = 15;

        /// <summary>
        /// Each inner array is one reveal step covering a column of a five-wide, eight-deep grid,
        /// where slot index = depth × 5 + column; step 2 is 2, 7, 12, … 37.
        /// </summary>
        protected override int[][] defaultRevealSlotSteps { get; } = new int[][]
        {
            new[] { 0, 5, 10, 15, 20, 25, 30, 35 },
            new[] { 1, 6, 11, 16, 21, 26, 31, 36 },
            new[] { 2, 7, 12, 17, 22, 27, 32, 37 },
            new[] { 3, 8, 13, 18, 23, 28, 33, 38 },
            new[] { 4, 9, 14, 19, 24, 29, 34, 39 }
        };

        public override void SetSymbols(SymbolType[] symbols)
        {
            for (int i = 0; i < Slots.Count; i++)
            {
                // Stops at the shorter of the slot list and the symbol array, so a short array
                // leaves the trailing slots unchanged.
                if (i > symbols.Length - 1)
                {
                    break;
                }

                var slot = Slots[i] as ZRGridSlot;

                // Sticky slots keep their current symbol across spins.
                if (!HnRController.StickyCoins.Contains(slot))
                {
                    slot.SetSymbol(symbols[i]);
                }
            }
        }

        protected override IEnumerator RevealIn_Routine()
        {
            InvokeRevealSymbolsInStartedEvent();

            var revealSteps = defaultRevealSlotSteps.Length;

            for (int revealStep = 0; revealStep < revealSteps; revealStep++)
            {
                var revealColumn = defaultRevealSlotSteps[revealStep];

                foreach (int i in revealColumn)
                {
                    var slot = slots[i] as ZRGridSlot;

                    slot.GetSlotSymbol<ZRGridSlotSymbolBase>().revealInAnimationBehaviour = GetSlotAnimationInBehaviour();

                    if (!HnRController.StickyCoins.Contains(slot))
                    {
                        // Slots whose symbol is neither stickable nor the wild get the big appear;
                        // stickable symbols and the wild get the plain one.
                        bool bigAppear = !HnRController.SymbolsToStick.Contains(slot.Symbol) && slot.Symbol != HnRController.wildSymbol;

                        slot.AppearForHnR(bigAppear);
                        // Non-sticky slots sit on layer 15 while revealed and go back to 10 when
                        // hidden; sticky slots keep the order set elsewhere, such as 50 from
                        // SetGridEqualToFirstSpin.
                        slot.SetSortingOrder(REVEAL_LAYER_ORDER);
                    }
                }

                OnRevealInStep(revealStep, revealColumn);

                // The column interval is awaited only when WaitForRevealStep allows it for this
                // step, after that step's slots have started appearing.
                if (WaitForRevealStep(revealStep, defaultRevealSlotSteps))
                {
                    yield return _Core._Scripts.Utility.WaitForSecondsCustom.Get(GetRevealInColumnInterval());
                }
            }

            yield return waitSymbolsAppearing;

            InvokeRevealSymbolsInEndedEvent();
            OnRevealInStartedStep();
        }

        protected override void Awake()
        {
            base.Awake();
            // Subscribed here so symbol values are highlighted at the start of each reveal in,
            // because RevealIn_Routine raises that event before touching any slot.
            OnRevealSymbolsInStartedEvent += SetSymbolValues;
        }

        protected override IEnumerator RevealOut_Routine()
        {
            InvokeRevealSymbolsOutStartedEvent();

            var revealSteps = defaultRevealSlotSteps.Length;

            for (int revealStep = 0; revealStep < revealSteps; revealStep++)
            {
                var revealColumn = defaultRevealSlotSteps[revealStep];

                foreach (int i in revealColumn)
                {
                    var slot = slots[i] as ZRGridSlot;

                    slot.GetSlotSymbol<ZRGridSlotSymbolBase>().revealOutAnimationBehaviour = revealOutAnimationBehaviour;

                    if (!HnRController.StickyCoins.Contains(slot))
                    {
                        slot.HideForHnR();
                        slot.SetSortingOrder(DEFAULT_LAYER_ORDER);
                    }
                }

                OnRevealOutStep(revealStep, revealColumn);
            }

            yield return waitSymbolsHiding;
            // After the hide animations finish, waits the RevealOutEndDelay setting before raising
            // the ended event.
            yield return _Core._Scripts.Utility.WaitForSecondsCustom.Get((float)AbstractGameController.GetFloatSetting("Grid", "RevealOutEndDelay"));
            InvokeRevealSymbolsOutEndedEvent();
        }

        protected override void SetSymbolValues()
        {
            if (currentData.hasSymbolValues)
            {
                for (int i = 0; i < slotsList.Count; i++)
                {
                    var symbol = slotsList[i] as ZRGridSlot;
                    // Highlights only stickable symbols that are not jackpots, using the value at
                    // the same index in currentData.symbolValues.
                    if (!HnRController.JackpotSymbols.Contains(symbol.Symbol) && symbol.Symbol.In(HnRController.SymbolsToStick))
                    {
                        symbol.HighlightSlot(currentData.symbolValues[i]);
                    }
                }
            }
        }

        public void SetHnRToLastPlay(SymbolType[] symbols, int[] values, System.Action onEndReveal)
        {

            // A reveal that is still running is stopped and closed with EndReveal first, so it
            // cannot overwrite the symbols set below.
            if (revealRoutine != null)
            {
                StopCoroutine(revealRoutine);
                EndReveal();
            }

            var blankCoinSymbols = Singleton<AbstractGameController>.InstanceAs<ZRGameController>().BlankCoinSymbol;

            for (int i = 0; i < defaultRevealSlotSteps.Length; i++)
            {
                foreach (int j in defaultRevealSlotSteps[i])
                {
                    var symbol = slotsList[j] as ZRGridSlot;


                    var curSym = symbols[j];

                    symbol.SetSymbol(curSym);

                    // Jackpot symbols show a prize of 0, blank coin symbols show their entry from
                    // values, and other symbols show no prize.
                    if (HnRController.JackpotSymbols.Contains(curSym))
                    {
                        symbol.SetSymbol(curSym);

                        symbol.ShowPrize(0, false);
                    }
                    else if (blankCoinSymbols.Contains(curSym))
                    {
                        symbol.ShowPrize(values[j], false);
                    }

                    // AppearRaw shows each slot directly, and onEndReveal runs right after the
                    // loop with no wait.
                    slotsList[j].AppearRaw();
                }
            }

            onEndReveal?.Invoke();
        }

        public void SetGridEqualToFirstSpin(ZRFreeplaysData data)
        {
            // Only the first play is used; its symbols also become startingSymbols.
            var spinData = data.plays[0];
            startingSymbols = spinData.symbols.ToList();

            for (int i = 0; i < slotsList.Count; i++)
            {
                var slot = slotsList[i] as ZRGridSlot;


                var curSym = spinData.symbols[i];

                slot.SetSymbol(curSym);

                slot.ShowPrize(0, false);

                if (HnRController.SymbolsToStick.Contains(curSym))
                {
                    slot.SetSymbol(curSym);

                    slot.ShowPrize(0, false);
                    // Stickable symbols with a positive value are highlighted with it and raised
                    // to layer 50, and jackpots are then highlighted again with 0. Every stickable
                    // symbol joins StickyCoins, even at value 0, so later reveals and SetSymbols
                    // skip it.
                    if (spinData.symbolValues[i] > 0)
                    {
                        slot.HighlightSlot(spinData.symbolValues[i]);

                        if (HnRController.JackpotSymbols.Contains(curSym))
                        {
                            slot.HighlightSlot(0);
                        }

                        slot.SetSortingOrder(FRONT_LAYER_ORDER);
                    }

                    HnRController.StickyCoins.Add(slot);
                }
            }
        }
    }
}
