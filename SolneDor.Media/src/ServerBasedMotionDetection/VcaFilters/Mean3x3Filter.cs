/*
 * Smooths a frame with a 3x3 mean into a reusable ResultImage, then copies the result back into
 * the input's own buffer and returns that same object, so the caller's frame is overwritten.
 */
using System;
using SolneDor.Base;

namespace SolneDor.Media.ServerBasedMotionDetection.VcaFilters
{

    /// <summary>
    /// The mean 3x3 filter.
    /// </summary>
	public class Mean3x3Filter : Filter
	{
        public FilterImage ResultImage;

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
            this.ResultImage = new FilterImage(width, height, numberOfChannels);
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
            var image = filterImage.ImageData;

            // The buffer is rebuilt when the width, height or channel count changes, so it always
            // matches the frame.
            if (this.ResultImage == null 
                || this.ResultImage.Width != filterImage.Width || this.ResultImage.Height != filterImage.Height
                || this.ResultImage.NumberOfChannels != filterImage.NumberOfChannels)
            {
                this.Init(filterImage.Width, filterImage.Height, filterImage.NumberOfChannels);
            }

            // Only 1 and 3 channels are smoothed; any other count skips the mean, and the copy
            // below then writes what ResultImage last held.
            if (filterImage.NumberOfChannels == 1)
            {
                ImageProcessing.Mean3x3(image, this.ResultImage.ImageData, filterImage.Width, filterImage.Height, ImageType.Grayscale);
            }
            else if (filterImage.NumberOfChannels == 3)
            {
                ImageProcessing.Mean3x3(image, this.ResultImage.ImageData, filterImage.Width, filterImage.Height, ImageType.RGB);
            }
            
            // The copy runs over the full length of ResultImage, so the input buffer must be at
            // least that long.
            this.ResultImage.CopyDataTo(filterImage);

            return filterImage;
        }

		/// <summary>
		/// Only the single-argument Apply works; this overload always throws NotSupportedException.
		/// </summary>
		public void Apply(FilterImage source, FilterImage destination)
		{
			throw new NotSupportedException();
		}
	}
}
