using System;

namespace SolneDor.Media.ServerBasedMotionDetection.VcaFilters
{

    /// <summary>
    /// The difference filter.
    /// </summary>
    public class DifferenceFilter : Filter
    {
        public FilterImage BackgroundImage;

        public FilterImage ResultImage;

        /// <summary>
        /// Initializes a new instance of the <see cref="DifferenceFilter"/> class.
        /// </summary>
        /// <param name="backgroundImage">
        /// The background image.
        /// </param>
        public DifferenceFilter(FilterImage backgroundImage)
        {
            // The background is held by reference, so later updates to that image take effect in
            // the next Apply.
            this.BackgroundImage = backgroundImage;
        }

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
            // The result image always has one channel, whatever channel count is passed in.
            this.ResultImage = new FilterImage(width, height, 1);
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
            if (this.ResultImage == null
                || this.ResultImage.Width != filterImage.Width || this.ResultImage.Height != filterImage.Height)
            {
                this.Init(filterImage.Width, filterImage.Height, 1);
            }

            // The library call takes the difference in place, so it works on a copy and the frame
            // keeps its pixels. Each pixel of ResultImage gets the largest difference of its
            // channels.
            var imgOriginalData = (byte[])filterImage.ImageData.Clone();
            ImageProcessing.DiffImageFast(this.BackgroundImage.ImageData, imgOriginalData,  this.BackgroundImage.NumberOfChannels);
            int channels = this.BackgroundImage.NumberOfChannels;
            for (int i = 0; i < this.ResultImage.ImageData.Length; i++)
            {
                byte difference = 0;
                for (int c = 0; c < channels; c++)
                {
                    difference = Math.Max(difference, imgOriginalData[i * channels + c]);
                }
                this.ResultImage.ImageData[i] = difference;
            }
            // The returned image shares ResultImage's buffer, so the next Apply overwrites it.
            return new FilterImage(this.ResultImage.ImageData, filterImage.Width, filterImage.Height, 1);
        }

		/// <summary>
		/// Only the single-argument Apply is supported. This overload always throws.
		/// </summary>
		public void Apply(FilterImage source, FilterImage destination)
		{
			throw new NotSupportedException();
		}
    }
}
