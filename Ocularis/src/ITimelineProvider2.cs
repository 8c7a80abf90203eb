/*
 * Gives long timeline positions: the next or previous sequence from a reference value, and the
 * oldest and newest frame.
 */
using System.Runtime.InteropServices;


namespace Ocularis
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface ITimelineProvider2
    {
        long GetNextSeqAsFileTime(long ReferenceUTCfiletime);
        long GetPrevSeqAsFileTime(long ReferenceUTCfiletime);
        long GetOldestFrameAsFileTime();
        long GetNewestFrameAsFileTime();
    }
}
