// Stand-in for the outside CodeWrights.JobManager library: a job carries its executor delegate,
// and the job manager queues jobs and runs them one after another, in the order queued, on a
// worker thread; the executors, which show forms and set controls, are handed to the GUI thread
// that created the manager.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace CodeWrights.JobManager
{
    /// <summary>
    /// Runs one job; bSynchronous is true when it runs in the thread that queued it.
    /// </summary>
    public delegate bool delAsyncJobExecute(clsAsyncJob uAsyncJob, bool bSynchronous);

    /// <summary>
    /// A unit of work: a description and the delegate that executes it.
    /// </summary>
    public class clsAsyncJob
    {
        private readonly string _strJobTypeDescription;
        private readonly delAsyncJobExecute _delExecutor;

        public clsAsyncJob(int newJobTypeID, string newJobTypeDescription, delAsyncJobExecute Executor)
        {
            _strJobTypeDescription = newJobTypeDescription;
            _delExecutor = Executor;
        }

        public string JobTypeDescription { get { return _strJobTypeDescription; } }
        public delAsyncJobExecute Executor { get { return _delExecutor; } }
    }

    /// <summary>
    /// Queues jobs and executes them in order. Asynchronous managers run the queue on a worker
    /// thread that lives while jobs are waiting; synchronous ones run each job in QueueJob.
    /// </summary>
    public class clsJobManager
    {
        private readonly bool _bSynchronous;
        private readonly string _strLoggerName;
        private readonly Queue<clsAsyncJob> _Queue = new Queue<clsAsyncJob>();
        private bool _bWorkerRunning;
        // The synchronisation context of the creating thread (the GUI thread's when created there);
        // null where that thread has none installed.
        private readonly SynchronizationContext _Context = SynchronizationContext.Current;

        /// <param name="bSynchronous">true runs every job in the thread that queues it.</param>
        /// <param name="iMaxThreads">-1 as every caller passes it: one worker, jobs in order.</param>
        /// <param name="tOwner">The owner's type, named in the trace of a failed job.</param>
        /// <param name="strLoggerName">The name the trace of a failed job starts with.</param>
        public clsJobManager(bool bSynchronous, int iMaxThreads, Type tOwner, string strLoggerName)
        {
            _bSynchronous = bSynchronous;
            _strLoggerName = strLoggerName + (tOwner != null ? " " + tOwner.Name : string.Empty);
        }

        public void QueueJob(clsAsyncJob uAsyncJob)
        {
            if (uAsyncJob == null)
                return;
            if (_bSynchronous)
            {
                Execute(uAsyncJob, true);
                return;
            }
            lock (_Queue)
            {
                _Queue.Enqueue(uAsyncJob);
                if (_bWorkerRunning)
                    return;
                _bWorkerRunning = true;
            }
            Thread oWorker = new Thread(RunQueue);
            oWorker.IsBackground = true;
            oWorker.Name = "JobManager " + _strLoggerName;
            oWorker.Start();
        }

        private void RunQueue()
        {
            while (true)
            {
                clsAsyncJob uJob;
                lock (_Queue)
                {
                    if (_Queue.Count == 0)
                    {
                        _bWorkerRunning = false;
                        return;
                    }
                    uJob = _Queue.Dequeue();
                }
                Execute(uJob, false);
            }
        }

        /// <summary>
        /// A job that fails or throws is traced; the jobs after it still run.
        /// </summary>
        private void Execute(clsAsyncJob uJob, bool bSynchronous)
        {
            try
            {
                bool bDone = false;
                if (_Context != null && !bSynchronous)
                    _Context.Send(delegate { bDone = uJob.Executor != null && uJob.Executor(uJob, false); }, null);
                else
                    bDone = uJob.Executor != null && uJob.Executor(uJob, bSynchronous);
                if (!bDone)
                    Trace.WriteLine(_strLoggerName + ": job '" + uJob.JobTypeDescription + "' failed");
            }
            catch (Exception ex)
            {
                Trace.WriteLine(_strLoggerName + ": job '" + uJob.JobTypeDescription + "' threw " + ex);
            }
        }
    }
}
