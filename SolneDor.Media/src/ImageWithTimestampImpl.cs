/*
 * Pairs a WPF bitmap with its timestamp; the setters are internal, so other assemblies can only
 * read them.
 */
using System;
using System.Windows.Media.Imaging;
using SolneDor.Base;

namespace SolneDor.Media
{
    public class ImageWithTimestampImpl : ImageWithTimestamp
    {
        public BitmapSource Image { get; internal set; }

        public DateTime Timestamp { get; internal set; }

    }
}
