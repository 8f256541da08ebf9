using System;
using System.Collections.Generic;
using UnityEngine;

namespace _Core._Scripts
{
    /// <summary>
    /// Named actions due after a delay, called by ProcessEvents (once a frame, from the owner's
    /// Update) when their time has come, in the order they fall due. Adding a name that is
    /// already waiting replaces it.
    /// </summary>
    public class TimedEvents
    {
        private readonly List<(string id, float dueAt, Action action)> events = new List<(string, float, Action)>();

        /// <summary>
        /// unscaledTime chooses the clock as the engine has it; the stand-in's clock has no time
        /// scale.
        /// </summary>
        public void AddTimedEvent(string id, float delay, Action action, bool unscaledTime = false)
        {
            events.RemoveAll(e => e.id == id);
            events.Add((id, Time.time + delay, action));
        }

        public void ProcessEvents()
        {
            List<(string id, float dueAt, Action action)> due = events.FindAll(e => e.dueAt <= Time.time);
            if (due.Count == 0) return;
            events.RemoveAll(e => e.dueAt <= Time.time);
            due.Sort((a, b) => a.dueAt.CompareTo(b.dueAt));
            foreach (var e in due)
                e.action();
        }
    }
}
