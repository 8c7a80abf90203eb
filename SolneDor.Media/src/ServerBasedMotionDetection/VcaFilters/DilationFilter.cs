using System;
using SolneDor.Base;

namespace SolneDor.Media.ServerBasedMotionDetection.VcaFilters
{
    /// <summary>
    /// The dilation filter.
    /// </summary>
    public class DilationFilter : Filter
    {
        private FilterImage _resultImage;

        /// <summary>
        /// The init.
        /// </summary>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <param name="height">
        /// The height.
        /// </param>
        public void Init(int width, int height, int numberOfChannels)
        {
            // The buffer holds one byte per pixel, so it fits single-channel frames of the same
            // size.
            this._resultImage = new FilterImage(width, height, 1);
        }

        /// <summary>
        /// The apply.
        /// </summary>
        /// <param name="filterImage">
        /// The filter image.
        /// </param>
        /// <returns>
        /// The <see cref="FilterImage"/>.
        /// </returns>
        public FilterImage Apply(FilterImage filterImage)
        {
            // The scratch buffer is reused across frames and is rebuilt only when the size
            // changes.
            if (this._resultImage == null 
                || this._resultImage.Width != filterImage.Width || this._resultImage.Height != filterImage.Height)
            {
                this.Init(filterImage.Width, filterImage.Height, 1);
            }

            // Dilation writes into the scratch buffer and never reads and writes the same buffer.
            ImageProcessing.Dilate3x3(filterImage.ImageData, this._resultImage.ImageData, filterImage.Width, filterImage.Height, ImageType.Grayscale);
			
            // The result is copied back, so the input image is changed in place and returned.
            this._resultImage.CopyDataTo(filterImage);

            return filterImage;
        }

		public void Apply(FilterImage source, FilterImage destination)
		{
			throw new NotSupportedException();
		}
    }
}
