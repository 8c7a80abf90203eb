/*
 * Passes allocator frames on to the base element: raw pixel buffers go to SetBitmap, and
 * ready-made BitmapSource images go to SetBitmapSource with their flip flag.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
namespace SolneDor.Media.DirectX
{
    public class MediaElement2D : MediaElement2DBase
    {
        public void OnNewAllocatorBitmap(IntPtr bitmapData, int dataLength, int width, int height, PixelFormat format, bool flip, double sampleTime)
        {
            SetBitmap(bitmapData, dataLength, width, height, format, flip, sampleTime);
        }

        public void OnNewAllocatorBitmapSource(BitmapSource bitmap, bool flip)
        {
            SetBitmapSource(bitmap, flip);
        }
    }
}
