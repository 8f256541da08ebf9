using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using com.telbeno.common.log;

namespace com.telbeno.common.utils
{
    /// <summary>
    /// Runs a fixed set of background threads that drain one shared queue. Progress and interrupts
    /// are handled on the thread calling waitForJobsEnd.
    /// </summary>
    public class WorkerManager
    {
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(WorkerManager));

        private ConcurrentQueue<IWorkerJob> jobQueue = new ConcurrentQueue<IWorkerJob>();
        private List<Worker> workers = new List<Worker>();
        private int workerCount;
        /// <summary>
        /// Set by addJob and stop to wake workers early; otherwise they re-check the queue every
        /// 100 ms.
        /// </summary>
        private ManualResetEvent addSignal = new ManualResetEvent(false);
        private Action<float, string> progressCallback;
        private Func<bool> interruptCondition;
        /// <summary>
        /// Counts every job ever added and is the progress denominator.
        /// </summary>
        private float total = 0;
        /// <summary>
        /// Jobs that have run to their end (or thrown).
        /// </summary>
        private int finished = 0;

        public bool wasInterrupted = false;

        public WorkerManager(int workerCount, Action<float, string> progressCallback, Func<bool> interruptCondition)
        {
            this.workerCount = workerCount;
            this.progressCallback = progressCallback;
            this.interruptCondition = interruptCondition;
        }

        public void start()
        {
            for (int i = 0; i < workerCount; i++)
            {
                var worker = new Worker(this);
                workers.Add(worker);
            }

            // Returns only once every worker thread has started.
            while (workers.Any(x => x.thread.IsAlive == false))
            {
                Thread.Sleep(20);
            }
        }

        public void addJob(IWorkerJob job)
        {
            total++;
            jobQueue.Enqueue(job);
            addSignal.Set();
        }

        /// <summary>
        /// Workers finish their current job and then exit. Swapping in a new queue drops the
        /// pending jobs, because workers read the queue field on each pass.
        /// </summary>
        public void stop()
        {
            workers.ForEach(x => x.stop());
            workers.Clear();
            // Tell the workers to cancel whatever theyre doing immediately
            jobQueue = new ConcurrentQueue<IWorkerJob>();
        }

        /// <summary>
        /// Block the calling thread until all the enqueued jobs have been processed
        /// </summary>
        public void waitForJobsEnd()
        {
            // done = total - queued + processing, capped at total. Example: total 10, 4 queued and
            // 2 processing reports 8 of 10, or 0.8.
            var processingWorkers = workers.Count(x => x.processing);
            // With nothing added the loop is skipped, so the callback never divides by a zero
            // total. The finished count, not the queue and the processing flags, ends the wait: a
            // worker that has taken the last job may not have flagged itself yet.
            while (finished < total && !wasInterrupted)
            {
                Thread.Sleep(250);
                float done = Math.Min(total, total - jobQueue.Count + processingWorkers);
                this.progressCallback?.Invoke(done / total, $"{(int)done} of {(int)total}");

                processingWorkers = workers.Count(x => x.processing);

                // interruptCondition must be non-null. stop runs at most once, and it clears
                // workers and empties the queue, and the loop then ends.
                if (this.interruptCondition.Invoke() && wasInterrupted == false)
                {
                    wasInterrupted = true;
                    this.stop();
                }
            }
        }

        public class Worker
        {
            private readonly WorkerManager manager;
            public Thread thread;

            public bool running = true;
            public bool processing = false;

            public Worker(WorkerManager manager)
            {
                this.manager = manager;

                // Background threads do not keep the process alive.
                thread = new Thread(this.execute);
                thread.IsBackground = true;
                thread.Start();
            }

            public void execute()
            {
                while (running)
                {
                    // A cleared running flag is seen within about 100 ms once the current job
                    // ends.
                    manager.addSignal.WaitOne(100);
                    if (manager.jobQueue.TryDequeue(out var job))
                    {
                        processing = true;
                        try
                        {
                            job.execute();
                        }
                        catch (Exception ex)
                        {
                            logger.EXCEPTION(LogCategory.WORKER, ex);
                        }
                        Interlocked.Increment(ref manager.finished);
                    }

                    // Cleared on every pass, including passes where no job was taken.
                    processing = false;
                }
            }

            public void stop()
            {
                this.running = false;
                this.manager.addSignal.Set();
            }
        }
    }
}
