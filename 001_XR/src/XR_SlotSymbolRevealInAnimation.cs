/*
 * Drops a grid symbol into place. Play moves the symbol to an offset start, raises the
 * appear-begin event and runs an overshoot movement coroutine on it that writes position and
 * motion blur at each step. Further callbacks land the symbol, raise appear-end and call Stop,
 * which halts the coroutine, clears the blur and snaps the symbol to its default position. Release
 * returns the instance to its pool.
 */
using System;
using UnityEngine;
using JazzDev.Easing;

namespace XR
{
    [Serializable]
    public class XR_SlotSymbolRevealInAnimation : SlotSymbolAnimation
    {
        Coroutine moveToCoroutine;

        public float globalSpeed = 1f;
        public float speed = 35f;
        public float decay = 8f;
        public float frequency = 1.25f;
        public float amplitude = 1.25f;
        public float overshootDuration = 1f;

        public Vector3 startPosOffset;

        public float motionBlurAmount = 200f;

        public EaseStyle fallEaseStyle;
        public EaseStyle overshootEaseStyle;

        public override void Play<SLOTSYMBOL>(SLOTSYMBOL slotsymbol)
        {
            Vector3 defLocalPosition = (slotsymbol as XR_GridSlotSymbolBase).defaultRenderLocalPosition;

            slotsymbol.localPosition = defLocalPosition + startPosOffset;
            slotsymbol.InvokeOnAppearBeginEvent();

            // Restarting Play on the same instance cancels the earlier movement, so two coroutines
            // do not fight over the position.
            if (moveToCoroutine != null)
                slotsymbol.StopCoroutine(moveToCoroutine);

            moveToCoroutine = slotsymbol.StartCoroutine(CoroutineAnimationUtil.OvershootMovement(
                startPosOffset, defLocalPosition, globalSpeed, speed, amplitude, frequency, decay, overshootDuration, fallEaseStyle,
                overshootEaseStyle, (result, velocity) =>
                {
                    // Blur is the vertical velocity value divided by smoothDeltaTime, times
                    // motionBlurAmount. A value of 0.01 at 0.02 seconds with the default 200 gives
                    // 100.
                    slotsymbol.localPosition = result;
                    (slotsymbol as XR_GridSlotSymbolBase).SetMotionBlurAmount(velocity.y / Time.smoothDeltaTime * motionBlurAmount);
                },
                () =>
                {
                    (slotsymbol as XR_GridSlotSymbolBase).OnSymbolLanded();
                    slotsymbol.InvokeOnAppearEndEvent();
                },
                () => Stop(slotsymbol)));
        }

        public override void Stop<SLOTSYMBOL>(SLOTSYMBOL slotsymbol)
        {
            if (moveToCoroutine != null)
                slotsymbol.StopCoroutine(moveToCoroutine);

            moveToCoroutine = null;

            var slot = slotsymbol as XR_GridSlotSymbolBase;
            slot.SetMotionBlurAmount(0f);
            slot.localPosition = slot.defaultRenderLocalPosition;
        }

        public override void Release()
        {
            ObjectPoolManager<XR_SlotSymbolRevealInAnimation>.Despawn(this);
        }
    }
}
