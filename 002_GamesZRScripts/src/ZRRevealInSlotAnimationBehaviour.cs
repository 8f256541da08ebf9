/*
 * A reveal-in behaviour keeps an inspector-set template animation. Each play spawns a pooled
 * ZRSlotSymbolRevealInAnimation and copies the template's tuning fields onto it. This way one
 * template drives every pooled instance, and a change to the template reaches instances prepared
 * afterwards.
 */
using UnityEngine;

namespace Games.ZR._Scripts
{
    public class ZRRevealInSlotAnimationBehaviour : SlotSymbolAnimationBehaviour
    {
        [SerializeField]
        protected ZRSlotSymbolRevealInAnimation revealAnimation;

        /// <summary>
        /// Reads and writes the template, not a running instance. ZRGrid sets this to 0 and back,
        /// which takes effect on the next prepared animation.
        /// </summary>
        public float OverShootDuration
        {
            get => revealAnimation.overshootDuration;
            set => revealAnimation.overshootDuration = value;
        }


        protected override SlotSymbolAnimation GetPooledInstance()
        {
            return ObjectPoolManager<ZRSlotSymbolRevealInAnimation>.Spawn();
        }
        /// <summary>
        /// Copies every tuning field from the template to the pooled instance. The instance's own
        /// coroutine handle is left as it was.
        /// </summary>
        protected override ANIMATION UpdateAnimationParameters<ANIMATION>(ANIMATION revealAnimation)
        {
            ZRSlotSymbolRevealInAnimation revealInAnimation = (revealAnimation as ZRSlotSymbolRevealInAnimation);
            revealInAnimation.startPosOffset = this.revealAnimation.startPosOffset;
            revealInAnimation.globalSpeed = this.revealAnimation.globalSpeed;
            revealInAnimation.speed = this.revealAnimation.speed;
            revealInAnimation.decay = this.revealAnimation.decay;
            revealInAnimation.frequency = this.revealAnimation.frequency;
            revealInAnimation.amplitude = this.revealAnimation.amplitude;
            revealInAnimation.overshootDuration = this.revealAnimation.overshootDuration;
            revealInAnimation.motionBlurAmount = this.revealAnimation.motionBlurAmount;
            revealInAnimation.fallEaseStyle = this.revealAnimation.fallEaseStyle;
            revealInAnimation.overshootEaseStyle = this.revealAnimation.overshootEaseStyle;
            return revealInAnimation as ANIMATION;
        }
    }
}
