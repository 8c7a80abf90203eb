using SolneDor.Base;

namespace SolneDor.Media.ServerBasedMotionDetection.VcaFilters
{

    /// <summary>
    /// The erosion filter.
    /// </summary>
    public class ErosionFilter : Filter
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
			// The buffer holds one byte per pixel and is reused until the frame size changes.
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
			if (this._resultImage == null 
                || this._resultImage.Width != filterImage.Width || this._resultImage.Height != filterImage.Height)
			{
				this.Init(filterImage.Width, filterImage.Height, 1);
			}

			// Erosion reads the input and writes the scratch buffer, then the result is copied
			// back over the input.
			ImageProcessing.Erode3x3(filterImage.ImageData, this._resultImage.ImageData, filterImage.Width, filterImage.Height, ImageType.Grayscale);
			this._resultImage.CopyDataTo(filterImage);

			return filterImage;
		}

		public void Apply(FilterImage source, FilterImage destination)
		{
			throw new System.NotSupportedException();
		}
	}
}
