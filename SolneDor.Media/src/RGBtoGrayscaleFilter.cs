/*
 * Converts a BGR byte image to greyscale through bitmap conversions and writes the bytes into
 * ResultImage. Init must run before Apply, because Apply writes into ResultImage without creating
 * it.
 */
using System.Drawing;

namespace SolneDor.Media
{
    public class RGBtoGrayscaleFilter : Filter
    {
        public FilterImage ResultImage;

        public void Init(int width, int height, int numberOfChannels)
        {
            ResultImage = new FilterImage(width, height, FilterImage.C_COLORCHANNELS);
        }

        public FilterImage Apply(FilterImage filterImage)
        {
            var height = filterImage.Height;
            var width = filterImage.Width;
            // Both intermediate images are disposed when the block ends.
            using (var sourceImage = ImageProcessing.ConvertBgrbyteArrayToImageUnsafe(ref filterImage.ImageData, width, height))
            using (var greyImage = ImageProcessing.ConvertImageFromBgrToGreyScale(sourceImage))
            {
                ImageProcessing.ConvertBitmapToBgrByteArray(greyImage as Bitmap, ref ResultImage.ImageData);
            }

            // The same ResultImage object is returned on every call, so the next Apply changes its
            // contents.
            return ResultImage;
        }

        public void Apply(FilterImage source, FilterImage destination)
        {
            throw new System.NotSupportedException();
        }
    }
}
