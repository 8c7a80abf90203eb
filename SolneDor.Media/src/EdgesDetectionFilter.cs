/*
 * Runs edge detection on a BGR byte frame by converting it to a Bitmap, finding edges there and
 * converting the result back into that same frame's byte array.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace SolneDor.Media
{
    public class EdgesDetectionFilter : Filter
    {
        public FilterImage ResultImage;
        private int _width;
        private int _height;

        public void Init(int width, int height, int numberOfChannels)
        {
            _width = width;
            _height = height;
            // ResultImage always gets FilterImage's color channel count; the numberOfChannels
            // argument is not used for it.
            ResultImage = new FilterImage(width, height, FilterImage.C_COLORCHANNELS);
        }

        /// <summary>
        /// The edge image is written back into filterImage.ImageData, and filterImage is returned.
        /// </summary>
        public FilterImage Apply(FilterImage filterImage)
        {
            Bitmap bmp = ImageProcessing.ConvertBgrbyteArrayToImage(filterImage.ImageData, false, filterImage.Width, filterImage.Height);
            Bitmap edges = ImageProcessing.EdgeDetection(bmp);
            // put back edited pixels         
            filterImage.ImageData = ImageProcessing.ConvertBitmapToBgrByteArray(edges);
            // Both bitmaps are disposed only after the edge bitmap's bytes have been copied out.
            edges.Dispose();
            bmp.Dispose();
            return filterImage;
        }

        public void Apply(FilterImage source, FilterImage destination)
        {
            // Only the in-place overload is implemented; this two-image form always throws.
            throw new System.NotSupportedException();
        }
    }
}
