/*
 * Moves a grid symbol from its default position toward an end offset along a curve, setting motion
 * blur from how fast the curve value changes. When the movement ends it raises the hide-end event,
 * and Stop clears the blur.
 */
using System;
using UnityEngine;
using JazzDev.Easing;

namespace XR
{
  [Serializable]
  public class XR_SlotSymbolRevealOutAnimation : SlotSymbolAnimation
  {
    public Vector3 endPosOffset;
    public float duration;
    public AnimationCurve movementCurve;
    public float motionBlurAmountMultiplier;

    public override void Play<SLOTSYMBOL> (SLOTSYMBOL slotsymbol)
    {
      float lastV = 0f;

      Vector3 defLocalPosition = (slotsymbol as XR_GridSlotSymbolBase).defaultRenderLocalPosition;
      slotsymbol.localPosition = defLocalPosition;
      slotsymbol.InvokeOnHideBeginEvent ();

      slotsymbol.MoveTo (duration, 0f, endPosOffset, true, Interpolator.Get (movementCurve), (t, v) => {
        // Blur is the change in curve value since the previous step, per second. Going from 0.4 to
        // 0.5 over 0.02 seconds gives 5, which is then multiplied by the multiplier.
        float motionBlurAmount = (v - lastV) / Time.smoothDeltaTime;

        (slotsymbol as XR_GridSlotSymbolBase).SetMotionBlurAmount (motionBlurAmount * motionBlurAmountMultiplier);

        lastV = v;
      }, () => {
        slotsymbol.InvokeOnHideEndEvent ();

        Stop (slotsymbol);
      });
    }

    public override void Stop<SLOTSYMBOL> (SLOTSYMBOL slotsymbol)
    {
      (slotsymbol as XR_GridSlotSymbolBase).SetMotionBlurAmount (0f);
    }

    public override void Release ()
    {
      ObjectPoolManager<XR_SlotSymbolRevealOutAnimation>.Despawn (this);
    }
  }
}
