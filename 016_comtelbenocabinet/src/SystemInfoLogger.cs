using Newtonsoft.Json;
using com.telbeno.common.log;
using ByteSizeLib;
using com.telbeno.utils;
using System;
using System.Diagnostics;
using System.Threading;
using com.telbeno.common.utils;

namespace com.telbeno.cabinet
{
    /// <summary>
    /// Responsible for periodically logging system information.
    /// </summary>
    public class SystemInfoLogger
    {
        /// <summary>
        /// Returns singleton <see cref="SystemInfoLogger"/> instance.
        /// </summary>
        public static SystemInfoLogger instance = new SystemInfoLogger();

        private static readonly ILog logger = LoggerFactory.getLogger(typeof(SystemInfoLogger));

        private Thread thread;
        private bool running;

        /// <summary>
        /// Auto-reset, so one updateInfo call releases exactly one pass.
        /// </summary>
        private readonly AutoResetEvent timelock = new AutoResetEvent(false);

        /// <summary>
        /// Starts loop on a separate thread.
        /// </summary>
        public void start()
        {
            // Must be set before the thread starts, or InnerLoop would exit at once.
            running = true;

            this.thread = new Thread(InnerLoop);
            this.thread.IsBackground = true;
            this.thread.Start();
        }

        /// <summary>
        /// Stops loop.
        /// </summary>
        public void stop()
        {
            running = false;
        }

        /// <summary>
        /// Updates information immediately.
        /// </summary>
        public void updateInfo()
        {
            timelock.Set();
        }

        /// <summary>
        /// Called when the loop is executed.
        /// </summary>
        private void InnerLoop()
        {
            while (running)
            {
                // Waits up to 5 * 60 * 1000 = 300000 ms (5 minutes), or less if updateInfo signals
                // first.
                timelock.WaitOne(5 * 60 * 1000);

                try
                {
                    // Nothing is logged until the hardware is initialized. The pass just waits for
                    // the next timeout or signal.
                    if(Cabinet.HAL.isHardwareInitialized)
                    {
                        // The memory inputs are read as kibibytes and shown in GiB. For example,
                        // 2097152 KiB prints as 2 GiB.
                        SystemStatus gameStatus = new SystemStatus();

                        //program
                        gameStatus.program.usedMemory = ByteSize.FromKibiBytes(SOUtils.GetProgramMemoryUsage()).ToString("GiB");
                        // can be used start time of a process to calculate uptime in seconds
                        gameStatus.program.uptime = (int)(DateTime.Now - Process.GetCurrentProcess().StartTime).TotalSeconds;

                        //system
                        gameStatus.system.totalMemory = ByteSize.FromKibiBytes(SOUtils.GetSystemMemoryUsage()).ToString("GiB");
                        // The cast applies before the division, so the value is truncated to whole
                        // units and then divided by 1000. A reading of 90500 gives 90 seconds.
                        gameStatus.system.uptime = (int)SOUtils.GetUpTime() / 1000;

                        // Logged as JSON. Nothing is sent to the server here.
                        logger.DEBUG(LogCategory.SYSTEM, JsonUtils.toJson(gameStatus));
                    }
                }
                catch (Exception)
                {
                    // Pause briefly after a failed read so the next attempt does not start at
                    // once.
                    Thread.Sleep(1000); //wait here before retrying
                }
            }
        }

        /// <summary>
        /// Holds system status informations
        /// </summary>
        public class SystemStatus
        {
            /// <summary>
            /// Game informations, such as used memory and uptime
            /// </summary>
            public ProgramInfo program = new ProgramInfo();
            /// <summary>
            /// System / Computer informations, such as used memory and uptime
            /// </summary>
            public SystemInfo system = new SystemInfo();
        }

        /// <summary>
        /// Game (program) informations, such as used memory and uptime
        /// </summary>
        public class ProgramInfo
        {
            /// <summary>
            /// Used memory, formatted in GiB
            /// </summary>
            public string usedMemory;
            /// <summary>
            /// Uptime, in seconds
            /// </summary>
            public long uptime;
        }

        /// <summary>
        /// System (computer) informations, such as used memory and uptime
        /// </summary>
        public class SystemInfo
        {
            /// <summary>
            /// System memory usage, formatted in GiB
            /// </summary>
            public string totalMemory;
            /// <summary>
            /// Uptime, in seconds
            /// </summary>
            public long uptime;
        }
    }
}
