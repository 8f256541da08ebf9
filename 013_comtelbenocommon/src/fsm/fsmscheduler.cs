/*
 * Runs delayed or repeating actions on wall-clock time, polled through Update rather than driven
 * by a timer. schedule records a due time of now plus the span. Each Update runs every due action,
 * reschedules the recurring ones and drops the one-shot ones.
 */
using com.telbeno.common.log;
using System;
using System.Collections.Generic;

namespace com.telbeno.common.fsm
{
    public class FSMScheduler
    {
        private class Schedule
        {
            public DateTime time;
            public TimeSpan span;
            public bool recurrent;
            public Action action;
        }

        private static readonly ILog logger = LoggerFactory.getLogger(typeof(FSMScheduler));

        /// <summary>
        /// Reused across Update calls so that one-shot schedules are removed only after the loop
        /// has finished.
        /// </summary>
        List<Schedule> schedules = new List<Schedule>();
        List<Schedule> toremove = new List<Schedule>();

        public void schedule(TimeSpan span, Action action, bool recurrent = false)
        {
            Schedule schedule = new Schedule();
            schedule.time = DateTime.Now.Add(span);
            schedule.action = action;
            schedule.span = span;
            schedule.recurrent = recurrent;

            schedules.Add(schedule);
        }

        public void Update()
        {
            toremove.Clear();

            // Iterating a copy lets an action call schedule or Clear mid-loop; the Contains check
            // skips entries that a Clear from an earlier action has dropped.
            foreach (Schedule schedule in schedules.ToArray())
            {
                if (DateTime.Now >= schedule.time && schedules.Contains(schedule))
                {
                    try
                    {
                        schedule.action();                        
                    } 
                    catch (Exception e)
                    {
                        // A throwing action is logged and still rescheduled or removed like any
                        // other.
                        logger.EXCEPTION(LogCategory.GAME, e);
                    }
                    if (schedule.recurrent)
                    {
                        // The next due time counts from when the action ran, not from the previous
                        // due time: a 2s span that runs at 2.3s becomes due again at 4.3s.
                        schedule.time = DateTime.Now.Add(schedule.span);
                    } else
                    {
                        toremove.Add(schedule);
                    }
                }
            }

            foreach (Schedule schedule in toremove)
            {
                   schedules.Remove(schedule);
            }
        }

        public void Clear()
        {
            // toremove is left as is, because Update clears it when it starts.
            schedules.Clear();
        }
    }
}
