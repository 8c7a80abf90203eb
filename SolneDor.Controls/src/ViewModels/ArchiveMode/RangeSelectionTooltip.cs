/*
 * Picks the tooltip text for marking a range from the media source's selection state; the second
 * class returns the not-available text for any input.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.ArchiveMode
{
    internal class RangeSelectionTooltip : IRangeSelectionTooltip
    {
        public string Get(IArchiveMediaSourceViewModel mediaSource)
        {
            if (mediaSource == null)
            {
                return Resource1.TooltipMarkRange;
            }

            // A negative start time means no start marker is set yet, so the start is asked for
            // first; when both times are set, the tooltip offers to clear them.
            if (mediaSource.StartSelectedRangeTime < 0)
            {
                return Resource1.TooltipMarkerStart;
            }

            if (mediaSource.StopSelectedRangeTime < 0)
            {
                return Resource1.TooltipMarkerStop;
            }

            return Resource1.TooltipMarkerClear;
        }
    }

    internal class RangeSelectionTooltipBvi : IRangeSelectionTooltip
    {
        public string Get(IArchiveMediaSourceViewModel mediaSource)
        {
            return Resource1.TooltipNotAvailable;
        }
    }
}
