/*
 * Checks the framework's waits, coroutine animation routines, timed events and singleton against
 * the engine frame clock. Each test starts routines on a Host, advances time with Engine.Tick and
 * asserts on what the routines logged or changed. Several waits end on the same tick, so the order
 * of the logged entries is checked too.
 */
using System.Collections;
using System.Collections.Generic;
using _Core._Scripts;
using _Core._Scripts.Utility;
using QuavoVia.Easing;
using UnityEngine;
using Xunit;

namespace Terminal.Tests.Framework
{
    /// <summary>
    /// An empty behaviour that gives tests something to start coroutines on.
    /// </summary>
    public class Host : MonoBehaviour
    {
    }

    /// <summary>
    /// A bare Singleton subclass used by the singleton test.
    /// </summary>
    public class Keeper : Singleton<Keeper>
    {
    }

    /// <summary>
    /// Waits, routines and behaviours on the stand-in's frame clock; each Tick moves it on by the
    /// given seconds.
    /// </summary>
    [Collection("Engine")]
    public class FrameworkEngineTests
    {
        private static Host NewHost() => new GameObject("host").AddComponent<Host>();

        /// <summary>
        /// Waits on the given instruction, then records entry, so the entry's position in log shows
        /// when the wait ended.
        /// </summary>
        private static IEnumerator Then(object wait, List<string> log, string entry)
        {
            yield return wait;
            log.Add(entry);
        }

        [Fact]
        public void WaitsEndWhenTheirSecondsHavePassedOnTheFrameClock()
        {
            Host host = NewHost();
            var log = new List<string>();
            host.StartCoroutine(Then(WaitForSecondsCustom.Get(1f), log, "custom"));
            host.StartCoroutine(Then(YieldInstructionUtility.RequestWaitForSeconds(0.5f, true, false), log, "request"));
            host.StartCoroutine(Then(YieldInstructionUtility.WaitForUpdate, log, "frame"));
            InvokeAlternatives.Invoke(host, 0.9f, () => log.Add("invoke"));

            // At 0.4 seconds only the one-frame wait has ended.
            Engine.Tick(0.4f);
            Assert.Equal(new[] { "frame" }, log);
            // At 0.8 seconds the 0.5-second request has ended too.
            Engine.Tick(0.4f);
            Assert.Equal(new[] { "frame", "request" }, log);
            // At 1.2 seconds the 1-second wait and the 0.9-second invoke have both fired, and the
            // wait is logged before the invoke.
            Engine.Tick(0.4f);
            Assert.Equal(new[] { "frame", "request", "custom", "invoke" }, log);
            Object.Destroy(host.gameObject);
        }

        [Fact]
        public void FloatRoutineStepsToExactlyTheEndAndHoldsWhileItsSpeedIsZero()
        {
            Host host = NewHost();
            var values = new List<float>();
            int completed = 0;
            // Goes from 0 to 10 in one second, so each quarter-second tick adds 2.5.
            AnimRoutine routine = CoroutineUtility.FloatRoutine(AnimRoutineConfigFloat.Get(0f, 10f, 1f), null, step => values.Add(step.value), () => completed++);
            host.StartCoroutine(routine);
            Engine.Tick(0.25f);
            // With speed 0 the next tick reports 2.5 again instead of advancing.
            routine.speed = 0f;
            Engine.Tick(0.25f);
            routine.speed = 1f;
            for (int i = 0; i < 4; i++)
                Engine.Tick(0.25f);

            // Six values: the pause repeats 2.5, the run ends on exactly 10, and completion is
            // called once.
            Assert.Equal(new[] { 0f, 2.5f, 2.5f, 5f, 7.5f, 10f }, values);
            Assert.Equal(1, completed);

            var eased = new List<float>();
            // QuadIn squares the progress, so half way gives 0.5 × 0.5 = 0.25.
            host.StartCoroutine(CoroutineUtility.FloatRoutine(0f, 1f, 1f, EaseStyle.QuadIn, step => eased.Add(step.value)));
            var curve = new List<(float, float)>();
            host.StartCoroutine(CoroutineUtility.CurveRoutine(1f, (t, v) => curve.Add((t, v))));
            Engine.Tick(0.5f);
            Assert.Equal(new[] { 0f, 0.25f }, eased);
            // The curve callback's second call, at the half-second tick, carries time 0.5 and
            // value 0.5.
            Assert.Equal((0.5f, 0.5f), curve[1]);
            Object.Destroy(host.gameObject);
        }

        [Fact]
        public void FadesAndScalesReachTheirTargetsAndHandlersStopOnlyTheirOwnRoutines()
        {
            Host host = NewHost();
            CanvasGroup group = host.gameObject.AddComponent<CanvasGroup>();
            group.alpha = 0.5f;
            bool faded = false;
            // Fading linearly from 0.5 to 0 over one second puts alpha at 0.25 half way.
            group.FadeOutCanvas(host, 1f, Interpolator.Get(EaseStyle.Linear), () => faded = true);
            // The scale takes 0.5 seconds, so it has reached 2 by the first tick.
            host.transform.ScaleTo(host, AnimRoutineConfigVector3.Get(duration: 0.5f), new Vector3(2f, 2f, 2f));
            Engine.Tick(0.5f);
            Assert.Equal(0.25f, group.alpha, 4);
            Assert.Equal(new Vector3(2f, 2f, 2f), host.transform.localScale);
            Engine.Tick(0.5f);
            Assert.True(faded);
            Assert.Equal(0f, group.alpha);

            var handler = new CoroutineHandler(host);
            var log = new List<string>();
            handler.StartCoroutine(Then(WaitForSecondsCustom.Get(1f), log, "handled"));
            host.StartCoroutine(Then(WaitForSecondsCustom.Get(1f), log, "own"));
            // Stopping null is allowed; StopAndClearAllCoroutines then ends the handler's routine
            // but not the one started on the host directly.
            handler.StopCoroutine(null);
            handler.StopAndClearAllCoroutines();
            Engine.Tick(1f);
            Assert.Equal(new[] { "own" }, log);
            Object.Destroy(host.gameObject);
        }

        [Fact]
        public void OvershootMovementFallsOntoTheTargetBouncesAndSettlesThere()
        {
            Host host = NewHost();
            var log = new List<string>();
            var positions = new List<Vector3>();
            host.StartCoroutine(JazzDev.Easing.CoroutineAnimationUtil.OvershootMovement(new Vector3(0f, 4f), Vector3.zero, 1f, 8f, 1f, 2f, 4f, 0.5f,
                EaseStyle.Linear, EaseStyle.Linear, (position, velocity) => positions.Add(position), () => log.Add("landed"), () => log.Add("done")));
            // The first position is reported at start, before any tick.
            Assert.Equal(new Vector3(0f, 4f), positions[0]);
            Engine.Tick(0.25f);
            // A quarter second in, y has fallen from 4 to 2, half way, so the fall takes half a
            // second and "landed" fires at 0.5.
            Assert.Equal(new Vector3(0f, 2f), positions[1]);
            Engine.Tick(0.25f);
            Assert.Equal(new[] { "landed" }, log);
            Engine.Tick(0.125f);
            // After landing it goes past the target below zero, then within the next half second
            // settles exactly on it and "done" fires.
            Assert.True(positions[positions.Count - 1].y < 0f);
            for (int i = 0; i < 4; i++)
                Engine.Tick(0.125f);
            Assert.Equal(new[] { "landed", "done" }, log);
            Assert.Equal(Vector3.zero, positions[positions.Count - 1]);
            Object.Destroy(host.gameObject);
        }

        [Fact]
        public void TimedEventsFireWhenDueInOrderAndANameAddedAgainReplacesIt()
        {
            var events = new TimedEvents();
            var log = new List<string>();
            // Added out of due order; c is added twice, and the second c, due at 2 seconds,
            // replaces the first.
            events.AddTimedEvent("b", 0.5f, () => log.Add("b"));
            events.AddTimedEvent("a", 0.2f, () => log.Add("a"));
            events.AddTimedEvent("c", 0.1f, () => log.Add("c old"));
            events.AddTimedEvent("c", 2f, () => log.Add("c"));
            Engine.Tick(0.6f);
            // Processing twice after 0.6 seconds runs a (0.2) and b (0.5) once each, in due order;
            // the replaced c never runs.
            events.ProcessEvents();
            events.ProcessEvents();
            Assert.Equal(new[] { "a", "b" }, log);
            Engine.Tick(2f);
            events.ProcessEvents();
            Assert.Equal(new[] { "a", "b", "c" }, log);
        }

        [Fact]
        public void SingletonIsTheFirstCopyUntilItIsDestroyed()
        {
            // The second copy is rejected: its Keeper component is removed and Instance stays the
            // first.
            Keeper first = new GameObject("first").AddComponent<Keeper>();
            Keeper second = new GameObject("second").AddComponent<Keeper>();
            Assert.Same(first, Keeper.Instance);
            Assert.Null(second.gameObject.GetComponent<Keeper>());
            Assert.Same(first, Singleton<Keeper>.InstanceAs<Keeper>());

            Object.Destroy(first.gameObject);
            bool none = false;
            // With the first copy destroyed there is no instance, so only the second action runs.
            Singleton<Keeper>.IfInstanceNotNull(k => none = false, () => none = true);
            Assert.True(none);
        }
    }
}
