/*
 * Supplies expectation animations from the pool. It copies the duration and scale of the
 * serialized expectationAnimation onto each spawned instance, so every instance handed out uses
 * this component's settings.
 */
using QuavoVia.Pool;
using UnityEngine;

namespace Games.ZR._Scripts
{
    public class ZRExpectationAnimationBehaviour : SlotSymbolAnimationBehaviour
    {
        [SerializeField] ZRExpectationAnimation expectationAnimation;

        protected override SlotSymbolAnimation GetPooledInstance()
        {
            return ObjectPoolManager<ZRExpectationAnimation>.Spawn();
        }

        protected override ANIMATION UpdateAnimationParameters <ANIMATION>(ANIMATION revealAnimation)
        {
            var animation = revealAnimation as ZRExpectationAnimation;
            animation.duration = this.expectationAnimation.duration;
            animation.scale = this.expectationAnimation.scale;

            return animation as ANIMATION;
        }
    }
}
