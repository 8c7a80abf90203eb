/*
 * Keeps one playback URL per added clip: each clip is wrapped, the camera turns it into a URL, and
 * URLs are served back by insertion index.
 */
using System.Collections.Generic;

using VAPIXDriver;
using Ocularis;

namespace ACCAdapter
{
    /// <summary>
    /// a simple list of playback urls for clips
    /// </summary>
    class ACCClipList : IClipList
    {
        internal void AddClip(Clip clip, ACCCamera cam)
        {
            _urls.Add(cam.GetLiveURLFromClip(new ACCAdapter.ACCClip(clip)));
        }

        public int ClipCount
        {
            get { return _urls.Count;}
        }

        /// <summary>
        /// clipNo must lie between zero and ClipCount minus one, since it indexes the list
        /// directly.
        /// </summary>
        public IDynamicPlaybackURL GetClip(int clipNo)
        {
            return _urls[clipNo];
        }

        List<IDynamicPlaybackURL> _urls = new List<IDynamicPlaybackURL>();
    }
}
