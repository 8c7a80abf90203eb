/*
 * Describes one stream of a device by name, ID, size, codec, default flag and optional
 * classifications, exposed through several interfaces. Only the live URL is built; playback and
 * timeline URLs are empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Ocularis
{
    [ComVisible(true)]
	public class EVSStream : IMultistream, IDevice, IStreamer, IBrowseable, IStreamFormatDescription, IMultistream3
	{
	    internal string Name;
	    internal string ID;
	    internal string ParentUrl;

		internal int _iWidth;
		internal int _iHeight;

        internal IEnumerable<IStreamClassification> Classifications { get; set; }

	    public string GetDisplayName()
	    {	return Name;	}

	    public string GetID()
	    {	return ID; }

	    /// <summary>
	    /// The ID is joined with "&amp;", so ParentUrl should already carry a query string, e.g.
	    /// "x?cam=1" becomes "x?cam=1&amp;streamID=2".
	    /// </summary>
	    public string GetLiveUrl()
	    { return ParentUrl + "&streamID=" + ID;}

	    public string GetPlaybackUrl()
	    {	return ""; }

	    public string GetTimelineUrl()
	    {	return ""; }

		public bool IsDefault { get; set; }
		public int Height {
			get { return _iHeight; }
			internal set { _iHeight = value; }
		}
		public int Width {
			get { return _iWidth; }
			internal set { _iWidth = value; }
		}
		public int CodecID { get; set; }

		public bool IsCacheVersion { get { return false; } }


        public IEnumerable<IStreamClassification> GetClassifications()
        {
            return Classifications;
        }

        public int ClassificationCount
        {
            get
            {
                if (Classifications == null)
                {
                    return 0;
                }
                // The sequence is copied to a list on every read just to count it.
                return Classifications.ToList().Count;
            }
        }

        public IStreamClassification GetClassification(int clsID)
        {
            if (Classifications == null)
            {
                return null;
            }
            // clsID is a zero-based position, not an identifier; an out-of-range value throws from
            // the list indexer.
            return Classifications.ToList()[clsID];
        }
	}
}
