namespace SolneDor.Base
{
    using System;

    /// <summary>
    /// Defines VideoAnalysisRefImageCompareProperties.
    /// </summary>
    public class VideoAnalysisRefImageCompareProperties
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SolneDor.Base.VideoAnalysisRefImageCompareProperties" /> class.
        /// </summary>
        public VideoAnalysisRefImageCompareProperties()
        {
            // A new VaWeekDays enables all eight entries, holiday included, so the comparison
            // initially runs every day.
            this.WeekDayList = new VaWeekDays();
        }
        #endregion

        /// <summary>The daily execution time point.</summary>
        public DateTime ExecutionTimePointDaily;

        /// <summary>The weekly execution time point.</summary>
        public DateTime ExecutionTimePointWeekly;

        /// <summary>The execution mode.</summary>
        public ExecuteModeEnum ExecutionMode;

        /// <summary>The week days on which the comparison is executed.</summary>
        public VaWeekDays WeekDayList;

        /// <summary>The threshold.</summary>
        public int Threshold = 50;

        /// <summary>The trigger id.</summary>
        public long TriggerID = -1;

        /// <summary>The trigger restored id.</summary>
        public long TriggerRestoredID = -1;

        /// <summary>The execution interval in minutes.</summary>
        public long ExecutionIntervalMinutes = 60;
    }
}
