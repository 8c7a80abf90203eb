/*
 * Pairs a still image with the timestamp it belongs to.
 */
using System;
using System.Windows.Media.Imaging;

namespace SolneDor.Media
{
    public interface ImageWithTimestamp
    {
        BitmapSource Image { get; }

        DateTime Timestamp { get; }
    }
}
