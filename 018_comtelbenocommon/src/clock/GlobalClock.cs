using com.telbeno.common.log;
using System;

namespace com.telbeno.common.clock
{
    /// <summary>
    /// Static access to the configured IClock. A background thread keeps it within three minutes of
    /// system time.
    /// </summary>
    public class GlobalClock
    {

        private static readonly ILog logger = LoggerFactory.getLogger(typeof(GlobalClock));
        private static IClock clock;

        /// <summary>
        /// Serializes syncs from configure, the skew thread and other callers.
        /// </summary>
        private static Object obj = new Object();

        public enum TimeChangeReason
        {
            INIT,
            ACTIVATION,
            SKEW,
            GAME_REQUEST
        };

        private static System.Threading.Thread skewDetectionThread;

        private static io.IOEventManager _eventManager;

        private static int skewCheckInterval;

        public static IClock clockImpl
        {
            get
            {
            return clock;
            }
        }

        public static void configure(io.IOEventManager eventManager, IClock clockImpl, int skewCheckMs)
        {
            // Must run before now() or any sync, because clock is null until set.
            clock = clockImpl;
            _eventManager = eventManager;
            skewCheckInterval = skewCheckMs;

            // Syncs first, so the skew thread starts with the clock aligned.
            syncronizeRealtimeClockWithSystemTime(TimeChangeReason.INIT);

            skewDetectionThread = new System.Threading.Thread(clockSkewDetection);
            skewDetectionThread.IsBackground = true;
            skewDetectionThread.Start();

        }

        public static void syncronizeRealtimeClockWithSystemTime(TimeChangeReason reason)
        {
            lock (obj)
            {
                DateTime systemTimeNow = DateTime.Now;
                logger.debug(String.Format("[CLOCK SYNC   ] {0} - REASON: {1} ", systemTimeNow.ToString("o"), reason));
                // Writes local system time into the clock.
                clockImpl.setCurrentDateTime(systemTimeNow);

            }
        }

        private static void clockSkewDetection()
        {
            while (true)
            {
                DateTime systemTime = DateTime.Now;
                DateTime clockTime = clockImpl.getCurrentDatetime();
                // Drift above three minutes in either direction triggers a resync. Clock 10:00
                // against system 10:04 is 4 minutes and resyncs; 2 minutes is tolerated.
                if (Math.Abs((systemTime - clockTime).TotalMinutes) > 3)
                {
                    syncronizeRealtimeClockWithSystemTime(TimeChangeReason.SKEW);
                    // The event carries the system time used for the comparison, read before the
                    // sync.
                    _eventManager.dispatch(io.IOEventType.TIME_SKEW, systemTime);
                }

                // check every skewCheckMs milliseconds
                System.Threading.Thread.Sleep(skewCheckInterval);
            }
        }

        /// <summary>
        /// Return the current time on this machine.
        /// </summary>
        /// This is specifically intended as a replacement for DateTime.Now .
        /// Use this rather than actually accessing the system time so we can mock up
        /// tests that require test-controlled time.
        /// <returns></returns>
        public static DateTime Now()
        {

            return clockImpl.getCurrentDatetime();
        }

        /// <summary>
        /// Returns the current time as milliseconds since the start of the (Unix) epoch.
        /// </summary>
        /// This is a convenience method that gives you the same time as returned by
        /// Now(), but represented as a numeric timestamp.
        /// <returns></returns>
        public static long NowAsTimestamp()
        {
            // DateTimeOffset treats a Local or Unspecified DateTime as local time before
            // converting to Unix milliseconds.
            return new DateTimeOffset(Now()).ToUnixTimeMilliseconds();
        }
        /// <summary>
        /// Returns the current time as an ISO 8601 string.
        /// </summary>
        /// This is a convenience method that gives you the same time as returned by
        /// Now(), but formatted in ISO 8601 round-trip syntax.
        /// <returns></returns>
        public static string NowISO8601()
        {
            return Now().ToString("o");
        }
    } 
}
