/*
 * Combines ArchiveGridObject and ArchiveMediaInfo into one archive proxy, adding jumps by DateTime
 * or by a raw long time, and the three range lists.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System.Collections.Generic;


namespace SolneDor.Controls
{
    public interface ArchiveProxy : ArchiveGridObject, ArchiveMediaInfo
    {
        bool InstantUpdates { get; set; }

        void Goto(GotoMode mode, System.DateTime time);

        void GotoDirect(GotoMode mode, long time);

        List<Range> CumulatedRanges { get; }

        List<Range> AlarmRanges { get; }

        List<Range> NormalRanges { get; }

        long OffsetCumulated { get; }

    }


}
