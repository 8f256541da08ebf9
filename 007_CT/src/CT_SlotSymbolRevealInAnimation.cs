/*
 * A pooled reveal-in animation for a grid symbol. Play places the symbol at its default render
 * position plus startPosOffset, raises the appear-begin event and starts an overshoot movement
 * coroutine on the symbol. Each step of that coroutine writes the position and a motion blur
 * scaled by vertical velocity. Its later callbacks land the symbol, raise appear-end and call
 * Stop, which clears the blur and snaps the symbol back to its default position. Release returns
 * the instance to its pool.
 */
using DG.Tweening;
using JazzDev.Easing;
using UnityEngine;

namespace CT
{
    [System.Serializable]
    public class CT_SlotSymbolRevealInAnimation : SlotSymbolAnimation
    {
        public float globalSpeed = 1f;
        public float speed = 35;
        public float decay = 8;
        public float frequency = 1.25f;
        public float amplitude = 1.25f;
        public float overshootDuration = 1;
        public Vector3 startPosOffset;
        public float motionBlurAmount = 200;

        public EaseStyle fallEaseStyle;
        public EaseStyle overshootEaseStyle;

        /// <summary>
        /// Kept so that replaying or Stop can halt an earlier movement coroutine started by this
        /// instance.
        /// </summary>
        Coroutine moveToCoroutine;
        public override void Play<SLOTSYMBOL> (SLOTSYMBOL slotsymbol)
        {
            Vector3 defaultPosition = (slotsymbol as CT_GridSlotSymbolBase).defaultRenderLocalPosition;

            // The symbol is placed at the offset start before the appear-begin event is raised.
            slotsymbol.localPosition = defaultPosition + startPosOffset;

            slotsymbol.InvokeOnAppearBeginEvent ();

            if (moveToCoroutine != null)
            {
                slotsymbol.StopCoroutine (moveToCoroutine);
            }

            moveToCoroutine = slotsymbol.StartCoroutine
            (
                CoroutineAnimationUtil.OvershootMovement
                (
                    startPosOffset, defaultPosition, globalSpeed, speed,
                    amplitude, frequency, decay, overshootDuration,
                    fallEaseStyle, overshootEaseStyle, 

                    (result, velocity) =>
                    {
                        // The velocity's y component is divided by smoothDeltaTime and scaled by
                        // motionBlurAmount, so the blur follows the symbol's direction and speed.
                        slotsymbol.localPosition = result;
                        (slotsymbol as CT_GridSlotSymbolBase).SetMotionBlurAmount(velocity.y / Time.smoothDeltaTime * motionBlurAmount);
                    },

                    () =>
                    {
                        (slotsymbol as CT_GridSlotSymbolBase).OnSymbolLanded();
                        slotsymbol.InvokeOnAppearEndEvent();
                    },

                    () => Stop (slotsymbol)
                )
            );
        }

        public override void Stop<SLOTSYMBOL> (SLOTSYMBOL slotsymbol)
        {
            if (moveToCoroutine != null)
            {
                slotsymbol.StopCoroutine (moveToCoroutine);
            }
            // Cleared after stopping, so a later Play does not try to stop a finished coroutine.
            moveToCoroutine = null;

            var castedSymbol = slotsymbol as CT_GridSlotSymbolBase;
            castedSymbol.SetMotionBlurAmount (0);

            // The symbol always ends at its default render position, even if the movement was cut
            // short.
            slotsymbol.localPosition = castedSymbol.defaultRenderLocalPosition;
        }

        public override void Release ()
        {
            ObjectPoolManager<CT_SlotSymbolRevealInAnimation>.Despawn (this);
        }
    }
}
