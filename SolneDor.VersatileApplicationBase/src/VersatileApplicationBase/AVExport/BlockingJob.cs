using System.Threading;
using System.Xml.Serialization;

namespace SolneDor.VersatileApplicationBase.AVExport
{
    /// <summary>
    /// Lets one thread wait until another marks the job done through JobDone.
    /// </summary>
    public class BlockingJob
    {
        #region Member

        private bool _jobDone;

        #endregion

        #region Properties
        /// <summary>
        /// Indicates if the job is finished. This will trigger the WaitHandle of the BlockUntilJobIsDone() method
        /// </summary>
        [XmlIgnore]
        public bool JobDone
        {
            get { return _jobDone; }
            set 
            { 
	            _jobDone = value; 
                // Only true signals the event; setting false leaves the event as it is.
                if (value == true)
                    _doneEvent.Set();
            }
        }

        /// <summary>
        /// Indicates if the job was successful after completion
        /// </summary>
        [XmlIgnore]
        public bool JobSuccessful;

        /// <summary>
        /// If the job was unsuccessfull this variable holds the reason.
        /// </summary>
        [XmlIgnore]
        public int Error;
        private AutoResetEvent _doneEvent = new AutoResetEvent(false);

        #endregion

        #region Public methods

        /// <summary>
        /// Blocks the calling thread until the job is done
        /// </summary>
        public void BlockUntilJobIsDone()
        {
            if (_jobDone)
                return;
            // The auto-reset event is consumed by one wait, so callers arriving after completion
            // depend on the flag check above.
            _doneEvent.WaitOne();
        }
        #endregion
    }
}
