using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.Archive
{
    /// <summary>
    /// Needed for compare purpose with the expected archive ranges in automation test
    /// </summary>
    public interface IArchiveRestriction
    {
        /// <summary>
        /// Normal and alarm ranges are filtered apart, so each list goes through its own
        /// restriction.
        /// </summary>
        List<Range> FilterNormalRanges(List<Range> ranges);
        List<Range> FilterAlarmRanges(List<Range> ranges);
    }
}
