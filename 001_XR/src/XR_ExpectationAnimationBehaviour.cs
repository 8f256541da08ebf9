/*
 * Gives out expectation animations taken from a pool. It copies this behaviour's inspector
 * duration and scale onto the instance it is handed, so a reused instance picks up these values.
 */
using UnityEngine;

namespace XR
{
    public class XR_ExpectationAnimationBehaviour : SlotSymbolAnimationBehaviour
    {
        [SerializeField] private XR_ExpectationAnimation expectationAnimation;

        protected override SlotSymbolAnimation GetPooledInstance()
        {
            return ObjectPoolManager<XR_ExpectationAnimation>.Spawn();
        }

        protected override ANIMATION UpdateAnimationParameters<ANIMATION>(ANIMATION revealAnimation)
        {
            XR_ExpectationAnimation targetAnimation = revealAnimation as XR_ExpectationAnimation;
            targetAnimation.duration = expectationAnimation.duration;
            targetAnimation.scale = expectationAnimation.scale;
            return targetAnimation as ANIMATION;
        }
    }
}
