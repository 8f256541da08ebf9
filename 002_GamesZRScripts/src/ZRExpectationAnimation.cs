/*
 * Pooled symbol animation that pulses a symbol between its default render scale and a target scale
 * for as long as it runs, easing in from the default scale. Stop restores the default scale.
 */
using System.Collections;
using _Core._Scripts.Utility;
using UnityEngine;

namespace Games.ZR._Scripts
{
    [System.Serializable]
    public class ZRExpectationAnimation : SlotSymbolAnimation
    {
        public float duration = 1f;
        public Vector3 scale = Vector3.one * 1.05f;

        Coroutine expectationCoroutine;

        public override void Play<SLOTSYMBOL>(SLOTSYMBOL slotsymbol)
        {
            slotsymbol.InvokeOnExpectationBeginEvent();

            // The begin event fires on every Play, but only one pulse coroutine is started until
            // Stop clears it.
            if(expectationCoroutine == null)
            expectationCoroutine = slotsymbol.StartCoroutine(Playing());

            IEnumerator Playing()
            {
                float transition = 0;

                while (true)
                {
                    if(transition < 1) transition += Time.smoothDeltaTime;
                    // PingPong over the level clock swings from 0 to 1 and back, each leg lasting
                    // duration seconds (1 s up and 1 s down by default). Symbols started at
                    // different times therefore pulse in step.
                    var scaleIn = Mathf.PingPong(Time.timeSinceLevelLoad * (1 / duration), 1);

                    var expectationScale = Vector3.Lerp(slotsymbol.defaultRenderScale, scale, scaleIn);
                    // transition grows by frame time until it reaches 1, so the pulse fades in
                    // over about a second instead of jumping to full size.
                    var smoothExpectationScale = Vector3.Lerp(slotsymbol.defaultRenderScale, expectationScale, transition);

                    slotsymbol.scale = smoothExpectationScale;

                    yield return YieldInstructionUtility.WaitForUpdate;
                }
            }
        }

        public override void Stop<SLOTSYMBOL>(SLOTSYMBOL slotsymbol)
        {
            if (expectationCoroutine != null)
            {
                slotsymbol.StopCoroutine(expectationCoroutine);
                slotsymbol.InvokeOnExpectationEndEvent();
            }

            expectationCoroutine = null;

            slotsymbol.scale = slotsymbol.defaultRenderScale;
        }

        public override void Release() => ObjectPoolManager<ZRExpectationAnimation>.Despawn(this);
    }
}
