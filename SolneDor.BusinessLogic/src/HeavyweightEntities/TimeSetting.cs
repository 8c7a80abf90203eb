using System;
using System.Xml.Serialization;
using SolneDor.BusinessLogic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Contains the configurable time data of a tour.
    /// </summary>
    [Serializable]
    public class TimeSetting : TourEntry
    {
        #region Public members

        /// <summary>
        /// Preset time
        /// </summary>
        /// <value>Interval of time in which a tour is checked</value>
        public long Interval;
        
        /// <summary>
        /// PTZTime or TimeRange is true
        /// </summary>
        public bool IsTimeRange;

        /// <summary>
        /// Time when the tour should start (in interval of 15 minutes)
        /// </summary>
        public long TimeStart;

        /// <summary>
        /// Time when the tour should end (in interval of 15 minutes)
        /// </summary>
        public long TimeEnd;

        /// <summary>
        /// Repeats
        /// </summary>
        public bool Repeat;

        #endregion

        #region Public Constructor
        /// <summary>
        /// Default Konstruktor
        /// </summary>
        public TimeSetting()
            : this(-1, false, -1, -1, false)
        {
        }
        /// <summary>
        /// Standard Konstruktor
        /// </summary>
        /// <param name="interval">Time which is checked for matching</param>
        /// <param name="isTimeRange">Time or time range</param>
        /// <param name="timeStart">Time at which the tour should start.</param>
        /// <param name="timeEnd">Time at which the tour should end.</param>
        /// <param name="repeat">Repeat or not</param>
        public TimeSetting(long interval, bool isTimeRange, long timeStart, long timeEnd, bool repeat)
        {
            // The default constructor passes -1 for Interval, TimeStart and TimeEnd, and false for
            // both flags, meaning nothing has been set yet.
            this.Interval = interval;

            this.IsTimeRange = isTimeRange;

            this.Repeat = repeat;

            // Per the field docs, TimeStart and TimeEnd count in 15-minute steps, so 4 would mean
            // 01:00.
            this.TimeStart = timeStart;

            this.TimeEnd = timeEnd;
        }
        #endregion
    }
}
