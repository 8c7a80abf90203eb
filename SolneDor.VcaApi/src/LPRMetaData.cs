using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.VcaApi
{
    /// <summary>
    /// This class encapsulates the LPR data. It holds a list of plates
    /// to be able to operate on several license plates in the case they may
    /// contain more than 1 plate.
    /// </summary>
    public class LPRMetaData
    {
        /// <summary>
        /// Time in ms from DateTime when license plate was captured. This value equals to time of LPRData.
        /// </summary>
        public DateTime Time { get; }= DateTime.MinValue;
        /// <summary>
        /// List of all licences plates send by the plugin.
        /// </summary>
        public List<LPRData> LicensePlates { get; } = new List<LPRData>();

        /// <summary>
        /// Default constructor
        /// </summary>
        public LPRMetaData() { }

        /// <summary>
        /// Initializes the members.
        /// </summary>
        /// <param name="time">Value of LPRData.Time</param>
        /// <param name="lprData">List of LPRData.</param>
        public LPRMetaData(DateTime time, List<LPRData> lprData)
        {
            // Time is a get-only auto-property, so it can only be assigned in a constructor.
            this.Time = time;
            // Stores the list passed in, replacing the empty default, so a null argument leaves
            // LicensePlates null.
            this.LicensePlates = lprData;
        }
    }
}
