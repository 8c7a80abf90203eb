/*
 * Forwards raw allocator frames and finished BitmapSource frames unchanged to the base class's
 * SetBitmap and SetBitmapSource.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace SolneDor.Media.DirectShowRenderer
{
  public class MediaElement2D : MediaElement2DBase
  {
    #region public methods
    public void OnNewAllocatorBitmap(IntPtr bitmapData, int dataLength, int width, int height, System.Windows.Media.PixelFormat format)
    {
      SetBitmap(bitmapData, dataLength, width, height, format);
    }

    public void OnNewAllocatorBitmapSource(BitmapSource bitmap)
    {
      SetBitmapSource(bitmap);
    }
    #endregion
  }
}
