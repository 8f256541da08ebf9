/*
 * Pooled symbol animation that pulses a slot symbol's scale between its default render scale and
 * scale while expectation is active. Play raises the expectation-begin event and restarts one
 * endless coroutine on the symbol. Stop ends it, raises the end event only if a coroutine was
 * running, and resets the scale; Release returns the instance to its pool.
 */
using Explodah.Pooling;
using System.Collections;
using System.Collections.Generic;
using _Core._Scripts.Utility;
using UnityEngine;

namespace Games.BF._Scripts
{
    [System.Serializable]
    public class BFExpectationAnimation : SlotSymbolAnimation
    {
        /// <summary>
        /// One coroutine per instance; Play stops the earlier one first so two never drive the
        /// scale at once.
        /// </summary>
        private Coroutine expectationCoroutine;

        public float duration = 1f;
        public Vector3 scale = Vector3.one * 1.05f;

        public override void Play<SLOTSYMBOL>(SLOTSYMBOL slotsymbol)
        {
            slotsymbol.InvokeOnExpectationBeginEvent();
            if (expectationCoroutine != null)
                slotsymbol.StopCoroutine(expectationCoroutine);
            expectationCoroutine = slotsymbol.StartCoroutine(Routine());
            
            IEnumerator Routine()
            {
                // transition ramps up over roughly the first second (Lerp clamps any overshoot
                // past 1), easing the pulse in from the default scale instead of jumping.
                float transition = 0f;
                while (true)
                {
                    if (transition < 1f)
                        transition += Time.smoothDeltaTime;

                    // Based on time since level load, so every symbol pulses in phase. Example:
                    // with duration 1, t goes 0 to 1 and back every 2 s; with duration 0.5, every
                    // 1 s.
                    float t = Mathf.PingPong(Time.timeSinceLevelLoad * (1f / duration), 1f);
                    
                    var targetScale = Vector3.Lerp(slotsymbol.defaultRenderScale, scale, t);
                    var lerpScale = Vector3.Lerp(slotsymbol.defaultRenderScale, targetScale, transition);
                    
                    slotsymbol.scale = lerpScale;
                    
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
            // Resets to Vector3.one, not to defaultRenderScale.
            slotsymbol.scale = Vector3.one;
        }
        
        public override void Release()
        {
            ObjectPoolManager<BFExpectationAnimation>.Despawn(this);
        }
    }
}
