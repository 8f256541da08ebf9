/*
 * Pooled symbol animation that pulses a slot symbol's scale between its default render scale and a
 * target scale. The pulse fades in over about one second of frames and runs until Stop, which
 * restores the default scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using _Core._Scripts.Utility;

namespace CT
{
    [Serializable]
    public class CT_ExpectationAnimation : SlotSymbolAnimation
    {
        public float duration = 1;
        public Vector3 scale = Vector3.one * 1.05f;

        private Coroutine expectationCoroutine;

        public override void Play<SLOTSYMBOL>(SLOTSYMBOL slotsymbol)
        {
            slotsymbol.InvokeOnExpectationBeginEvent();

            // Restarting stops the previous pulse so only one drives this symbol.
            if (expectationCoroutine != null)
            {
                slotsymbol.StopCoroutine(expectationCoroutine);
            }

            expectationCoroutine = slotsymbol.StartCoroutine(Routine());

            IEnumerator Routine()
            {
                var transition = 0f;

                while (true)
                {
                    // transition rises by frame time until it passes 1, setting how much of the
                    // pulse is applied.
                    if (transition < 1)
                    {
                        transition += Time.smoothDeltaTime;
                    }

                    // Uses time since level load, so all symbols pulse in phase; with duration 1
                    // the factor goes 0 to 1 in one second and back in the next.
                    var interpolation = Mathf.PingPong(Time.timeSinceLevelLoad * (1f / duration), 1f);

                    var targetScale = Vector3.Lerp(slotsymbol.defaultRenderScale, scale, interpolation);
                    // Lerp clamps its factor, so transition overshooting 1 has no effect.
                    var transitionScale = Vector3.Lerp(slotsymbol.defaultRenderScale, targetScale, transition);

                    slotsymbol.scale = transitionScale;

                    yield return YieldInstructionUtility.WaitForUpdate;
                }
            }
        }

        public override void Stop<SLOTSYMBOL>(SLOTSYMBOL slotsymbol)
        {
            // The end event is raised only if a pulse was running.
            if (expectationCoroutine != null)
            {
                slotsymbol.StopCoroutine(expectationCoroutine);
                slotsymbol.InvokeOnExpectationEndEvent();
            }
            expectationCoroutine = null;

            slotsymbol.scale = slotsymbol.defaultRenderScale;
        }

        public override void Release()
        {
            ObjectPoolManager<CT_ExpectationAnimation>.Despawn(this);
        }
    }
}
