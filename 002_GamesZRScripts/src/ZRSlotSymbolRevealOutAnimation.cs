/*
 * Moves a symbol from its rest position toward endPosOffset through the symbol's MoveTo, eased by
 * movementCurve. Motion blur follows the rate of change of the progress value, and the hide begin
 * and end events bracket the move.
 */
using System;
using UnityEngine;

namespace Games.ZR._Scripts
{
    [Serializable]
    public class ZRSlotSymbolRevealOutAnimation : SlotSymbolAnimation
    {
        public Vector3 endPosOffset;
        public float duration;
        public AnimationCurve movementCurve;
        public float motionBlurAmountMultiplier;

        public override void Play<SLOTSYMBOL>(SLOTSYMBOL slotsymbol)
        {
            // Local to each Play, so every hide starts its velocity from zero.
            float lastV = 0f;
            Vector3 defaultRenderLocalPosition = (slotsymbol as ZRGridSlotSymbolBase).defaultRenderLocalPosition;
            slotsymbol.localPosition = defaultRenderLocalPosition;

            slotsymbol.InvokeOnHideBeginEvent();
            slotsymbol.MoveTo(duration,0,endPosOffset,true,Interpolator.Get(movementCurve),
                                    (t,v)=>
                                    {
                                        // The velocity is the change in v per smoothed frame time.
                                        // For example, v going from 0.40 to 0.45 over 0.02 s gives
                                        // 2.5 before the multiplier.
                                        var velocity = (v - lastV)/Time.smoothDeltaTime;
                                        (slotsymbol as ZRGridSlotSymbolBase).SetMotionBlurAmount(velocity * motionBlurAmountMultiplier);
                                        lastV = v;
                                    },
                                    ()=>
                                    {
                                        slotsymbol.InvokeOnHideEndEvent();
                                        Stop(slotsymbol);
                                    });
        }


        /// <summary>
        /// Only clears the blur. The symbol stays where the move left it.
        /// </summary>
        public override void Stop<SLOTSYMBOL>(SLOTSYMBOL slotsymbol)
        {
            (slotsymbol as ZRGridSlotSymbolBase).SetMotionBlurAmount(0);
        }

        public override void Release()
        {
            ObjectPoolManager<ZRSlotSymbolRevealOutAnimation>.Despawn(this);
        }
    }
}
