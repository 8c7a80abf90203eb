using System;
using VMS.Contract.Controller.Ranges;

namespace SolneDor.Controls.RecordingRanges
{
    /// <summary>
    /// A recorded span of a camera, as the export designer's timeline shows it.
    /// </summary>
    public class TimeRange : ITimeRange
    {
        public TimeRange(DateTime from, DateTime to)
        {
            From = from;
            To = to;
        }

        public DateTime From { get; }

        public DateTime To { get; }
    }
}
