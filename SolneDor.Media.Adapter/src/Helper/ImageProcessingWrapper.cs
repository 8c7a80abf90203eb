/*
 * Adapts the static ImageProcessing conversions between BGR byte arrays and Bitmaps to
 * IImageProcessingWrapper, so code holding that interface can call them through an instance.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.Media;

namespace SolneDor.Media.Adapter.Helper
{
    public class ImageProcessingWrapper : IImageProcessingWrapper
    {
        public Bitmap ConvertBgrbyteArrayToImage(byte[] bgrArray, bool flip, int width, int height)
        {
            return ImageProcessing.ConvertBgrbyteArrayToImage(bgrArray, flip, width, height);
        }

        public void ConvertBitmapToBgrByteArray(Bitmap image, ref byte[] destination)
        {
            // destination is passed by ref, so the callee may replace the caller's array.
            ImageProcessing.ConvertBitmapToBgrByteArray(image, ref destination);
        }
    }
}
