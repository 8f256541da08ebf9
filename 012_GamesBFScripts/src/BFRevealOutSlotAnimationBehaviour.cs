/*
 * Hands out pooled BFSlotSymbolRevealOutAnimation instances configured from the serialized
 * _revealAnimation template. GetPooledInstance spawns the instance from ObjectPoolManager.
 * UpdateAnimationParameters then copies the duration, end offset, blur multiplier and curve onto
 * it before the inherited GetAnimation returns it.
 */
using UnityEngine;

namespace Games.BF._Scripts
{
    public class BFRevealOutSlotAnimationBehaviour : SlotSymbolAnimationBehaviour
    {
        [SerializeField]
        protected BFSlotSymbolRevealOutAnimation _revealAnimation;

        public AnimationCurve Curve
        {
            get => _revealAnimation.movementCurve;
            set => _revealAnimation.movementCurve = value;
        }

        protected override SlotSymbolAnimation GetPooledInstance()
        {
            return ObjectPoolManager<BFSlotSymbolRevealOutAnimation>.Spawn();
        }

        protected override ANIMATION UpdateAnimationParameters<ANIMATION>(ANIMATION revealAnimation)
        {
            BFSlotSymbolRevealOutAnimation revealInAnimation = (revealAnimation as BFSlotSymbolRevealOutAnimation);
            revealInAnimation.duration = _revealAnimation.duration;
            revealInAnimation.endPosOffset = _revealAnimation.endPosOffset;
            revealInAnimation.motionBlurAmountMultiplier = _revealAnimation.motionBlurAmountMultiplier;
            // AnimationCurve is a reference type, so every instance gets the template's curve
            // object itself; editing it through Curve changes it for all of them.
            revealInAnimation.movementCurve = _revealAnimation.movementCurve;
            return revealInAnimation as ANIMATION;
        }
    }
}
