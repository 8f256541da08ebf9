using System;
using System.Collections.Generic;
using _Core._Scripts.Utility;
using UnityEngine;

namespace Games.ZR._Scripts
{
    /// <summary>
    /// The base-game grid: five columns of three slots, revealed column by column, with idle
    /// breakers and the expectation and anticipation events the characters follow.
    /// </summary>
    public class ZRGrid : ZRGridBase<ZRGridSlotBase>
    {
        /// <summary>
        /// Slot index is row * 5 + column; each step reveals one column.
        /// </summary>
        protected override int[][] defaultRevealSlotSteps { get; } = new int[][]
        {
            new[] { 0, 5, 10 },
            new[] { 1, 6, 11 },
            new[] { 2, 7, 12 },
            new[] { 3, 8, 13 },
            new[] { 4, 9, 14 }
        };

        public event Action<List<int>> OnExpectationStartEvent;
        public event Action<int> OnColumnExpectationEndEvent;
        public event Action<float> OnAnticipationStartEvent;
        public event Action OnAnticipationEndEvent;

        [SerializeField]
        private AnimationCurve collectorCoinRevealOutAnimationCurve;

        private float baseGameRevealInAnimationBounceTime;
        private AnimationCurve baseGameRevealOutAnimationCurve;

        private ZRGridSlot lastIdleBreakerPlayedSlot;

        /// <summary>
        /// How many times each column has been extended.
        /// </summary>
        private int[] columnHeights;

        protected override void Start()
        {
            base.Start();
            // The inspector values, restored by ChangeRevealCurves(true).
            baseGameRevealInAnimationBounceTime = revealInAnimationBehaviour.OverShootDuration;
            baseGameRevealOutAnimationCurve = revealOutAnimationBehaviour.Curve;
        }

        /// <summary>
        /// true restores the base-game reveal; false drops without overshoot and leaves along the
        /// collector coin curve.
        /// </summary>
        public virtual void ChangeRevealCurves(bool enableBaseGameCurve)
        {
            if (enableBaseGameCurve)
            {
                revealInAnimationBehaviour.OverShootDuration = baseGameRevealInAnimationBounceTime;
                revealOutAnimationBehaviour.Curve = baseGameRevealOutAnimationCurve;
            }
            else
            {
                revealInAnimationBehaviour.OverShootDuration = 0;
                revealOutAnimationBehaviour.Curve = collectorCoinRevealOutAnimationCurve;
            }
        }

        public void IncrementColumnHeight(int column)
        {
            columnHeights ??= new int[bounds.x];
            columnHeights[column]++;
        }

        public void ResetColumnHeights()
        {
            columnHeights = new int[bounds.x];
        }

        /// <summary>
        /// Hook called once a hold-and-respin reveal has ended.
        /// </summary>
        protected virtual void OnRevealInStartedStep()
        {
        }

        /// <summary>
        /// Shows each slot's value from the current data, or clears the prizes when it has none.
        /// The hold-and-respin grids run it as their reveal-in starts.
        /// </summary>
        protected virtual void SetSymbolValues()
        {
            for (int i = 0; i < slotsList.Count; i++)
            {
                if (currentData.hasSymbolValues)
                    ((ZRGridSlot)slotsList[i]).HighlightSlot(currentData.symbolValues[i]);
                else
                    ((ZRGridSlot)slotsList[i]).ShowPrize(0, false);
            }
        }

        public void ResetSortingOrder()
        {
            foreach (var slot in slotsList)
                slot.ResetSortingOrder();
        }

        /// <summary>
        /// Plays the idle breaker of a random slot that has one, not the same slot twice in a row.
        /// </summary>
        public void PlayIdleBreaker()
        {
            var slot = slots.GetRandom() as ZRGridSlot;
            // Caps retries at 50; the last pick plays even without a breaker.
            int i = 50;
            while ((!slot.SymbolHasIdleAnimationBreaker() || lastIdleBreakerPlayedSlot == slot) && i > 0)
            {
                i--;
                slot = slots.GetRandom() as ZRGridSlot;
            }
            lastIdleBreakerPlayedSlot = slot;
            slot.PlayIdleBreaker();
        }

        public void PlayIdleBreakerForAll()
        {
            foreach (var slot in slots)
                ((ZRGridSlot)slot).PlayIdleBreaker();
        }
    }
}
