using System;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// This class contains the image, flag and timestamp for frames coming from live videos and from playbacks.
    /// </summary>
    public class SingleWorkFrame
    {
        /// <summary>
        /// Byte Array of the image format RGB 24 bit. Note: stride of the RGB 24 bit image has to be dividible by 4.
        /// </summary>
        public byte[] Image;

        /// <summary>
        /// Video frame width  of the image. If the width is not dividible by 4, there are black pixel columns for padding.
        /// </summary>
        public int Videowidth;
        /// <summary>
        /// Video frame height  of the image.
        /// </summary>
        public int Videoheight;
        /// <summary>
        /// Timestamp of the frame.
        /// </summary>
        public long Timestamp;
        /// <summary>
        /// Flag, if set, display the image upside down.
        /// </summary>
        public bool Flip;
		/// <summary>
		/// Static areas of the frame.
		/// </summary>
		public UniversalRegionTypeCollection StaticAreas;
        /// <summary>
        /// generates a single frame for a rule
        /// </summary>
        /// <param name="image">image of single frame containing padding in BGR; raw image 1:1</param>
        /// <param name="videowidth">width of image without padding</param>
        /// <param name="videoheight">height of image</param>
        /// <param name="timestamp">tiomestamp of frame</param>
        /// <param name="flip">whether frame is flipped or not</param>
        /// <param name="staticAreas">static areas for rule; only needed for debug reasons</param>
        public SingleWorkFrame(byte[] image, int videowidth, int videoheight, long timestamp, bool flip, UniversalRegionTypeCollection staticAreas)
        {
            // The incoming buffer is copied, so the caller may reuse or overwrite its array once
            // the frame is built.
            Image = new byte[image.Length];
            image.CopyTo(Image, 0);
            Videoheight = videoheight;
            Videowidth = videowidth;
            Timestamp = timestamp;
            Flip = flip;
            // StaticAreas is kept by reference, not copied, so later changes by the caller stay
            // visible here.
            StaticAreas = staticAreas;
        }
    }
}
