namespace SolneDor.Media.ServerBasedMotionDetection
{
    using SolneDor.Base;

    /// <summary>
    /// The filter image.
    /// </summary>
    public class FilterImage
    {
        /// <summary>
        /// Shared by all instances and used only to report unknown frame types.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(FilterImage));

        /// <summary>
        /// Gets the height.
        /// </summary>
        public int Height { get; private set; }

        /// <summary>
        /// Gets the number of channels
        /// </summary>
        public int NumberOfChannels { get; private set; }

        /// <summary>
        /// The image data.
        /// </summary>
        public byte[] ImageData;

        /// <summary>
        /// Gets the width.
        /// </summary>
        public int Width { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterImage"/> class.
        /// </summary>
        public FilterImage()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterImage"/> class.
        /// </summary>
        /// <param name="mediaFrame">
        /// The media frame.
        /// </param>
        public FilterImage(MediaFrame mediaFrame)
        {
            // The frame buffer is shared, not copied, so filters that work in place change the
            // frame's data.
            this.ImageData = mediaFrame.DataArray;
            this.Width = mediaFrame.Width;
            this.Height = mediaFrame.Height;
            if (mediaFrame.FrameType == FrameType.Grayscale)
            {
                this.NumberOfChannels = 1;
            }
            else if (mediaFrame.FrameType == FrameType.RGB)
            {
                this.NumberOfChannels = 3;
            }
            else
            {
                Log.Error("FilterImage", "Unexpected MediaFrameType " + mediaFrame.FrameType);
                this.NumberOfChannels = 3;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterImage"/> class.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <param name="height">
        /// The height.
        /// </param>
        public FilterImage(byte[] data, int width, int height, int numberOfChannels)
        {
            this.ImageData = data;
            this.Width = width;
            this.Height = height;
            this.NumberOfChannels = numberOfChannels;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterImage"/> class.
        /// </summary>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <param name="height">
        /// The height.
        /// </param>
        public FilterImage(int width, int height, int numberOfChannels)
        {
            this.ImageData = new byte[width * height * numberOfChannels];
			this.Width = width;
			this.Height = height;
		    this.NumberOfChannels = numberOfChannels;
        }

        /// <summary>
        /// The is valid.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool IsValid()
        {
            // Each dimension and the buffer length must be above 1. A 1-pixel image counts as
            // invalid.
            return this.ImageData != null && this.Height > 1 && this.Width > 1 && this.ImageData.Length > 1;
        }

        /// <summary>
        /// The set image.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <param name="height">
        /// The height.
        /// </param>
        public void SetImage(byte[] data, int width, int height, int numberOfChannels)
        {
            this.ImageData = data;
            this.Width = width;
            this.Height = height;
            this.NumberOfChannels = numberOfChannels;
        }

        /// <summary>
        /// The copy.
        /// </summary>
        /// <returns>
        /// The <see cref="FilterImage"/>.
        /// </returns>
        public FilterImage Copy()
        {
            // A deep copy, so changes to the copy never reach the original buffer.
            var newFilterImage = new FilterImage(new byte[this.ImageData.Length], this.Width, this.Height, this.NumberOfChannels);

            for (int i = 0; i < this.ImageData.Length; i++)
            {
                newFilterImage.ImageData[i] = this.ImageData[i];
            }

            return newFilterImage;
        }

        /// <summary>
        /// The copy data to.
        /// </summary>
        /// <param name="destination">
        /// The destination.
        /// </param>
        public void CopyDataTo(FilterImage destination)
        {
            // Copies this image's length into destination. Destination must be at least as long,
            // or the copy throws.
            for (int i = 0; i < this.ImageData.Length; i++)
            {
                destination.ImageData[i] = this.ImageData[i];
            }
        }
    }
}
