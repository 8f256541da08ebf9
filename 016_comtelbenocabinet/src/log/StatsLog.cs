using System;
using System.Diagnostics;
using System.Threading;
using com.telbeno.common.clock;
using com.telbeno.common.log;

namespace com.telbeno.cabinet.log
{
    /// <summary>
    /// Debug statistics of the process (memory, threads, collections), logged every interval on
    /// a background thread with the cabinet clock's time.
    /// </summary>
    public static class StatsLog
    {
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(StatsLog));

        private static Thread thread;

        /// <summary>
        /// Starts the logging once; later calls do nothing.
        /// </summary>
        public static void initialize(IClock clock, int intervalMilliseconds)
        {
            if (thread != null)
            {
                return;
            }

            thread = new Thread(() =>
            {
                while (true)
                {
                    Process process = Process.GetCurrentProcess();
                    logger.DEBUG(LogCategory.PERFORMANCE, "STATS ", clock.getCurrentDatetime().ToString("s"),
                        " managed=", GC.GetTotalMemory(false), " workingSet=", process.WorkingSet64,
                        " threads=", process.Threads.Count, " gen0=", GC.CollectionCount(0), " gen2=", GC.CollectionCount(2));
                    Thread.Sleep(intervalMilliseconds);
                }
            }) { IsBackground = true, Name = "Stats Log Thread" };
            thread.Start();
        }
    }
}
