using System;
using System.Drawing;

namespace SolneDor.Media.Dewarpers
{
    /// <summary>Sizes of dewarped pictures.</summary>
    public static class DewarpingHelper
    {
        /// <summary>
        /// The size of the dewarped picture for a destination window: the window itself when the dewarper may use a
        /// custom aspect ratio, else the largest size with the source's aspect ratio that fits into it.
        /// </summary>
        public static Size GetNewSize(Size source, Size destination, bool customAspectRatioSupported)
        {
            if (customAspectRatioSupported || source.Width <= 0 || source.Height <= 0)
            {
                return destination;
            }
            double scale = Math.Min(destination.Width / (double)source.Width, destination.Height / (double)source.Height);
            return new Size(Math.Max(1, (int)(source.Width * scale)), Math.Max(1, (int)(source.Height * scale)));
        }
    }
}
