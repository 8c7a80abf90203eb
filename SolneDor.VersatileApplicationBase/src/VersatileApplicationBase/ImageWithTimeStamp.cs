/*
 * Keeps a cloned image with a numeric timestamp; Dispose releases only that clone, not the
 * caller's image.
 */
using System;
using System.Drawing;

namespace SolneDor.VersatileApplicationBase
{
    [Obsolete]
    public class ImageWithTimeStamp
    {
        public Image ThisImage;
        public long TimeAsLong;
        public ImageWithTimeStamp(Image timage, long time)
        {
            ThisImage = (Image)timage.Clone();
            TimeAsLong = time;
        }
        public void Dispose()
        {
            ThisImage.Dispose();
        }
    }
}
