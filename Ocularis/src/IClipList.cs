/*
 * An indexed list of clips, each returned as a dynamic playback URL.
 */
using System.Runtime.InteropServices;

namespace Ocularis
{
    [ComVisible(true)]
    public interface IClipList
    {
        int ClipCount { get; }

        IDynamicPlaybackURL GetClip(int clipNo);
    }
}
