using System;

namespace VMS.Contract.Controller.Ranges
{
    /// <summary>
    /// Delivers the recording ranges of one camera (IRangeServiceFactory creates it per camera);
    /// StartUpdateRanges fetches them every delayMs milliseconds and reports each fetch through
    /// RangesUpdated.
    /// </summary>
    public interface IRangeService
    {
        event Action<IRecordingRanges> RangesUpdated;

        void StartUpdateRanges(int delayMs);
    }
}
