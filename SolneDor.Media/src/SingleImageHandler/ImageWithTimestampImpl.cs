/*
 * Pairs an archive image with its timestamp; only this assembly sets them.
 */
using System;
using System.Windows.Media.Imaging;

namespace SolneDor.Media.SingleImageHandler
{
  public class ImageWithTimestampImpl : ImageWithTimestamp
  {

    public BitmapSource Image { get; internal set; }
    public DateTime Timestamp { get; internal set; }

  }
}
