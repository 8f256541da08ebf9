// Stands in for the Unity engine: the frame loop, which a host program and tests run.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Each Tick is one frame: the clock moves on, Start runs for behaviours new since the last
    /// frame, then FixedUpdate once for each fixed step the clock passed, then every Update, then
    /// the coroutines that are due, then the destroys asked for during the frame.
    /// </summary>
    public static partial class Engine
    {
        private static readonly object frameLock = new object();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static double lastTickSeconds = -1;
        private static float fixedTimeLeft;
        private static bool inFrame;

        /// <summary>
        /// Runs one frame. deltaTime in seconds; left out, the real time since the last frame.
        /// </summary>
        public static void Tick(float deltaTime = -1f)
        {
            lock (frameLock)
            {
                double now = clock.Elapsed.TotalSeconds;
                Time.deltaTime = deltaTime >= 0 ? deltaTime : (float)(lastTickSeconds < 0 ? 0 : now - lastTickSeconds);
                lastTickSeconds = now;
                Time.time += Time.deltaTime;
                Time.frameCount++;
                inFrame = true;
                try
                {
                    MonoBehaviour[] frame = behaviours.ToArray();
                    foreach (MonoBehaviour behaviour in frame)
                    {
                        if (behaviour.isActiveAndEnabled && !behaviour.started)
                        {
                            behaviour.started = true;
                            behaviour.SendMessageToSelf("Start");
                        }
                    }
                    for (fixedTimeLeft += Time.deltaTime; fixedTimeLeft >= Time.fixedDeltaTime; fixedTimeLeft -= Time.fixedDeltaTime)
                        foreach (MonoBehaviour behaviour in frame)
                            if (behaviour.isActiveAndEnabled)
                                behaviour.SendMessageToSelf("FixedUpdate");
                    foreach (MonoBehaviour behaviour in frame)
                        if (behaviour.isActiveAndEnabled)
                            behaviour.SendMessageToSelf("Update");
                    foreach (MonoBehaviour behaviour in frame)
                        if (!behaviour.destroyed)
                            behaviour.StepCoroutines();
                }
                finally
                {
                    inFrame = false;
                }
                Object[] destroys = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object obj in destroys)
                    DestroyNow(obj);
            }
        }

        /// <summary>
        /// Runs frames at Application.targetFrameRate (60 when unset) until the condition holds or
        /// the timeout passes; returns whether the condition held.
        /// </summary>
        public static bool Run(Func<bool> until, TimeSpan? timeout = null)
        {
            Stopwatch running = Stopwatch.StartNew();
            int frameMs = 1000 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            while (!until())
            {
                if (timeout.HasValue && running.Elapsed > timeout.Value)
                    return false;
                long frameStart = running.ElapsedMilliseconds;
                Tick();
                int rest = frameMs - (int)(running.ElapsedMilliseconds - frameStart);
                if (rest > 0)
                    Thread.Sleep(rest);
            }
            return true;
        }

        /// <summary>
        /// The end of the run: raises Application.quitting, then destroys every object left, the
        /// last loaded first (a game before the terminal it was loaded from).
        /// </summary>
        public static void Quit()
        {
            Application.RaiseQuitting();
            lock (frameLock)
            {
                foreach (MonoBehaviour behaviour in Enumerable.Reverse(behaviours.ToArray()))
                    DestroyNow(behaviour.gameObject);
            }
        }

        internal static void Register(MonoBehaviour behaviour)
        {
            lock (frameLock)
                behaviours.Add(behaviour);
            behaviour.SendMessageToSelf("Awake");
            if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                behaviour.SendMessageToSelf("OnEnable");
        }

        internal static void ScheduleDestroy(Object obj)
        {
            lock (frameLock)
            {
                if (inFrame)
                    pendingDestroys.Add(obj);
                else
                    DestroyNow(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (Component component in gameObject.components.ToArray())
                    DestroyNow(component);
                gameObject.transform.SetParent(null);
                obj.destroyed = true;
                return;
            }
            Component destroyedComponent = (Component)obj;
            if (destroyedComponent is MonoBehaviour behaviour)
            {
                if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                    behaviour.SendMessageToSelf("OnDisable");
                behaviour.SendMessageToSelf("OnDestroy");
                behaviour.StopAllCoroutines();
                behaviours.Remove(behaviour);
            }
            obj.destroyed = true;
            destroyedComponent.gameObject.components.Remove(destroyedComponent);
        }
    }
}
