/*
 * Supplies pooled BFExpectationAnimation instances and copies this component's serialized duration
 * and scale onto each one, so a reused pool instance carries the settings of the behaviour that
 * requested it.
 */
using Explodah.Pooling;
using UnityEngine;

namespace Games.BF._Scripts
{
    public class BFExpectationAnimationBehaviour : SlotSymbolAnimationBehaviour
    {
        [SerializeField] private BFExpectationAnimation expectationAnimation;

        protected override SlotSymbolAnimation GetPooledInstance()
        {
            return ObjectPoolManager<BFExpectationAnimation>.Spawn();
        }
        
        protected override ANIMATION UpdateAnimationParameters<ANIMATION>(ANIMATION revealAnimation)
        {
            // Assumes a BFExpectationAnimation; any other type makes the cast null and the next
            // line throws.
            var bfRevealAnimation =  revealAnimation as BFExpectationAnimation;
            bfRevealAnimation.duration = expectationAnimation.duration;
            bfRevealAnimation.scale = expectationAnimation.scale;
            return bfRevealAnimation as ANIMATION;
        }
    }
}
