/*
 * Keeps jobs in arrival order with at most Size entries, dropping the oldest to make room and
 * reporting how many were dropped.
 */
using System.Collections;

using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase
{
    public class JobQueue : CollectionBase
    {
        public int Size = 10;
        private int SkiplastJob = 0;
        private readonly Logger Log = LoggerFactory.GetLogger(typeof(JobQueue));

        public JobQueue()
        {
        }

        public void Add(Job o)
        {
            // The drop count is reported and reset only by a call that finds the queue below Size,
            // which happens after jobs were taken out elsewhere; e.g. with Size 10 and 10 jobs
            // queued, each Add drops one and raises the count, and nothing is logged until the
            // queue has shrunk.
            if (Count < Size && SkiplastJob > 0)
            {
                Log.Warn("JobQueue", $"Queue exceeds maximum allowed load of {Size}.  Skipped {SkiplastJob} jobs.");
                SkiplastJob = 0;
            }

            while (Count >= Size)
            {
                RemoveAt(0);
                SkiplastJob++;
            }

            // Room is made even for a null job, which is then not stored.
            if (o != null)
            {
                List.Add(o);
            }
        }

        public Job this[int index]
        {
            get
            {
                Job job = null;

                // An out-of-range index returns null instead of throwing.
                if (index >= 0 & index < Count)
                {
                    job = (Job)List[index];
                }
                return job;
            }
        }
    }
}
