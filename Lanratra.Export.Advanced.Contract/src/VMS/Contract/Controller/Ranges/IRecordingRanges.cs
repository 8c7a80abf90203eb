using System;
using System.Collections.Generic;

namespace VMS.Contract.Controller.Ranges
{
    /// <summary>
    /// A camera's recorded spans, normal and alarm recordings apart.
    /// </summary>
    public interface IRecordingRanges
    {
        IEnumerable<ITimeRange> GetNormalRanges();
        IEnumerable<ITimeRange> GetAlarmRanges();
    }

    public interface ITimeRange
    {
        DateTime From { get; }
        DateTime To { get; }
    }
}
