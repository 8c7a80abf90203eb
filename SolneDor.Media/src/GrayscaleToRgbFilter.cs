/*
 * Expands a grey image with one byte per pixel into three bytes per pixel by copying each grey
 * value into all three channels. The output buffer lives in ResultImage and is reused between
 * calls; Init reallocates it only when the incoming width or height differs.
 */
using System;

namespace SolneDor.Media
{
    public class GrayscaleToRgbFilter : Filter
    {
        public FilterImage ResultImage;

        public void Init(int width, int height, int numberOfChannels)
        {
            ResultImage = new FilterImage(width, height, FilterImage.C_COLORCHANNELS);
        }

        public FilterImage Apply(FilterImage filterImage)
        {
            var size = filterImage.Width * filterImage.Height;
            var inputArray = filterImage.ImageData;
            if (ResultImage == null || ResultImage.Width != filterImage.Width || ResultImage.Height != filterImage.Height)
            {
                Init(filterImage.Width, filterImage.Height, 1);
            }
            for (int i = 0; i < size; i++)
            {
                // Pixel i lands at bytes 3i, 3i+1 and 3i+2, so a grey value of 100 at pixel 2
                // fills bytes 6, 7 and 8. The input must hold at least Width * Height bytes.
                ResultImage.ImageData[i * 3] = inputArray[i];
                ResultImage.ImageData[i * 3 + 1] = inputArray[i];
                ResultImage.ImageData[i * 3 + 2] = inputArray[i];
            }
            return new FilterImage(ResultImage.ImageData, filterImage.Width, filterImage.Height,
                FilterImage.C_COLORCHANNELS);
        }

        /// <summary>
        /// Only the single-image Apply does the conversion; this overload always throws
        /// NotSupportedException.
        /// </summary>
        public void Apply(FilterImage source, FilterImage destination)
        {
            throw new NotSupportedException();
        }
    }
}
