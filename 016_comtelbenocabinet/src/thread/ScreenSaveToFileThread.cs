using System.Collections.Generic;

namespace com.telbeno.cabinet.thread
{
    /// <summary>
    /// Writes the game recall screenshots to files. Whoever reads or prunes the recall folders
    /// holds GAMERECALL_GLOBAL_LOCK and leaves alone the files still queued.
    /// </summary>
    public class ScreenSaveToFileThread
    {
        public static readonly object GAMERECALL_GLOBAL_LOCK = new object();

        public static ScreenSaveToFileThread Instance = new ScreenSaveToFileThread();

        /// <summary>
        /// The files queued or being written.
        /// </summary>
        private readonly List<string> jobs = new List<string>();

        public string[] screenshotsInQueueAndBeingProcessedByJobs()
        {
            lock (jobs)
            {
                return jobs.ToArray();
            }
        }
    }
}
