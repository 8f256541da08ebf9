/*
 * A pooled reveal-out animation for a grid symbol. Play resets the symbol to its default render
 * position, raises hide-begin and moves it toward endPosOffset over duration using movementCurve.
 * On every step it derives a motion blur from the change in the curve's value. On completion it
 * raises hide-end and calls Stop, which only clears the blur. Release returns the instance to its
 * pool.
 */
using UnityEngine;

namespace CT
{
    [System.Serializable]
    public class CT_SlotSymbolRevealOutAnimation : SlotSymbolAnimation
    {
        public Vector3 endPosOffset;

        public float duration;
        public AnimationCurve movementCurve;
        public float motionBlurAmountMultiplier;
        public override void Play<SLOTSYMBOL> (SLOTSYMBOL slotsymbol)
        {
            // Captured by the step callback to hold the previous step's value, starting from 0.
            float lastV = 0;
            Vector3 lastPosition = (slotsymbol as CT_GridSlotSymbolBase).defaultRenderLocalPosition;
            slotsymbol.localPosition = lastPosition;

            slotsymbol.InvokeOnHideBeginEvent ();

            slotsymbol.MoveTo
            (
                duration,
                0,
                endPosOffset,
                true,
                Interpolator.Get (movementCurve),

                (t, v) =>
                {
                    // The change in v since the last step, divided by smoothDeltaTime, gives the
                    // speed that drives the blur.
                    float velocity = (v - lastV) / Time.smoothDeltaTime;
                    (slotsymbol as CT_GridSlotSymbolBase).SetMotionBlurAmount (velocity * motionBlurAmountMultiplier);

                    lastV = v;
                },

                () =>
                {
                    slotsymbol.InvokeOnHideEndEvent ();
                    Stop (slotsymbol);
                }
            );
        }

        /// <summary>
        /// Only the blur is reset here; the position is left wherever the move ended.
        /// </summary>
        public override void Stop<SLOTSYMBOL> (SLOTSYMBOL slotsymbol)
        {
            (slotsymbol as CT_GridSlotSymbolBase).SetMotionBlurAmount (0);
        }

        public override void Release ()
        {
            ObjectPoolManager<CT_SlotSymbolRevealOutAnimation>.Despawn (this);
        }
    }
}
