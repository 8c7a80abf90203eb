using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// Triggered, when an edge storage recording is fetched
    /// </summary>
    public sealed class MDBEdgeStorageRecordingFetched : HeavyweightEvent
    {

        #region Constructors

        /// <summary>
        /// Constructor for the mediadatabase recordings
        /// </summary>
        public MDBEdgeStorageRecordingFetched()
            : base(EventType.MDBEdgeStorageRecordingFetched)
        {
        }
        #endregion

        #region public methods

        #region Properties

        /// <summary>
        /// also stored medaiTimestamp of first movement in analysis for that clip
        /// </summary>
        public long StartTimestamp { get; set; }
        /// <summary>
        /// also stored medaiTimestamp of last movement in analysis for that clip
        /// </summary>
        public long EndTimestamp { get; set; }

       #endregion

        #endregion


    }

   
}
