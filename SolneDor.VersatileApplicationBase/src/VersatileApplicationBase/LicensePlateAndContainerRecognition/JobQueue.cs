/*
 * Holds a bounded list of jobs. Adding to a full queue drops the oldest entries first and counts
 * how many were dropped, so a warning can be logged once the queue has room again.
 */
namespace SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition
{
    using System;
    using System.Collections;

    public class JobQueue : CollectionBase
    {
        private readonly SolneDor.Base.ILogger _log = SolneDor.Base.LoggerFactory.GetLogger(typeof(JobQueue));
        private int _skiplastJob;

        public int Size = 10;

        public JobQueue()
        {
        }

        /// <summary>
        /// Add a new Job and delete older ones
        /// </summary>
        /// <param name="o">the new Job</param>
        public void Add(Job o)
        {
            // The skip warning waits until an Add finds the queue below Size, which happens only
            // after a consumer has taken jobs out. For example, with Size 10, three overflows
            // followed by a drain to 9 log "Skipped 3".
            if (this.Count < this.Size && this._skiplastJob > 0)
            {
                this._log.Warn("JobQueue", string.Format("Queue exceeds maximum allowed load of {0}.  Skipped {1} jobs.", this.Size, this._skiplastJob));
                this._skiplastJob = 0;
            }

            while (this.Count >= this.Size)
            {
                this.RemoveAt(0);
                this._skiplastJob += 1;
            }

            // A null job is not added, but the eviction above has already happened.
            if (o != null)
            {
                this.List.Add(o);
            }
        }

        public Job this[int index]
        {
            get
            {
                Job o = null;
                if (index >= 0 & index < this.Count)
                {
                    o = (Job)this.List[index];
                }
                return o;
            }
        }
    }
}
