/*
 * Singleton background worker that prunes disk usage every five minutes. Each pass deletes log
 * files older than the seven most recent days that have logs. It then keeps only the 25 newest
 * game recall directories, not counting directories holding screenshots that
 * ScreenSaveToFileThread still has queued or in progress. Stop only clears the flag, so the thread
 * ends after its current sleep.
 */
using Cabinet = com.telbeno.cabinet.CabinetRoot;

using System;
using System.IO;
using System.Linq;
using System.Threading;

using com.telbeno.common.log;

using static com.telbeno.common.log.LogCategory;

namespace com.telbeno.cabinet.thread
{
    public class FileEraserThread
    {
        static readonly ILog logger = LoggerFactory.getLogger(typeof(FileEraserThread));
        public static FileEraserThread instance = new FileEraserThread();

        private const int NUMBER_OF_OPERATION_DAYS_TO_KEEP_LOG = 7;

        bool running;

        Thread fileRouterThread;
        int TIME_TO_SLEEP = 300_000; //5 minutes
        private FileEraserThread()
        { }

        public void Start()
        {
            // Calling Start again while running does nothing. The thread is a background thread,
            // so it does not keep the process alive.
            if (!running)
            {
                running = true;
                fileRouterThread = new Thread(new ThreadStart(Run));
                fileRouterThread.IsBackground = true;
                fileRouterThread.Start();
            }
        }

        public void Stop()
        {
            running = false;
        }

        private void Run()
        {
            while (running)
            {
                deleteLogs(LoggerFactory.logDirectory);

                clearGameRecall(CabinetEventLog.gameRecallDirectory);

                Thread.Sleep(TIME_TO_SLEEP);
            }
        }

        private void clearGameRecall(string gamerecallDirectory)
        {
            try
            {
                if (!Directory.Exists(gamerecallDirectory))
                    Directory.CreateDirectory(gamerecallDirectory);

                string[] allDirs;
                string[] screenshotsInQueueAndBeingProcessed;

                // The in-progress screenshot list and the directory listing are taken under the
                // same lock ScreenSaveToFileThread uses, so both describe the same moment.
                lock (ScreenSaveToFileThread.GAMERECALL_GLOBAL_LOCK)
                {
                    screenshotsInQueueAndBeingProcessed = ScreenSaveToFileThread.Instance.screenshotsInQueueAndBeingProcessedByJobs()
                        .Select(x => new FileInfo(x).Directory.FullName).ToArray();
                    allDirs = Directory.GetDirectories(gamerecallDirectory);
                }

                // Paths are normalized with GetFullPath on both sides so Except compares equal
                // strings. Example: 30 directories with 3 in use leave 27 candidates; the 25
                // newest by last write are kept and the 2 oldest are deleted.
                var dirsToDelete = allDirs.Select(x => Path.GetFullPath(x)).Except(screenshotsInQueueAndBeingProcessed.Select(x => Path.GetFullPath(x)))
                    .ToArray()
                    .Select(p => new DirectoryInfo(p))
                    .OrderByDescending(d => (d).LastWriteTime)
                    .Skip(25);

                foreach (var dirToDelete in dirsToDelete)
                {
                    try
                    {
                        // Each directory is deleted recursively. A failure on one directory is
                        // ignored so the others are still tried.
                        dirToDelete.Delete(true);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception e)
            {
                logger.EXCEPTION(BUSINESS, e, "Failed to remove old gamerecalls");
            }
        }

        private void deleteLogs(string logDirectory)
        {
            if (!Directory.Exists(logDirectory))
                Directory.CreateDirectory(logDirectory);

            string[] files = System.IO.Directory.GetFiles(logDirectory);

            // Files are grouped by the calendar date of their last write, and the 7 newest dates
            // are skipped. Days without logs do not count. Example: logs on 9 distinct dates cause
            // the files of the 2 oldest dates to be deleted, however far back the kept dates go.
            var filesToDelete = files.Select(p => new FileInfo(p)).GroupBy(f => f.LastWriteTime.Date)
                .OrderByDescending(f => f.Key.Date).Skip(NUMBER_OF_OPERATION_DAYS_TO_KEEP_LOG);

            foreach (var fileGroupsToDelete in filesToDelete)
            {
                foreach (var fileToDelete in fileGroupsToDelete)
                {
                    try
                    {
                        fileToDelete.Delete();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
