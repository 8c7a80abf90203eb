/*
 * Converts between BGR byte arrays and Bitmap images.
 */
using System.Drawing;

namespace Lanratra.Media.Contract.Interfaces
{
    public interface IImageProcessingWrapper
    {
        Bitmap ConvertBgrbyteArrayToImage(byte[] bgrArray, bool flip, int width, int height);
        /// <summary>
        /// The destination array is passed by ref, so implementations may replace it.
        /// </summary>
        void ConvertBitmapToBgrByteArray(Bitmap image, ref byte[] destination);
    }
}
