/*
 * Provides pooled CT_ExpectationAnimation instances and copies the serialized template's duration
 * and scale onto each one.
 */
using UnityEngine;

namespace CT
{
    public class CT_ExpectationAnimationBehaviour : SlotSymbolAnimationBehaviour
    {
        [SerializeField] private CT_ExpectationAnimation expectationAnimation = null;

        protected override SlotSymbolAnimation GetPooledInstance()
        {
            return ObjectPoolManager<CT_ExpectationAnimation>.Spawn();
        }

        protected override ANIMATION UpdateAnimationParameters<ANIMATION>(ANIMATION revealAnimation) 
        {
            // The pooled instance is expected to be a CT_ExpectationAnimation.
            var animation = revealAnimation as CT_ExpectationAnimation;

            animation.duration = expectationAnimation.duration;
            animation.scale = expectationAnimation.scale;

            return animation as ANIMATION;
        }
    }
}
