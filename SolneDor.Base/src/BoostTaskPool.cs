/*
 * Raises the .NET thread pool's minimum worker and I/O completion thread counts to 512 each,
 * capped at the pool's current maximums, so the pool can start that many threads on demand without
 * its gradual ramp-up. A refused setting or any exception is only logged at Info level and never
 * reaches the caller.
 */
using System;
using System.Threading;

namespace SolneDor.Base
{
    public static class BoostTaskPool
    {
        const int WORKER_TASK_COUNT = 512;
        const int IO_COMPLETION_TASK_COUNT = 512;

        static readonly ILogger Log = LoggerFactory.GetLogger(typeof(BoostTaskPool));

        public static void IncreaseWorkerTasksCount()
        {
            try
            {
                int workerThreadCount;
                int ioThreadCount;
                System.Threading.ThreadPool.GetMinThreads(out workerThreadCount, out ioThreadCount);
                int maxWorkerThreadCount;
                int maxIOThreadCount;
                System.Threading.ThreadPool.GetMaxThreads(out maxWorkerThreadCount, out maxIOThreadCount);
                // The cap matters because SetMinThreads returns false when a requested minimum
                // exceeds the corresponding maximum.
                if (IO_COMPLETION_TASK_COUNT < maxIOThreadCount)
                {
                    ioThreadCount = IO_COMPLETION_TASK_COUNT;
                }
                else
                {
                    ioThreadCount = maxIOThreadCount;
                }
                if (WORKER_TASK_COUNT < maxWorkerThreadCount)
                {
                    workerThreadCount = WORKER_TASK_COUNT;
                }
                else
                {
                    workerThreadCount = maxWorkerThreadCount;
                }
                // A false result is only logged, and the method carries on without retrying.
                if (!System.Threading.ThreadPool.SetMinThreads(workerThreadCount, ioThreadCount))
                {
                    Log.Info(nameof(IncreaseWorkerTasksCount), "Can't set MinThreads");
                }

                System.Threading.ThreadPool.GetMinThreads(out workerThreadCount, out ioThreadCount);
                System.Threading.ThreadPool.GetMaxThreads(out maxWorkerThreadCount, out maxIOThreadCount);
            }
            catch (Exception e)
            {
                Log.Info(nameof(IncreaseWorkerTasksCount), "Exception: " + e);
            }
        }
    }
}
