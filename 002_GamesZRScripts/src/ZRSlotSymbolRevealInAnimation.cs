/*
 * Drops a symbol from startPosOffset onto its rest position with an overshoot bounce. The movement
 * runs as a coroutine on the symbol and feeds its vertical velocity into motion blur. It raises
 * the appear begin event at once and the appear end event on landing. Stop snaps the symbol back
 * to rest, and Release returns the instance to its pool.
 */
using System;
using UnityEngine;
using JazzDev.Easing;

namespace Games.ZR._Scripts
{
    [Serializable]
    public class ZRSlotSymbolRevealInAnimation : SlotSymbolAnimation
    {
        /// <summary>
        /// Handle of the coroutine running on the symbol. It lets a replay or Stop end the previous
        /// movement.
        /// </summary>
        private Coroutine moveToCoroutine;

        public float globalSpeed = 1f;
        public float speed = 35f;
        public float decay = 8f;
        public float frequency = 1.25f;
        public float amplitude = 1.25f;
        public float overshootDuration = 1f;
        public float motionBlurAmount = 200f;

        public Vector3 startPosOffset;

        public EaseStyle fallEaseStyle;
        public EaseStyle overshootEaseStyle;

        public override void Play<SLOTSYMBOL>(SLOTSYMBOL slotsymbol)
        {
            Vector3 defaultRenderLocalPosition = (slotsymbol as ZRGridSlotSymbolBase).defaultRenderLocalPosition;

            // The symbol is placed at its start offset before the begin event, so listeners see
            // the starting pose.
            slotsymbol.localPosition = defaultRenderLocalPosition + startPosOffset;

            slotsymbol.InvokeOnAppearBeginEvent();

            // A replay on a pooled instance stops the earlier movement first, so that two
            // coroutines do not both write the position.
            if(moveToCoroutine != null)
            {
                slotsymbol.StopCoroutine(moveToCoroutine);
            }

            moveToCoroutine = slotsymbol.StartCoroutine(
                CoroutineAnimationUtil.OvershootMovement(
                    startPosOffset,
                    defaultRenderLocalPosition,
                    globalSpeed,
                    speed,
                    amplitude,
                    frequency,
                    decay,
                    overshootDuration,
                    fallEaseStyle,
                    overshootEaseStyle,
                    (result,velocity)=>
                                                    {
                                                        // Blur is velocity.y / smoothDeltaTime ×
                                                        // motionBlurAmount. For example, 0.02 / 0.016 × 200
                                                        // gives 250.
                                                        slotsymbol.localPosition = result;
                                                        (slotsymbol as ZRGridSlotSymbolBase).SetMotionBlurAmount(velocity.y / Time.smoothDeltaTime * motionBlurAmount);
                                                    },
                    ()=>
                                                    {
                                                        (slotsymbol as ZRGridSlotSymbolBase).OnSymbolLanded();
                                                        // The symbol's landing handler runs before the
                                                        // appear end event.
                                                        slotsymbol.InvokeOnAppearEndEvent();
                                                    },
                    ()=>
                                                    {
                                                        // This callback ends in Stop, which clears the blur
                                                        // and snaps the symbol to rest.
                                                        Stop(slotsymbol);
                                                    }));
        }

        public override void Stop<SLOTSYMBOL>(SLOTSYMBOL slotsymbol)
        {
            if(moveToCoroutine != null)
            {
                slotsymbol.StopCoroutine(moveToCoroutine);
            }

            // Cleared so that a later Play or Stop does not stop a finished coroutine.
            moveToCoroutine = null;

            (slotsymbol as ZRGridSlotSymbolBase).SetMotionBlurAmount(0);
            // Whatever frame the movement reached, the symbol ends exactly at its rest position.
            slotsymbol.localPosition = (slotsymbol as ZRGridSlotSymbolBase).defaultRenderLocalPosition;

        }

        public override void Release()
        {
            ObjectPoolManager<ZRSlotSymbolRevealInAnimation>.Despawn(this);
        }
    }
}
