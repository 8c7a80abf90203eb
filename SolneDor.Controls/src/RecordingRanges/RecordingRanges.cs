/*
 * Converts the archive's normal and alarm recording ranges from long timestamps into DateTime time
 * ranges, trimmed to the access restriction window when one is given. Both public getters pass
 * their list through one private clipping step, which reads the window bounds when called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic;
using VMS.Contract.Controller;
using VMS.Contract.Controller.Ranges;
using SolneDor.Base;

namespace SolneDor.Controls.RecordingRanges
{
    public class RecordingRanges : IRecordingRanges
    {
        private readonly IArchiveMediaInfo _archiveMediaInfo;
        private readonly IAccessRestrictions _accessRestrictions;

        public RecordingRanges(IArchiveMediaInfo archiveMediaInfo, IAccessRestrictions accessRestrictions)
        {
            _archiveMediaInfo = archiveMediaInfo ?? throw new ArgumentNullException("archiveMediaInfo");
            // A null restriction is accepted and means every range passes through unclipped.
            _accessRestrictions = accessRestrictions;
        }

        public IEnumerable<ITimeRange> GetNormalRanges()
        {
            return ClipTimeRanges(_archiveMediaInfo.GetNormalRanges());
        }

        public IEnumerable<ITimeRange> GetAlarmRanges()
        {
            return ClipTimeRanges(_archiveMediaInfo.GetAlarmRanges());
        }

        private IEnumerable<ITimeRange> ClipTimeRanges(List<Range> ranges)
        {
            if (_accessRestrictions == null)
            {
                return ranges.Select(r =>
                    new TimeRange(TimeConversion.LongToDateTime(r.Start), TimeConversion.LongToDateTime(r.Stop)));
            }

            long restrictedFrom = TimeConversion.DateTimeToLong(_accessRestrictions.From);
            long restrictedTo = TimeConversion.DateTimeToLong(_accessRestrictions.To);

            // Keeps ranges that touch the window, bounds inclusive, then clamps each end; with
            // window 100–200, 50–150 becomes 100–150 and 210–300 is dropped. The result is lazy,
            // so the list is read only on enumeration.
            return ranges.Where(r => r.Stop >= restrictedFrom && r.Start <= restrictedTo)
                .Select(r =>
                {
                    long start = r.Start < restrictedFrom ? restrictedFrom : r.Start;
                    long end = r.Stop > restrictedTo ? restrictedTo : r.Stop;
                    return new TimeRange(TimeConversion.LongToDateTime(start), TimeConversion.LongToDateTime(end));
                });
        }
    }

}
