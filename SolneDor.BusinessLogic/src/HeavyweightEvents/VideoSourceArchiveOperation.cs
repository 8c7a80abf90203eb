using SolneDor.Base;
using System;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// Eventtype is EventType.VideoSourceArchiveOperation
    /// </summary>
    public sealed class VideoSourceArchiveOperation : ClientEvent
    {
        #region Constructors

        /// <summary>
        /// Parameterless constructor for XML deserialization; the type is always
        /// VideoSourceArchiveOperation.
        /// </summary>
        public VideoSourceArchiveOperation()
            : base(EventType.VideoSourceArchiveOperation)
        {
        }


        /// <summary>
        /// The type is fixed, so callers supply only the ID, source, cause and time.
        /// </summary>
        public VideoSourceArchiveOperation(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.VideoSourceArchiveOperation, sourceID, causeID, time)
        {
        }
        #endregion


        /// <summary>
        /// the name of the videosource this operation belongs to 
        /// </summary>
        public string VideoSourceName { get; set; }

        /// <summary>
        /// the login name of the solnedor user who left the operation
        /// </summary>
        public string SolneDorUser { get; set; }

        /// <summary>
        /// the windows name or ip address of the computer where the operation was left
        /// </summary>
        public string ComputerName { get; set; }

        /// <summary>
        /// Media timestamp of the operation, serialized under its own property name because it
        /// carries no XmlElement alias.
        /// </summary>
        public long MediaTime { get; set; }



    }
}
