using System.Runtime.InteropServices;

namespace Ocularis
{
    [ComVisible(true)]
    public interface IDynamicPlaybackURL
    {
        string GetUrlString();
    }

    [ComVisible(true)]
    public interface IDynamicPlaybackURL2
    {
        string GetUrlString();
        string GetRTSPPlayHeader();
        /// <summary>
        /// 100 ns ticks since 1601 UTC, so ten million ticks equal one second.
        /// </summary>
        long GetStartOfClip();  // returns the start of the clip in Windows FILETIME
        long GetEndOfClip();    // returns the end of the clip in Windows FILETIME
    }
}
