/*
 * Pulses a slot symbol's scale between its default render scale and a target scale, and fades the
 * pulse in over about one second. Play raises the expectation-begin event and replaces any pulse
 * already running with a new coroutine started on the symbol. Stop raises the end event only when
 * a pulse was running, and it always puts the default scale back. Release returns the instance to
 * its pool.
 */
using System.Collections;
using _Core._Scripts.Utility;
using UnityEngine;

namespace XR
{
    [System.Serializable]
    public class XR_ExpectationAnimation : SlotSymbolAnimation
    {
        private Coroutine expectationCoroutine;

        public float duration = 1f;

        public Vector3 scale = Vector3.one * 1.05f;

        public override void Play<SLOTSYMBOL>(SLOTSYMBOL slotsymbol)
        {

            slotsymbol.InvokeOnExpectationBeginEvent();
            
            if (expectationCoroutine != null)
            {
                slotsymbol.StopCoroutine(expectationCoroutine);
            }
            expectationCoroutine = slotsymbol.StartCoroutine(ExpectationCoroutine());

            IEnumerator ExpectationCoroutine()
            {
                // transition grows by the frame time until it reaches 1, and Lerp clamps anything
                // above 1. This makes the pulse grow in from the default scale instead of jumping;
                // at 60 fps that takes about 60 frames.
                float transition = 0;
                while (true)
                {
                    if (transition < 1)
                    {
                        transition += Time.smoothDeltaTime;
                    }
                    // PingPong moves valueNor from 0 to 1 and back, driven by level time. With
                    // duration 1, one rise and fall takes two seconds, and every symbol pulsing at
                    // once stays in phase.
                    float valueNor = Mathf.PingPong(Time.timeSinceLevelLoad * (1 / duration), 1);
                    Vector3 final = Vector3.Lerp(slotsymbol.defaultRenderScale, scale, valueNor);
                    Vector3 target = Vector3.Lerp(slotsymbol.defaultRenderScale, final, transition);
                    
                    slotsymbol.scale = target;

                    yield return YieldInstructionUtility.WaitForUpdate;
                }
            }
        }

        public override void Stop<SLOTSYMBOL>(SLOTSYMBOL slotsymbol)
        {
            if (expectationCoroutine!= null)
            {
                slotsymbol.StopCoroutine(expectationCoroutine);
                slotsymbol.InvokeOnExpectationEndEvent();
            }
            expectationCoroutine = null;
            slotsymbol.scale = slotsymbol.defaultRenderScale;
        }

        public override void Release()
        {
            ObjectPoolManager<XR_ExpectationAnimation>.Despawn(this);
        }
    }
}
