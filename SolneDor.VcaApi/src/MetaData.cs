using System.Collections.Generic;

namespace SolneDor.VcaApi
{
    /// <summary>
    /// This class encapsulates any metadata which is delivered by the plugin.
    /// This data is used further to display metadata (in object tracking channels) and
    /// to evaluate alerting and/or counting rules by the SolneDor VCA Softwarelayer.
    /// </summary>
    public class MetaData
    {
        /// <summary>
        /// Defines the steady time of metadata in millisecs from 1601
        /// </summary>
        public long Time = -1;

        /// <summary>
        /// Container for arbitrary number of tracking objects,
        /// which also encapsulate information about the targets.
        /// </summary>
        public List<TrackingObject> Targets = new List<TrackingObject>();

        /// <summary>
        /// Default constructor
        /// </summary>
        public MetaData() { }

        /// <summary>
        /// Designated constructor
        /// </summary>
        /// <param name="time">Time value in milliseconds from 1601 of exact moment of metadata.</param>
        public MetaData(long time)
        {
            // Uses the same 1601-based millisecond unit as the field; -1 in the default
            // constructor marks a time that was never set.
            Time = time;
        }
    }
}
