namespace Ocularis
{
    /// <summary>
    /// One recorded span of the timeline that ITimelineProvider.GetTimeline returns.
    /// </summary>
    public class TimelineBlock
    {
    }
}
