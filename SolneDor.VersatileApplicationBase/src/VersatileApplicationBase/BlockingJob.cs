/*
 * Completion signal for jobs handed to worker threads: setting JobDone to true records the flag
 * and sets an auto-reset event that BlockUntilJobIsDone waits on.
 */
using SolneDor.BusinessLogic;

using System.Xml.Serialization;
using System.Threading;

namespace SolneDor.VersatileApplicationBase
{
    public class BlockingJob
    {
        /// <summary>
        /// false if job was started, use BlockUtilJobIsDone()
        /// </summary>
        [XmlIgnore]
        public bool JobSuccessful = false;
        [XmlIgnore]
        public int Error = 0;

        /// <summary>
        /// Auto-reset, so one Set releases a single waiter. A Set with nobody waiting stays
        /// signalled until the next wait.
        /// </summary>
        private AutoResetEvent DoneEvent = new AutoResetEvent(false);

        private bool jobDone = false;
        [XmlIgnore]
        public bool JobDone
        {
            set
            {
                this.jobDone = value;
                if (value)
                    DoneEvent.Set();
            }
            get { return jobDone; }
        }

        public void BlockUntilJobIsDone()
        {
            if (jobDone)
                return;

            DoneEvent.WaitOne();
        }
    }
}
