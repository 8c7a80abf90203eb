/*
 * Holds one thumbnail slot's timestamp, whether its frame is loaded, and a request ID that stays
 * Guid.Empty when the two-argument constructor is used.
 */
using System;

namespace SolneDor.Controls
{
    public class ThumbnailInfo
    {
        public bool ImageLoaded;
        public long Timestamp = -1;
        public Guid RequestID = Guid.Empty;

        public ThumbnailInfo(long timeStamp, bool imageLoaded, Guid uuid)
        {
            this.Timestamp = timeStamp;
            this.RequestID = uuid;
            this.ImageLoaded = imageLoaded;
        }

        public ThumbnailInfo(long timeStamp, bool imageLoaded)
        {
            this.Timestamp = timeStamp;
            this.ImageLoaded = imageLoaded;
        }
    }
}
