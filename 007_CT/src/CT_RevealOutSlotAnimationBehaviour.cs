/*
 * Supplies reveal-out animations for slot symbols. GetPooledInstance spawns an instance from a
 * pool, and UpdateAnimationParameters copies the serialized template's duration, end offset, blur
 * multiplier and curve onto it. The Curve property reads and writes the template's curve.
 */
using UnityEngine;
using JazzDev.Easing;

namespace CT
{

  public class CT_RevealOutSlotAnimationBehaviour : SlotSymbolAnimationBehaviour
  {
    [SerializeField] protected CT_SlotSymbolRevealOutAnimation _revealAnimation;

    public AnimationCurve Curve
    {
      get { return _revealAnimation.movementCurve; }
      // Replacing the curve affects only instances set up afterwards; instances already set up
      // keep a reference to the previous curve.
      set { _revealAnimation.movementCurve = value; }
    }

    protected override SlotSymbolAnimation GetPooledInstance ()
    {
      // The spawned instance may still hold values from an earlier use until
      // UpdateAnimationParameters overwrites them.
      return ObjectPoolManager<CT_SlotSymbolRevealOutAnimation>.Spawn ();
    }

    /// <summary>
    /// Copies the template's settings onto the pooled instance. movementCurve is an AnimationCurve
    /// reference, so every instance shares the template's curve object.
    /// </summary>
    protected override ANIMATION UpdateAnimationParameters<ANIMATION> (ANIMATION revealAnimation)
    {
      var revealOutAnimation = revealAnimation as CT_SlotSymbolRevealOutAnimation;
      revealOutAnimation.duration = _revealAnimation.duration;
      revealOutAnimation.endPosOffset = _revealAnimation.endPosOffset;
      revealOutAnimation.motionBlurAmountMultiplier = _revealAnimation.motionBlurAmountMultiplier;
      revealOutAnimation.movementCurve = _revealAnimation.movementCurve;

      return revealOutAnimation as ANIMATION;
    }
  }
}
