using UnityEngine;
using JazzDev.Easing;

namespace CT
{

  public class CT_RevealInSlotAnimationBehaviour : SlotSymbolAnimationBehaviour
  {

    [SerializeField] protected CT_SlotSymbolRevealInAnimation revealAnimation;

    public float OverShootDuration
    {
      set => revealAnimation.overshootDuration = value;
      get => revealAnimation.overshootDuration;
    }

    /// <summary>
    /// Each reveal uses a pooled animation instance, not the serialized template.
    /// </summary>
    protected override SlotSymbolAnimation GetPooledInstance ()
    {
      return ObjectPoolManager<CT_SlotSymbolRevealInAnimation>.Spawn ();
    }

    /// <summary>
    /// Copies every tunable from the serialized template onto the pooled instance, which may still
    /// hold values from an earlier use. A field added to CT_SlotSymbolRevealInAnimation must also
    /// be copied here. The parameter shadows the field, hence the this. qualifier.
    /// </summary>
    protected override ANIMATION UpdateAnimationParameters<ANIMATION> (ANIMATION revealAnimation)
    {
      var revealInAnimation = revealAnimation as CT_SlotSymbolRevealInAnimation;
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
