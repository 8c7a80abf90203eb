namespace SolneDor.Media
{
    /// <summary>
    /// How far a smart search has come: the share of the range searched, the frames looked at, the events found and
    /// the working frame rate.
    /// </summary>
    public class VaProgressInformation
    {
        public int ProgressPercentage { get; set; }

        public long NumberOfFramesProcessed { get; set; }

        /// <summary>The frames the whole search range holds, as far as the search can tell yet.</summary>
        public long NumberOfFramesToBeProcessed { get; set; }

        public int NumberOfEvents { get; set; }

        public int MilliWorkingFramerate { get; set; }

        /// <summary>Starts the count of a new search.</summary>
        public void Reset()
        {
            ProgressPercentage = 0;
            NumberOfFramesProcessed = 0;
            NumberOfFramesToBeProcessed = 0;
            NumberOfEvents = 0;
            MilliWorkingFramerate = 0;
        }
    }
}
