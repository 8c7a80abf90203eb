/*
 * Returns a string describing the timeline between two DateTime bounds.
 */
using System;

namespace Ocularis
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface ITimelineStringProvider
    {
        string GetTimelineString(DateTime dtStart, DateTime dtStop);
    }
}
