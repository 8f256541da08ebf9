/*
 * A reveal-out behaviour spawns a pooled ZRSlotSymbolRevealOutAnimation and copies its duration,
 * end offset, blur multiplier and curve from an inspector-set template before each play.
 */
using UnityEngine;

namespace Games.ZR._Scripts
{
    public class ZRRevealOutSlotAnimationBehaviour : SlotSymbolAnimationBehaviour
    {
        [SerializeField]
        protected ZRSlotSymbolRevealOutAnimation _revealAnimation;

        /// <summary>
        /// ZRGrid swaps this curve between the base-game curve and the collector coin curve. The
        /// swap reaches the next instance prepared by UpdateAnimationParameters.
        /// </summary>
        public AnimationCurve Curve
        {
            get => _revealAnimation.movementCurve;
            set => _revealAnimation.movementCurve = value;
        }

        protected override SlotSymbolAnimation GetPooledInstance()
        {
            return ObjectPoolManager<ZRSlotSymbolRevealOutAnimation>.Spawn();
        }

        protected override ANIMATION UpdateAnimationParameters<ANIMATION>(ANIMATION revealAnimation)
        {
            ZRSlotSymbolRevealOutAnimation revealInAnimation = (revealAnimation as ZRSlotSymbolRevealOutAnimation);
            revealInAnimation.duration = _revealAnimation.duration;
            revealInAnimation.endPosOffset = _revealAnimation.endPosOffset;
            revealInAnimation.motionBlurAmountMultiplier = _revealAnimation.motionBlurAmountMultiplier;
            revealInAnimation.movementCurve = _revealAnimation.movementCurve;
            return revealInAnimation as ANIMATION;
        }
    }
}
