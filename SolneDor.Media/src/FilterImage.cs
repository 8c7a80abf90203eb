/*
 * Wraps a byte array with its width, height and channel count, as the image type the filters pass
 * around. Constructors either adopt a given array, allocate a zeroed one, or take the data and
 * size from a MediaFrame. Copy makes an independent duplicate, while CopyDataTo overwrites another
 * image's existing array.
 */
using SolneDor.Base;

namespace SolneDor.Media
{
    public class FilterImage
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


        public FilterImage()
        {
        }

        public FilterImage(MediaFrame mediaFrame)
        {
            ImageData = mediaFrame.DataArray;
            Width = mediaFrame.Width;
            Height = mediaFrame.Height;

            // MONO16 maps to one channel and RGB24 to three; any other type is logged as an error
            // and treated as three channels.
            if (mediaFrame.FrameType == FrameType.MONO16)
            {
                NumberOfChannels = 1;
            }
            else if (mediaFrame.FrameType == FrameType.RGB24)
            {
                NumberOfChannels = 3;
            }
            else
            {
                Log.Error("FilterImage", "Unexpected MediaFrameType " + mediaFrame.FrameType);
                NumberOfChannels = 3;
            }
        }

        public FilterImage(byte[] data, int width, int height, int numberOfChannels)
        {
            // Stores the reference, so the image and the caller share one array.
            ImageData = data;
            Width = width;
            Height = height;
            NumberOfChannels = numberOfChannels;
        }

        public FilterImage(int width, int height, int numberOfChannels)
        {
            // The array is zero-filled; 640x480 with three channels gives 921600 bytes.
            ImageData = new byte[width*height*numberOfChannels];
            Width = width;
            Height = height;
            NumberOfChannels = numberOfChannels;
        }

        #region Properties (3)

        public int Height { get; private set; }
        public byte[] ImageData;
        public int NumberOfChannels { get; private set; }
        public int Width { get; private set; }
        public bool IsValid()
        {
            // Both dimensions must exceed one, so a single-row or single-column image counts as
            // invalid.
            if (ImageData != null && Height > 1 && Width > 1 && ImageData.Length > 1)
                return true;
            return false;
        }

        #endregion Properties

        #region Methods (2)

        public void SetImage(byte[] data, int width, int height, int numberOfChannels)
        {
            ImageData = data;
            Width = width;
            Height = height;
            NumberOfChannels = numberOfChannels;
        }

        public FilterImage Copy()
        {
            // The new array has this image's length and gets each byte copied, so later writes to
            // either image do not affect the other.
            FilterImage result = new FilterImage(new byte[ImageData.Length], Width, Height, NumberOfChannels);
            for (var i = 0; i < ImageData.Length; i++)
            {
                result.ImageData[i] = ImageData[i];
            }
            return result;
        }

        public void CopyDataTo(FilterImage destination)
        {
            // Copies only this image's length of bytes; the destination keeps its own size fields
            // and throws IndexOutOfRangeException if its array is shorter.
            for (var i = 0; i < ImageData.Length; i++)
            {
                destination.ImageData[i] = ImageData[i];
            }
        }

        #endregion Methods
    }
}
